/*
 * Receives the Alipay result as a JSON string, reads its result_status, result and memo fields,
 * and forwards them to AlipayComponent.OnPay. The component is looked up once in Awake; if that
 * lookup gave null, the result is dropped.
 */
using UnityEngine;
using LitJson;

namespace ETModel
{
    public class AlipayCallbackComponent : MonoBehaviour
    {
        private AlipayComponent component;

        private void Awake()
        {
            this.component = Game.Scene.GetComponent<AlipayComponent>();
        }

        public void OnAliPay(string json)
        {
            JsonData jsonData = JsonHelper.FromJson<JsonData>(json);
            string resultStatus = jsonData["result_status"].ToString();
            string result = jsonData["result"].ToString();
            string memo = jsonData["memo"].ToString();

            this.component?.OnPay(resultStatus, result, memo);
        }
    }
}
