/*
 * Reports an SDK event to the manager server over HTTP, together with the device identifiers.
 */
using LitJson;
using UnityEngine;

namespace ETModel
{
    public class JuLiangMobileApi : SdkPluginBase
    {
        /// <summary>
        /// Uses the parameterless base constructor, so the base's Android objects are not created
        /// and Init is not run.
        /// </summary>
        public JuLiangMobileApi(int sdkId)
        {
            SdkId = sdkId;
        }

        /// <summary>
        /// This is async void, so the caller cannot await it or observe its exceptions.
        /// </summary>
        public override async void SubmitData(SubmitDataParam param)
        {
            DeviceInfo deviceInfo = await DeviceComponent.Instance.RequestGetAllDeviceInfo();
            JsonData eventData = JsonHelper.FromJson<JsonData>(param.EventJsonData);
            using (var httpRequest = ComponentFactory.Create<HttpRequestAsyncComponent>())
            {
                string api = GlobalConfigComponent.Instance.GlobalProto.ManagerUrl + "api-server/ad/push";
                // EventJsonData must hold a UserId that int.Parse accepts, or this line throws.
                int userId = int.Parse(eventData["UserId"].ToString());
                httpRequest.AddRequestHeader("client", $"{(int)AppType.Logic}");
                // os is 0 on iPhone and 1 everywhere else; device ids that are null are sent as
                // empty strings.
                await httpRequest
                    .PostJson<object>(api, new
                    {
                        user_id = userId,
                        event_type = param.EventType,
                        os = Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1,
                        imei = deviceInfo.imei ?? "",
                        oaid = deviceInfo.oaid ?? "",
                        idfa = deviceInfo.idfa ?? "",
                        mac = deviceInfo.mac_addr ?? "",
                        ip = deviceInfo.ip_addr ?? "",
                        android_id = deviceInfo.android_id ?? ""
                    });
            }
        }
    }
}
