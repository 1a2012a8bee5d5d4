/*
 * Holds one conversation as decoded from chat-service JSON, including its latest message.
 */
namespace ETModel
{
    public class IMConversation
    {
        /// <summary>
        /// 来自 module IMProtocol.h
        /// </summary>
        public int type;//会话类型
        public string target_id; //会话的 Id
        public string title; // 会话标题
        public int unread_count; // 会话的未读消息数
        public bool is_top;  // 会话是否置顶
        public string sender_name; //会话的发送者昵称
        public IMMessage latest_message; //会话的最新消息

        /// <summary>
        /// Used in log output; latest_message is formatted through IMMessage.ToString.
        /// </summary>
        public override string ToString()
        {
            return
                $"{this.target_id}, {this.title}, {this.unread_count}, {this.sender_name}, {this.latest_message}";
        }
    }
}
