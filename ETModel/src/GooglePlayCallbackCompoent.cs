/*
 * Receives Google Play results as JSON strings through public methods called by name, and forwards
 * them to the callbacks set on GooglePlayCompnent.Inst; with no instance or no callback set, the
 * result is only logged.
 */
using UnityEngine;

namespace ETModel
{
    public class GooglePlayCallbackCompoent : MonoBehaviour
    {
        //pay just purchase;
        public void OnGooglePlayPurchaseSuccess(string jsonParam)
        {
            Log.Info("google play pay success, " + jsonParam);
            var jsonData = JsonHelper.FromJson<LitJson.JsonData>(jsonParam);
            // Both keys must be present, or LitJson's indexer throws KeyNotFoundException and the
            // callback is not invoked.
            string product_id = jsonData["product_id"].ToString();
            string purchase_token = jsonData["purchase_token"].ToString();
            GooglePlayCompnent.Inst?.OnPaySuccessCallback?.Invoke(product_id, purchase_token);
        }


        public void OnGooglePlayConsumeSuccess(string jsonParam)
        {
            Log.Info("google play pay success, " + jsonParam);
            var jsonData = JsonHelper.FromJson<LitJson.JsonData>(jsonParam);
            string product_id = jsonData["product_id"].ToString();
            string purchase_token = jsonData["purchase_token"].ToString();
            GooglePlayCompnent.Inst?.OnPayConsumedCallback?.Invoke(product_id, purchase_token);
        }

        //reflection google play login cb
        public void OnGooglePlaySignInSuccess(string jsonParam)
        {
            Log.Info("google play signin success, " + jsonParam);
            // The JSON is mapped into a GoogleSignAccount by JsonHelper before the callback runs.
            GooglePlayCompnent.Inst?.OnSignInSuccessCallback?.Invoke(JsonHelper.FromJson<GooglePlayCompnent.GoogleSignAccount>(jsonParam));
        }

        //reflection google play logout
        public void OnGooglePlayLogoutSuccess(string jsonParam)
        {
            Log.Info("google play signout success");
            // The payload is ignored; only the signal is passed on.
            GooglePlayCompnent.Inst?.OnSignOutCallback?.Invoke();
        }
    }
}
