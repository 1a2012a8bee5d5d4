/*
 * Per-index WeChat configuration tables: app ids, universal links and associated domain entries.
 * All three arrays hold five entries, so an index that is valid in one is valid in the others.
 */
using UnityEngine;

namespace ETModel
{
    public class WeChatComponent_iOS : MonoBehaviour
    {
        /// <summary>
        /// The first three entries are equal, and so are the last two.
        /// </summary>
        public static readonly string[] wxAppIds =
        {
            "WECHAT_APP_ID_A",
            "WECHAT_APP_ID_A",
            "WECHAT_APP_ID_A",
            "WECHAT_APP_ID_B",
            "WECHAT_APP_ID_B",
        };
            
        public static readonly string[] wxUniversalLinks =
        {
            "https://lrs-tt.talrivel.com/game/",
            "https://lrs-tt.talrivel.com/game/",
            "https://lrs-tt.talrivel.com/game/",
            "https://lrs-tt.talrivel.com/game/",
            "https://lrs-tt.talrivel.com/game/",
        };

        /// <summary>
        /// Each entry has the applinks: prefix before the host.
        /// </summary>
        public static readonly string[] wxApplinks =
        {
            "applinks:lrs-tt.talrivel.com",
            "applinks:lrs-tt.talrivel.com",
            "applinks:lrs-tt.talrivel.com",
            "applinks:lrs-tt.talrivel.com",
            "applinks:lrs-tt.talrivel.com",
        };
    }
}
