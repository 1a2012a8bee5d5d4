/*
 * Tests for the native bridge: each component calls into the fake Android layer, and the test
 * replies by calling the matching callback component with JSON. Recorded<A> is a registered event
 * handler that keeps the last value and a count, so a test can check what an event carried and how
 * often it came. Tests that change static fakes, such as the platform, granted permissions,
 * battery level, Returns entries or absoluteURL, put them back in finally blocks so later tests
 * start from the defaults.
 */
using System;
using System.Linq;
using ETModel;
using UnityEngine;
using UnityEngine.Android;
using Xunit;

namespace Tests
{
    /// <summary>Records what an event carried.</summary>
    public class Recorded<A> : AEvent<A>
    {
        /// <summary>
        /// Count goes up on every Run, so repeated or missing events can be told apart.
        /// </summary>
        public A Value;
        public int Count;

        protected override void Run(A a)
        {
            this.Value = a;
            this.Count++;
        }

        /// <summary>
        /// Creates and registers the handler in one step; the caller keeps it to read what arrived.
        /// </summary>
        public static Recorded<A> On(string eventId)
        {
            Recorded<A> recorded = new Recorded<A>();
            Game.EventSystem.RegisterEvent(eventId, recorded);
            return recorded;
        }
    }

    /// <summary>The phone's side is answered here, as Android would: by calling the receiver's method with JSON.</summary>
    public class NativeTests
    {
        /// <summary>
        /// Arguments of the most recent recorded call with this "receiver.method" name; Last throws
        /// if there was no such call.
        /// </summary>
        private static object[] LastCall(string method) => AndroidJavaObject.Calls.Last(c => c.method == method).args;

        [Fact]
        public void ImRequestsAreAnsweredByTheReceiver()
        {
            using IDisposable scene = Frames.Scene();
            IMComponent im = Game.Scene.AddComponent<IMComponent>();
            im.Init();
            IMCallbackComponent receiver = new GameObject("Global").AddComponent<IMCallbackComponent>();

            // Connect passes the token straight to IMConnect and stays pending until an event 0
            // answer carrying the user id arrives.
            ETTask<string> connect = im.Connect("token-1");
            Assert.Equal("token-1", LastCall("currentActivity.IMConnect")[0]);
            receiver.OnIMEvent("{\"event\":0,\"code\":0,\"user_id\":\"u1\"}");
            Assert.Equal("u1", Frames.Wait(connect));

            ETTask<IMMessage> send = im.SendMessage("u2", "hello");
            // The send reaches the native call only after a frame or more, so the test waits for
            // that call before answering.
            Assert.True(Frames.RunUntil(() => AndroidJavaObject.Calls.Last().method == "currentActivity.IMSendMessage"));
            // Event 8 answers the send, and the test expects sent_state 30 to come out as
            // IMSentStates.Sent.
            receiver.OnIMEvent("{\"event\":8,\"code\":0,\"message\":{\"target_id\":\"u2\",\"message_id\":7,\"direction\":0,\"sent_state\":30}}");
            IMMessage sent = Frames.Wait(send);
            Assert.Equal((7, IMSentStates.Sent), (sent.message_id, sent.SentState));

            ETTask<System.Collections.Generic.List<IMConversation>> list = im.GetConversationList(10, 0);
            Assert.True(Frames.RunUntil(() => AndroidJavaObject.Calls.Last().method == "currentActivity.IMGetConversationList"));
            // Event 3 with a nonzero code fails the list request, which resolves to an empty list
            // rather than null or an exception.
            receiver.OnIMEvent("{\"event\":3,\"code\":500}");
            Assert.Empty(Frames.Wait(list));
        }

        [Fact]
        public void DeviceQueriesAreAnsweredByTheReceiver()
        {
            using IDisposable scene = Frames.Scene();
            // The device code is run as on Android here; finally sets the platform back.
            Application.platform = RuntimePlatform.Android;
            try
            {
                Game.Scene.AddComponent<PermissionComponent>();
                DeviceComponent device = Game.Scene.AddComponent<DeviceComponent>();
                GameObject global = new GameObject("Global");
                DeviceCallbackComponent receiver = global.AddComponent<DeviceCallbackComponent>();
                // Write access is granted in advance, so opening the album waits only on the
                // read-storage request answered below.
                Permission.Granted.Add(Permission.ExternalStorageWrite);

                ETTask<string> refused = device.OpenAlbum();
                Permission.Answer("android.permission.READ_EXTERNAL_STORAGE", false);
                // A refused read permission resolves OpenAlbum to an empty string.
                Assert.Equal("", Frames.Wait(refused));
                ETTask<string> album = device.OpenAlbum();
                Permission.Answer("android.permission.READ_EXTERNAL_STORAGE", true);
                // Once the permission is granted the album call is made, and the path comes back
                // through OnDeviceMedia.
                Assert.NotNull(LastCall("currentActivity.OpenAlbum"));
                receiver.OnDeviceMedia("{\"err_code\":0,\"func_type\":1,\"path_name\":\"/sdcard/a.png\"}");
                Assert.Equal("/sdcard/a.png", Frames.Wait(album));

                ETTask<MapLocation> location = device.SelectLocation();
                // A nonzero err_code makes the location request resolve to null.
                receiver.OnDeviceMedia("{\"err_code\":3,\"func_type\":4}");
                Assert.Null(Frames.Wait(location));

                ETTask<DeviceInfo> info = device.RequestGetAllDeviceInfo();
                Assert.NotNull(LastCall("com.bravefen.bailangsha.DeviceInfo.getAllDeviceInfoJson"));
                // The device info answer goes through Unity's SendMessage to the "Global" object,
                // which reaches the receiver's method by name.
                global.SendMessage("OnGetDeviceJsonInfo", "{\"os\":\"Android\",\"android_id\":\"a1\"}");
                Assert.Equal("a1", Frames.Wait(info).android_id);

                Recorded<KeyboardShowOrHideEvent> keyboard = Recorded<KeyboardShowOrHideEvent>.On("OnKeyBoardShowOrHideEvent");
                receiver.OnKeyBoardShowOrHide("{\"Height\":600}");
                // The height is divided by FairyGUI's scale factor truncated to int, so 600 at
                // factor 2 would give 300.
                Assert.Equal(600 / (int)FairyGUI.UIContentScaler.scaleFactor, keyboard.Value.Height);

                Recorded<object> battery = Recorded<object>.On(EventIdType.DeveceBatteryChanged);
                Recorded<object> wifi = Recorded<object>.On(EventIdType.DeviceWifiChanged);
                SystemInfo.batteryLevel = 0.42f;
                AndroidJavaObject.Returns["currentActivity.getWifiLevel"] = 1;
                // Battery and wifi are polled, so the test waits up to 1500 for the battery event;
                // by then a wifi level of 1 reads as eLow and the wifi event has fired once.
                Assert.True(Frames.RunUntil(() => battery.Count == 1, 1500));
                Assert.Equal((0.42f, EWifiQuality.eLow, 1), (device.GetBatteryLevel(), device.GetWifiQuality(), wifi.Count));
            }
            finally
            {
                // Every static fake this test changed is set back here.
                Application.platform = RuntimePlatform.LinuxPlayer;
                Permission.Granted.Clear();
                SystemInfo.batteryLevel = 1;
                AndroidJavaObject.Returns.Remove("currentActivity.getWifiLevel");
            }
        }

        [Fact]
        public void PermissionRequestsFollowTheDialogAndTheReceiversAnswer()
        {
            using IDisposable scene = Frames.Scene();
            PermissionComponent permissions = Game.Scene.AddComponent<PermissionComponent>();
            // Asks for the camera again after each refusal until a request succeeds.
            async ETTask<PermissionStatus> AskUntilGranted()
            {
                while (await permissions.RequestGamePermission(GamePermission.eCamera) != PermissionStatus.Successful) { }
                return PermissionStatus.Successful;
            }
            ETTask<PermissionStatus> first = permissions.RequestGamePermission(GamePermission.eCamera);
            ETTask<PermissionStatus> asking = AskUntilGranted();
            // This one refusal answers both pending camera requests: first ends Denied, while the
            // loop asks again and gets Successful from the next answer.
            Permission.Answer(Permission.Camera, false);
            Assert.Equal(PermissionStatus.Denied, Frames.Wait(first));
            Permission.Answer(Permission.Camera, true);
            Assert.Equal(PermissionStatus.Successful, Frames.Wait(asking));
            // With the camera now granted, a new request resolves to Successful with no further
            // answer.
            Assert.Equal(PermissionStatus.Successful, Frames.Wait(permissions.RequestGamePermission(GamePermission.eCamera)));
            Permission.Granted.Clear();

            ETTaskCompletionSource<PermissionStatus> waiting = new ETTaskCompletionSource<PermissionStatus>();
            // A waiter is placed in the internal list for eLocation so the callback below has a
            // request to complete.
            permissions._permissionWaitTaskSources[GamePermission.eLocation] = new System.Collections.Generic.List<ETTaskCompletionSource<PermissionStatus>> { waiting };
            // The test expects permission 2 to reach the eLocation waiters and status 3 to arrive
            // as DeniedAndDontAskAgain.
            new GameObject("Global").AddComponent<DeviceCallbackComponent>().OnPermissionCallback("{\"permission\":2,\"status\":3}");
            Assert.Equal(PermissionStatus.DeniedAndDontAskAgain, Frames.Wait(waiting.Task));
        }

        [Fact]
        public void PaymentsStayUnpaidUntilAnsweredAndReportFailures()
        {
            using IDisposable scene = Frames.Scene();
            WeChatComponent weChat = Game.Scene.AddComponent<WeChatComponent>();
            AlipayComponent alipay = Game.Scene.AddComponent<AlipayComponent>();
            GameObject global = new GameObject("Global");
            WeChatCallbackComponent weChatReceiver = global.AddComponent<WeChatCallbackComponent>();
            AlipayCallbackComponent alipayReceiver = global.AddComponent<AlipayCallbackComponent>();

            string weChatPaid = null;
            weChat.onPayCallback = code => weChatPaid = code;
            weChat.Pay("partner", "prepay", "nonce", "1700000000", "sign");
            // The prepay id is the second argument of the native WXPay call.
            Assert.Equal("prepay", LastCall("currentActivity.WXPay")[1]);
            // Pay only starts the flow; the callback stays unset until the receiver is called.
            Assert.Null(weChatPaid);
            weChatReceiver.OnWeChatPay("{\"err_code\":\"Err_UserCancel\"}");
            Assert.Equal(WeChatErr.UserCancel, weChatPaid);
            // The callback fires on every answer, so the later Err_Ok replaces the cancel.
            weChatReceiver.OnWeChatPay("{\"err_code\":\"Err_Ok\"}");
            Assert.Equal(WeChatErr.Ok, weChatPaid);

            string authCode = null;
            weChat.onLoginCallback = code => authCode = code;
            weChat.Login("state");
            weChatReceiver.OnWeChatLogin("{\"err_code\":\"Err_AuthDenied\",\"app_id\":\"app\",\"auth_code\":\"x\"}");
            // A denied login passes an empty auth code instead of the one in the answer.
            Assert.Equal("", authCode);

            bool? aliPaid = null;
            alipay.onPayCallback = state => aliPaid = state;
            alipay.Pay("order=1");
            alipayReceiver.OnAliPay("{\"result_status\":\"6001\",\"result\":\"\",\"memo\":\"cancelled\"}");
            // Alipay reports the outcome as a bool, and "6001" counts as not paid.
            Assert.False(aliPaid);

            GooglePlayCompnent googlePlay = new GooglePlayCompnent(3);
            string purchase = null;
            googlePlay.OnPaySuccessCallback = (product, token) => purchase = product + ":" + token;
            googlePlay.Pay(new PayParam { ProductId = "gems_10" });
            // The number given to the constructor goes as text into the first argument of the
            // native Pay.
            Assert.Equal("3", LastCall("GetInstance.Pay")[0]);
            Assert.Null(purchase);
            // The success answer reaches OnPaySuccessCallback with the product id and purchase
            // token.
            global.AddComponent<GooglePlayCallbackCompoent>().OnGooglePlayPurchaseSuccess("{\"product_id\":\"gems_10\",\"purchase_token\":\"t\"}");
            Assert.Equal("gems_10:t", purchase);
        }

        [Fact]
        public void AdEventsArePostedWithTheDeviceInfo()
        {
            using IDisposable scene = Frames.Scene();
            using GameServer.HttpFileServer server = new GameServer.HttpFileServer("http://localhost:18476/", System.IO.Path.GetTempPath());
            GameObject global = new GameObject("Global");
            GlobalConfigComponent config = global.AddComponent<GlobalConfigComponent>();
            // ManagerUrl points at the local server, so the ad posts land there and can be read
            // back from server.Posts.
            config.globalProtos = new[] { new BaseGlobalProto { ManagerUrl = server.Url } };
            config.setAPPType(APPType.None);
            Game.Scene.AddComponent<DeviceComponent>();

            // Both events are submitted before any device info exists, yet the posts carry the
            // oaid sent afterwards, so submission waits for device info before posting.
            new JuLiangMobileApi(5).SubmitData(new SubmitDataParam { EventType = 2, EventJsonData = "{\"UserId\":42}" });
            new JuLiangMobileApi(5).SubmitData(new SubmitDataParam { EventType = 3, EventJsonData = "{\"UserId\":42}" });
            global.AddComponent<DeviceCallbackComponent>();
            global.SendMessage("OnGetDeviceJsonInfo", "{\"oaid\":\"o-1\"}");
            Assert.True(Frames.RunUntil(() => server.Posts.Count == 2));
            // Sorted by event_type because the two posts may arrive in either order.
            LitJson.JsonData[] posted = server.Posts.Select(LitJson.JsonMapper.ToObject).OrderBy(p => (int)p["event_type"]).ToArray();
            Assert.Equal((42, 2, "o-1", 3), ((int)posted[0]["user_id"], (int)posted[0]["event_type"], (string)posted[0]["oaid"], (int)posted[1]["event_type"]));
        }

        [Fact]
        public void DeepLinkParametersReachTheAssistant()
        {
            using IDisposable scene = Frames.Scene();
            AssistantComponent assistant = Game.Scene.AddComponent<AssistantComponent>();
            Recorded<object> login = new Recorded<object>();
            Game.EventSystem.RegisterEvent("LoginFromAppParam", login);
            AssistantCallbackComponent receiver = new GameObject("Global").AddComponent<AssistantCallbackComponent>();
            try
            {
                // Parameter names match regardless of case, and values are URL-decoded, so %20 and
                // + both become spaces.
                Application.absoluteURL = "bls://open?Room=12&user=wolf%20king&Nick=big+wolf";
                // Entering with this URL stores its parameters and raises LoginFromAppParam once.
                receiver.OnAssistantEnter("{}");
                Assert.Equal(12, assistant.GetIntParam("room"));
                Assert.Equal(("wolf king", "big wolf"), (assistant.GetStringParam("user"), assistant.GetStringParam("nick")));
                Assert.Equal(1, login.Count);

                // A URL with another scheme is ignored: the stored room stays 12 and no second
                // login event is raised.
                Application.absoluteURL = "https://example.invalid/?room=99";
                receiver.OnAssistantEnter("{}");
                Assert.Equal(12, assistant.GetIntParam("room"));
                Assert.Equal(1, login.Count);
            }
            finally
            {
                // absoluteURL is static, so it is cleared for later tests.
                Application.absoluteURL = "";
            }
        }

        [Fact]
        public void LightDeviceMessagesRaiseTheirEvents()
        {
            using IDisposable scene = Frames.Scene();
            Recorded<string> connected = Recorded<string>.On("OnLightConnect");
            Recorded<string> disconnected = Recorded<string>.On("OnLightDisConnect");
            LightCtrlCallBackComponent receiver = new GameObject("Global").AddComponent<LightCtrlCallBackComponent>();
            receiver.OnLightConnect("{\"id\":\"lamp-1\"}");
            receiver.OnLightDisConnect("{\"id\":\"lamp-1\"}");
            // Both events carry the raw JSON text, unparsed.
            Assert.Equal(("{\"id\":\"lamp-1\"}", "{\"id\":\"lamp-1\"}"), (connected.Value, disconnected.Value));
        }
    }
}
