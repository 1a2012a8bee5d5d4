/*
 * Outcome states of a permission request. None is 0, so a freshly declared or default status holds
 * None until a check assigns another state.
 */
namespace ETModel
{
    public enum PermissionStatus
    {
        /// <summary>
        /// 还不需要做什么操作，还需要先获取手机状态信息
        /// </summary>
        None,

        /// <summary>
        /// 权限已申请成功
        /// </summary>
        Successful,

        /// <summary>
        /// 权限不足，但是可以继续申请
        /// </summary>
        Denied,

        /// <summary>
        /// 权限被拒绝，并且不再允许使用弹框提示授权申请，需要引导到设置页面打开
        /// </summary>
        DeniedAndDontAskAgain,

        /// <summary>
        /// 出现异常的情况
        /// </summary>
        Failure,

    }

}
