/*
 * Groups of compile-time constants: numeric activity ids, snake_case parameter key strings and a
 * fixed design resolution.
 */
namespace ETModel
{
    public static class ActivityID
    {
        public const int DailySign = 1;
        public const int GrowthFund = 2;
        public const int CumRecharge = 3;
        public const int SingleBuy = 4;
        public const int Invite = 5;
    }

    public static class AssistParamName
    {
        public const string UserId = "user_id";
        public const string Token = "token";
        public const string RoomId = "room_id";
        public const string EnterType = "enter_type";
        public const string ExtValue = "ext_value";
    }

    public static class DesignerConst
    {
        /// <summary>
        /// 750 by 1334 is a portrait layout, with height greater than width.
        /// </summary>
        public const int ScreenResolutionWidth = 750;
        public const int ScreenResolutionHeight = 1334;
    }
}
