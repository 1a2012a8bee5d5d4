/*
 * Facebook plugin built on SdkPluginBase that exposes its latest instance statically and holds the
 * delegates that FacebookCallbackComponent invokes. Login, Logout and Share only defer to the base
 * class; the login result arrives later through OnLoginCallback as a FaceSDKAccount.
 */
using UnityEngine;

namespace ETModel
{
    public class FacebookComponent : SdkPluginBase
    {
        public delegate void FacebookLoginCallback(FaceSDKAccount account);

        public static FacebookComponent Inst { get; private set; }

        public FacebookComponent(int sdkId) : base(sdkId)
        {
            // Each construction overwrites Inst, so callbacks reach the most recently created
            // instance.
            Inst = this;
        }

        public FacebookLoginCallback OnLoginCallback;
        public System.Action OnShareSuccessCallback;

        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;

        protected override void Init()
        {
        }

        public override void Login(LoginParam loginParam)
        {
            base.Login(loginParam);
        }

        public override void Logout()
        {
            base.Logout();
        }

        public override void Share(ShareParam param)
        {
            base.Share(param);
        }

        public override void SubmitData(SubmitDataParam param)
        {
        }

        /// <summary>
        /// Filled by JsonHelper.FromJson from the login callback JSON, so each field name must
        /// match its JSON key.
        /// </summary>
        public class FaceSDKAccount
        {
            public string email;
            // ReSharper disable once InconsistentNaming
            public string user_id;
            public string gender;
            public string name;
            // ReSharper disable once InconsistentNaming
            public string last_name;
            // ReSharper disable once InconsistentNaming
            public string auth_token;
            // ReSharper disable once InconsistentNaming
            public string middle_name;
            // ReSharper disable once InconsistentNaming
            public string first_name;
            // ReSharper disable once InconsistentNaming
            public string profile_picture;
            // ReSharper disable once InconsistentNaming
            public string access_token;
        }
    }
}
