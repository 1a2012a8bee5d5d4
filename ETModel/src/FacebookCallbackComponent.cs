/*
 * Receives Facebook login and share results as strings and passes them to FacebookComponent.Inst.
 * Login JSON is logged and deserialized into FaceSDKAccount first; either callback is skipped when
 * Inst or its delegate is null.
 */
using UnityEngine;

namespace ETModel
{
    public class FacebookCallbackComponent : MonoBehaviour
    {
        public void OnFacebookLoginSuccess(string jsonParam)
        {
            Log.Info("facebook login callback param = " + jsonParam);
            FacebookComponent.FaceSDKAccount faceSDKAccount = JsonHelper.FromJson<FacebookComponent.FaceSDKAccount>(jsonParam);
            FacebookComponent.Inst?.OnLoginCallback?.Invoke(faceSDKAccount);
        }

        public void OnFacebookShareSuccess(string jsonParam)
        {
            FacebookComponent.Inst?.OnShareSuccessCallback?.Invoke();
        }
    }
}
