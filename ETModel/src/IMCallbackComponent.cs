/*
 * Parses chat-service events arriving as JSON and forwards them to the scene's IMComponent.
 * OnIMEvent reads the integer event and code fields. A nonzero code is logged and, for events that
 * have a handler, answered with an empty or false result so the caller still gets a reply. A zero
 * code decodes the event's payload into IMConversation, IMMessage, counts or flags and passes them
 * on. Every call uses null-conditional access, so nothing is forwarded when Awake found no
 * IMComponent.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 负责 IM 回调解析与转发
    /// </summary>
    public class IMCallbackComponent : MonoBehaviour
    {
        /// <summary>
        /// Values follow declaration order from 0, and the incoming event number is cast straight
        /// to them; for example event 8 is Send and 12 is Remove.
        /// </summary>
        private enum IMEvent
        {
            Connect,
            DBOpen,
            Conversation,
            ConversationList,
            ConversationUnreadCount,
            ClearConversationUnreadStatus,
            RemoveConversation,
            HistoryMessageList,
            Send,
            SendSuccess,
            SendProgress,
            Receive,
            Remove,
        }

        IMComponent component;

        private void Awake()
        {
            // Looked up once; an IMComponent added to the scene later is not seen by this
            // MonoBehaviour.
            this.component = Game.Scene.GetComponent<IMComponent>();
        }

        /// <summary>
        /// IM 回调
        /// </summary>
        public void OnIMEvent(string json)
        {
            var data = JsonHelper.FromJson<JsonData>(json);
            // The cast does not check range, so an unknown number gets through here; it reaches
            // the default throw in the error branch and matches no case in the success branch.
            var ev = (IMEvent)int.Parse(data["event"].ToString());
            var code = int.Parse(data["code"].ToString());
            // Code 0 means success; any other value takes the error branch and returns without
            // reading a payload, except for Send.
            if (code != 0)
            {
                Log.Error($"OnIMEvent '{ev}' error, code '{code}', json '{json}'");
                switch (ev)
                {
                    case IMEvent.Connect:
                        this.component?.OnConnect(string.Empty);
                        break;
                    case IMEvent.Conversation:
                        this.component?.OnConversation(new IMConversation());
                        break;
                    case IMEvent.ConversationList:
                        this.component?.OnConversationList(new List<IMConversation>());
                        break;
                    case IMEvent.ConversationUnreadCount:
                        this.component?.OnConversationUnreadCount(0);
                        break;
                    case IMEvent.ClearConversationUnreadStatus:
                        this.component?.OnClearConversationUnreadStatus(false);
                        break;
                    case IMEvent.RemoveConversation:
                        this.component?.OnRemoveConversation(false);
                        break;
                    case IMEvent.HistoryMessageList:
                        this.component?.OnMessageList(new List<IMMessage>());
                        break;
                    case IMEvent.Send:
                        // OnSendMessage gets null first, then the failed message is parsed from
                        // the message field and passed to onSendError; if that field is missing,
                        // the parse throws after OnSendMessage has already run.
                        this.component?.OnSendMessage(null);
                        var message = JsonHelper.FromJson<IMMessage>(data["message"].ToJson()); //发送错误原因
                        this.component?.onSendError?.Invoke(message);
                        break;
                    case IMEvent.Remove:
                        this.component?.OnRemoveMessages(false);
                        break;
                    // These have no fallback result, so an error for them is only logged.
                    case IMEvent.DBOpen:
                    case IMEvent.SendSuccess:
                    case IMEvent.SendProgress:
                    case IMEvent.Receive:
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
                return;
            }

            Log.Info($"OnIMEvent '{ev}. code '{code}', json '{json}'");
            switch (ev)
            {
                case IMEvent.Connect:
                {
                    var userId = data["user_id"].ToString();
                    this.component?.OnConnect(userId);
                    break;
                }
                case IMEvent.Conversation:
                {
                    var conversation = JsonHelper.FromJson<IMConversation>(data["conversation"].ToJson());
                    this.component?.OnConversation(conversation);
                    break;
                }
                case IMEvent.ConversationList:
                {
                    // A null result from the parse is replaced with an empty list, so
                    // OnConversationList is not handed null here.
                    var conversations = JsonHelper.FromJson<List<IMConversation>>(data["conversation_list"].ToJson())
                                     ?? new List<IMConversation>();
                    this.component?.OnConversationList(conversations);
                    break;
                }
                case IMEvent.ConversationUnreadCount:
                {
                    // int.Parse and bool.Parse in these cases throw on a missing or malformed
                    // value; bool.Parse accepts true and false in any letter case.
                    var count = int.Parse(data["unread_count"].ToString());
                    this.component?.OnConversationUnreadCount(count);
                    break;
                }
                case IMEvent.ClearConversationUnreadStatus:
                    // Success carries no payload to read, so true is reported directly.
                    this.component?.OnClearConversationUnreadStatus(true);
                    break;
                case IMEvent.RemoveConversation:
                {
                    var success = bool.Parse(data["success"].ToString());
                    this.component?.OnRemoveConversation(success);
                    break;
                }
                case IMEvent.HistoryMessageList:
                {
                    // The history event carries either a message_list array or a single message; a
                    // missing message_list key raises KeyNotFoundException, and the single message
                    // is then wrapped in a one-element list.
                    try
                    {
                        var messages = JsonHelper.FromJson<List<IMMessage>>(data["message_list"].ToJson()) ??
                                       new List<IMMessage>();
                        this.component?.OnMessageList(messages);
                    }
                    catch (System.Collections.Generic.KeyNotFoundException)
                    {
                        var message = JsonHelper.FromJson<IMMessage>(data["message"].ToJson());
                        this.component?.OnMessageList(new List<IMMessage>() { message });
                    }
                    break;
                }
                case IMEvent.Send:
                {
                    var message = JsonHelper.FromJson<IMMessage>(data["message"].ToJson());
                    this.component?.OnSendMessage(message);
                    break;
                }
                case IMEvent.SendSuccess:
                {
                    var message = JsonHelper.FromJson<IMMessage>(data["message"].ToJson());
                    this.component?.onSendSuccess?.Invoke(message);
                    break;
                }
                case IMEvent.SendProgress:
                {
                    var messageJson = data["message"].ToJson();
                    var progress = int.Parse(data["progress"].ToString());
                    var message = JsonHelper.FromJson<IMMessage>(messageJson);
                    this.component?.onSendProgress?.Invoke(message, progress);
                    break;
                }
                case IMEvent.Receive:
                {
                    // left, has_package and offline are parsed before the message and passed with
                    // it unchanged to onReceive.
                    var left = int.Parse(data["left"].ToString());
                    var hasPackage = bool.Parse(data["has_package"].ToString());
                    var offline = bool.Parse(data["offline"].ToString());
                    var message = JsonHelper.FromJson<IMMessage>(data["message"].ToJson());
                    this.component?.onReceive?.Invoke(left, hasPackage, offline, message);
                    break;
                }
                // Opening the local database needs no forwarding.
                case IMEvent.DBOpen:
                {
                    break;
                }
                case IMEvent.Remove:
                {
                    var success = bool.Parse(data["success"].ToString());
                    this.component?.OnRemoveMessages(success);
                    break;
                }
            }
        }
    }
}
