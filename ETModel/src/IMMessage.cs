/*
 * Holds one chat message as decoded from JSON, with enum views of the raw integer direction and
 * sent state.
 */
using LitJson;

namespace ETModel
{
    public class IMMessage
    {
        /// <summary>
        /// 来自 module AvimProto.h
        /// </summary>
        public string target_id; //对话的 ID
        public int message_id; //消息的 ID
        public string sender_id; //发送者 ID
        public int direction; //me -> 0, other -> 1

        public int received_state;
        /// <summary>
        /// <see cref="IMSentStates"/>
        /// </summary>
        public int sent_state;
        public long received_time;
        public long sent_time;
        public string content_class; //消息的类型对象
        /// <summary>
        /// Left as raw JsonData, since its shape depends on content_class.
        /// </summary>
        public JsonData content;

        public IMDirection Direction => (IMDirection)this.direction;

        public IMSentStates SentState => (IMSentStates)this.sent_state;

        /// <summary>
        /// Gives target, message id, direction, sent time and content class for log lines.
        /// </summary>
        public override string ToString()
        {
            return $"{this.target_id}, {this.message_id}, {this.direction}, {this.sent_time}, {this.content_class}";
        }
    }
}
