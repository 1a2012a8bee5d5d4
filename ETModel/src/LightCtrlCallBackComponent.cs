/*
 * Receives light-device connect and disconnect messages as JSON strings. It logs them and raises
 * the "OnLightConnect" or "OnLightDisConnect" event with the same JSON.
 */
using UnityEngine;

namespace ETModel
{
	public class LightCtrlCallBackComponent : MonoBehaviour
	{
		public void OnLightConnect(string json)
		{
			Log.Info("<color='GREEN'>《OnLightConnect >>>>>>>>>》 json = " + json + " 连上</color>");
			Game.EventSystem.Run<string>("OnLightConnect", json);
		}

		public void OnLightDisConnect(string json)
		{
			Log.Info("<color='GREEN'>《OnLightDisConnect >>>>>>>>>》 json = " + json + " 断开</color>");
			Game.EventSystem.Run<string>("OnLightDisConnect", json);
		}
	}
}
