/*
 * Bridges game code to an Android chat service by calling methods on the current Unity activity
 * and turning the activity's later callbacks into awaitable results. Each kind of request owns one
 * completion source field. A request method waits until no earlier request of that kind is
 * pending, stores a fresh source, calls the native method and awaits it. The matching On method,
 * called from outside when the native reply arrives, takes and nulls the field and then completes
 * it. The _valid flag gates every request except Connect: it turns true only when OnConnect
 * receives a non-empty user id, and false on Clear.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace ETModel
{
    public class IMComponent : Component
    {
        public const string TextMessageClassName = "TextMessage";
        public const string LocationMessageClassName = "LocationMessage";
        public const string ImageMessageClassName = "ImageMessage";
        public const string GIFMessageClassName = "GIFMessage";
        public const string GiftMessageClassName = "GiftMessage";
        public const string TeamMessageClassName = "TeamMessage";
        public const string GameInviteMessageClassName = "GameO2OMessage";    // 游戏邀请消息
        public const string AskForGiftMessageClassName = "AskForGiftMessage"; // 索要礼物消息
        public const string GuildInviteMessageClassName = "GuildInviteMessage"; // 公会邀请消息
        public const string JsonMessageClassName = "JsonMessage";

        /// <summary>
        /// Holds the last instance whose Awake ran, and is never reset in this class.
        /// </summary>
        public static IMComponent inst { get; private set; }
        public Action<IMMessage> onSendSuccess;
        public Action<IMMessage> onSendError;
        public Action<IMMessage, int> onSendProgress;
        public Action<int, bool, bool, IMMessage> onReceive;
        /// <summary>
        /// True between a connect that returned a non-empty user id and the next Clear; while it is
        /// false, Wait returns false at once and every request except Connect returns its default
        /// value without calling native code.
        /// </summary>
        private bool _valid;

        /// <summary>
        /// Each of these fields allows at most one pending request of its kind; a non-null value
        /// means a native reply is still awaited.
        /// </summary>
        private ETTaskCompletionSource<string> _tcsConnect;
        private ETTaskCompletionSource<IMConversation> _tcsConversation;
        private ETTaskCompletionSource<List<IMConversation>> _tcsConversationList;
        private ETTaskCompletionSource<int> _tcsConversationUnreadCount;
        private ETTaskCompletionSource<bool> _tcsClearConversationUnreadStatus;
        private ETTaskCompletionSource<bool> _tcsRemoveConversation;
        private ETTaskCompletionSource<List<IMMessage>> _tcsMessageList;
        private ETTaskCompletionSource<IMMessage> _tcsSendMessage;
        private ETTaskCompletionSource<bool> _tcsRemoveMessages;

        private AndroidJavaClass javaClass;
        private AndroidJavaObject javaObject;

        public void Awake()
        {
            inst = this;
        }

        public void Init()
        {
            // Init must run before any request, since every later native call goes through the
            // activity object fetched here.
            javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            javaObject = javaClass.GetStatic<AndroidJavaObject>("currentActivity");
            javaObject.Call("IMInit", Define.IsOverseas);
        }

        public override void Dispose()
        {
            // Completes every pending request with its default value before disposal, so callers
            // that are awaiting resume instead of waiting forever.
            Clear();
            base.Dispose();
        }

        private void Clear()
        {
            // The flag is cleared first so that request methods polling in Wait stop looping and
            // return false; OnConnect below gets an empty id, which leaves the flag false.
            _valid = false;
            OnConnect(string.Empty);
            OnConversation(new IMConversation());
            OnConversationList(new List<IMConversation>());
            OnConversationUnreadCount(0);
            OnClearConversationUnreadStatus(false);
            OnRemoveConversation(false);
            OnMessageList(new List<IMMessage>());
            // Send requests complete with null, the same value the send methods return when the
            // bridge is not connected.
            OnSendMessage(null);
            OnRemoveMessages(false);
        }

        private string MakeImageUrl(string imageUrl)
        {
            var url = imageUrl.Replace("\\", "/");
            var prefix = "file://";
            if (url.StartsWith(prefix)) {
                return url;
            }
            return string.Format(url.StartsWith("/") ? "{0}{1}" : "{0}/{1}", prefix, url);
        }

        private async ETTask<bool> Wait(Func<bool> condition)
        {
            // Polls every 5 ms while the condition holds and the bridge is connected, and treats a
            // null condition as false. The result tells the caller whether it may go on: false
            // means the bridge was not connected, or was cleared while waiting.
            while (condition?.Invoke() == true && _valid) {
                await Task.Delay(5);
            }
            return _valid;
        }

        public void OnConnect(string userId)
        {
            if (!string.IsNullOrEmpty(userId)) {
                _valid = true;
            }

            // The field is read and nulled before SetResult, so a caller resuming from this result
            // can start the next request of the same kind without that new source being wiped. An
            // empty id completes the connect without setting _valid.
            var tcs = _tcsConnect;
            _tcsConnect = null;
            tcs?.SetResult(userId);
        }

        public void OnConversation(IMConversation conversation)
        {
            var tcs = _tcsConversation;
            _tcsConversation = null;
            tcs?.SetResult(conversation);
        }

        public void OnConversationList(List<IMConversation> conversations)
        {
            var tcs = _tcsConversationList;
            _tcsConversationList = null;
            tcs?.SetResult(conversations);
        }

        public void OnConversationUnreadCount(int unreadCount)
        {
            var tcs = _tcsConversationUnreadCount;
            _tcsConversationUnreadCount = null;
            tcs?.SetResult(unreadCount);
        }

        public void OnClearConversationUnreadStatus(bool success)
        {
            var tcs = _tcsClearConversationUnreadStatus;
            _tcsClearConversationUnreadStatus = null;
            tcs?.SetResult(success);
        }

        public void OnRemoveConversation(bool success)
        {
            var tcs = _tcsRemoveConversation;
            _tcsRemoveConversation = null;
            tcs?.SetResult(success);
        }

        public void OnMessageList(List<IMMessage> messages)
        {
            var tcs = _tcsMessageList;
            _tcsMessageList = null;
            tcs?.SetResult(messages);
        }

        /// <summary>
        /// Clear also calls this with null, so send awaiters can receive a null message.
        /// </summary>
        public void OnSendMessage(IMMessage message)
        {
            var tcs = _tcsSendMessage;
            _tcsSendMessage = null;
            tcs?.SetResult(message);
        }

        public void OnRemoveMessages(bool success)
        {
            var tcs = _tcsRemoveMessages;
            _tcsRemoveMessages = null;
            tcs?.SetResult(success);
        }

        /// <summary>
        /// Skips Wait, because _valid is false until this call succeeds. A second call while one is
        /// pending returns an empty id at once and does not queue.
        /// </summary>
        public async ETTask<string> Connect(string token)
        {
            if (_tcsConnect != null) {
                return string.Empty;
            }

            _tcsConnect = new ETTaskCompletionSource<string>();
            javaObject.Call("IMConnect", token);

            // Resolves with the user id passed to OnConnect; an empty result leaves _valid false,
            // so later requests return defaults until a connect succeeds.
            return await _tcsConnect.Task;
        }

        public void Disconnect()
        {
            javaObject.Call("IMDisconnect");
            // Clear runs after the native call, which invalidates the bridge and releases every
            // pending awaiter with its default value; Connect is needed again before further
            // requests.
            Clear();
        }

        public void Logout()
        {
            javaObject.Call("IMLogout");
            Clear();
        }

        public async ETTask<List<IMConversation>> GetConversationList(int count, long timeStamp)
        {
            // If an earlier list request is still pending, this polls until OnConversationList
            // nulls the field. If Clear runs in the meantime, an empty list is returned and
            // nothing is sent.
            if (!await Wait(() => _tcsConversationList != null)) {
                return new List<IMConversation>();
            }

            _tcsConversationList = new ETTaskCompletionSource<List<IMConversation>>();
            javaObject.Call("IMGetConversationList", count, timeStamp);

            return await _tcsConversationList.Task;
        }

        public async ETTask<IMConversation> GetConversation(string targetId)
        {
            if (!await Wait(() => _tcsConversation != null)) {
                return new IMConversation();
            }

            _tcsConversation = new ETTaskCompletionSource<IMConversation>();
            javaObject.Call("IMGetConversation", targetId);

            return await _tcsConversation.Task;
        }

        public async ETTask<int> GetConversationUnreadCount(string targetId)
        {
            if (!await Wait(() => _tcsConversationUnreadCount != null)) {
                return 0;
            }

            _tcsConversationUnreadCount = new ETTaskCompletionSource<int>();
            javaObject.Call("IMGetConversationUnreadCount", targetId);

            return await _tcsConversationUnreadCount.Task;
        }

        public async ETTask<bool> ClearConversationUnreadStatus(string targetId, long timestamp)
        {
            if (!await Wait(() => _tcsClearConversationUnreadStatus != null)) {
                return false;
            }

            _tcsClearConversationUnreadStatus = new ETTaskCompletionSource<bool>();
            javaObject.Call("IMClearConversationUnreadStatus", targetId, timestamp);

            return await _tcsClearConversationUnreadStatus.Task;
        }

        public async ETTask<bool> RemoveConversation(string targetId)
        {
            if (!await Wait(() => _tcsRemoveConversation != null)) {
                return false;
            }

            _tcsRemoveConversation = new ETTaskCompletionSource<bool>();
            javaObject.Call("IMRemoveConversation", targetId);

            return await _tcsRemoveConversation.Task;
        }

        public async ETTask<List<IMMessage>> GetHistoryMessageList(string targetId, int lastMessageId, int count)
        {
            if (!await Wait(() => _tcsMessageList != null)) {
                return new List<IMMessage>();
            }

            _tcsMessageList = new ETTaskCompletionSource<List<IMMessage>>();
            javaObject.Call("IMGetHistoryMessageList", targetId, lastMessageId, count);

            return await _tcsMessageList.Task;
        }

        public async ETTask<IMMessage> SendMessage(string targetId, string content)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            // Every send method shares _tcsSendMessage, so a text, image or gift send waits behind
            // any other pending send of any kind.
            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendMessage", targetId, content);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendLocationMessage(string targetId, double lat, double lng, string poi, string address, string thumbPath)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            // Only the thumbnail path goes through MakeImageUrl; the coordinates and texts pass as
            // given.
            javaObject.Call("IMSendLocationMessage", targetId, lat, lng, poi, address, MakeImageUrl(thumbPath));

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendImageMessage(string targetId, string localPath)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            // Width and height are read from the local file after the wait, and the native call
            // gets a file URL built from the same path.
            var image = NativeGallery.GetImageProperties(localPath);
            var imageUrl = MakeImageUrl(localPath);

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendImageMessage", targetId, imageUrl, image.width, image.height);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendGiftMessage(string targetId, string giftName, int num, string imageUrl, int intimacy)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            // This imageUrl is passed as given and does not go through MakeImageUrl.
            javaObject.Call("IMSendGiftMessage", targetId, giftName, num, imageUrl, intimacy);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendTeamMessage(string targetId, long id, string title, string imageUrl)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendTeamMessage", targetId, id, title, imageUrl);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendO2OMessage(string targetId, long id, string title, string imageUrl,
            string store, string room, int enterType, string extValue)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendO2OMessage", targetId, id, title, imageUrl, store, room, enterType, extValue);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendAskForGiftMessage(string targetId, long id, string title, string msg, string tips, 
                    string giftName, string imageUrl, int num)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendAskForGiftMessage", targetId, id, title, msg, tips, giftName, imageUrl, num);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendGuildInviteMessage(string targetId, long guildId, long queryId, long inviteId, long time, string guildToken, string title, 
                        int enterType, string guildName, string city, string roleName, string icon, string board, int level)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendGuildInviteMessage", targetId, guildId, queryId, inviteId, time, guildToken, title, enterType, 
                                guildName, city, roleName, icon, board, level);

            return await _tcsSendMessage.Task;
        }

        public async ETTask<IMMessage> SendJsonMessage(string targetId, int type, object jsonObj, object jsonParam)
        {
            if (!await Wait(() => _tcsSendMessage != null)) {
                return null;
            }

            // A null object is sent as an empty string instead of JSON text, so the native method
            // always receives two strings.
            var json    = jsonObj != null ? JsonHelper.ToJson(jsonObj) : "";
            var jsonPar = jsonParam != null ? JsonHelper.ToJson(jsonParam) : "";
            _tcsSendMessage = new ETTaskCompletionSource<IMMessage>();
            javaObject.Call("IMSendJsonMessage", targetId, type, json, jsonPar);

            return await _tcsSendMessage.Task;
        }

        /// <summary>
        /// Both overloads share _tcsRemoveMessages, so removing by ids and removing by conversation
        /// wait on each other.
        /// </summary>
        public async ETTask<bool> RemoveMessages(int[] messageIds)
        {
            if (!await Wait(() => _tcsRemoveMessages != null)) {
                return false;
            }

            _tcsRemoveMessages = new ETTaskCompletionSource<bool>();
            // The int returned by the native method is discarded; the outcome arrives later
            // through OnRemoveMessages.
            javaObject.Call<int>("IMRemoveMessages", messageIds);

            return await _tcsRemoveMessages.Task;
        }

        /// <summary>
        /// Removes by conversation target instead of by message ids, through the same native method
        /// name.
        /// </summary>
        public async ETTask<bool> RemoveMessages(string targetId)
        {
            if (!await Wait(() => _tcsRemoveMessages != null)) {
                return false;
            }

            _tcsRemoveMessages = new ETTaskCompletionSource<bool>();
            javaObject.Call("IMRemoveMessages", targetId);

            return await _tcsRemoveMessages.Task;
        }
    }
}
