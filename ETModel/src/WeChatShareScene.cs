/*
 * Share targets with implicit values 0, 1 and 2.
 */
namespace ETModel
{
    public enum WeChatShareScene
    {
        Session, //聊天界面
        Timeline, //朋友圈
        Favorite //收藏
    }
}
