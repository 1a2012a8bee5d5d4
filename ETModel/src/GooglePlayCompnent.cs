/*
 * Registers the Google Play SDK plugin as a static instance and holds the callback fields through
 * which purchase, consume, sign-in and sign-out results reach game code. Login, Logout, Pay and
 * AfterPaySuccess defer to SdkPluginBase, while Init and SubmitData do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    public class GooglePlayCompnent : SdkPluginBase
    {

        /// <summary>
        /// Set by the constructor, so the most recently constructed instance receives the results
        /// relayed by GooglePlayCallbackCompoent.
        /// </summary>
        public static GooglePlayCompnent Inst { get; private set; }
        public GooglePlayCompnent(int sdkId) : base(sdkId)
        {
            Inst = this;
        }

        protected override void Init()
        {
        }

        public override void Login(LoginParam param)
        {
            base.Login(param);
        }


        public override void Logout()
        {
            base.Logout();
        }


        public override void Pay(PayParam param)
        {
            // Logged at error level before the base purchase flow starts.
            Log.Error("start google pay");
            base.Pay(param);
        }

        public override void AfterPaySuccess(string param)
        {
            base.AfterPaySuccess(param);
        }

        public override void SubmitData(SubmitDataParam param)
        {
        }

        /// <summary>
        /// Field names match the keys of the sign-in JSON, since the object is filled by
        /// JsonHelper.
        /// </summary>
        public class GoogleSignAccount
        {
            public string email;
            public string account_id;
            public string photo_url;
            public string id_token;
            public string gender;
            public string server_auth_code;
            public string display_name;
            public string family_name;
            public string given_name;
        }

        public class GooglePlayBillingParams
        {
            public List<string> consumeable_ids;
            public List<string> nonCusumeable_ids;
            public bool log_enable;
            public bool auto_consume;
        }
        /// <summary>
        /// Shared by the purchase and consume callbacks; both receive the product id and purchase
        /// token.
        /// </summary>
        public delegate void PaySuccessCallback(string productId, string purchaseToken);
        public PaySuccessCallback OnPaySuccessCallback;

        public PaySuccessCallback OnPayConsumedCallback;

        public delegate void SignInSuccessCallback(GoogleSignAccount account);

        public SignInSuccessCallback OnSignInSuccessCallback;

        public System.Action OnSignOutCallback;
    }
}
