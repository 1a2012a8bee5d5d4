/*
 * Declares four refresh contracts with identical members, Type() and Run(object). Because the
 * members match, only the interface a type implements tells a daily handler from a zero-reset,
 * weekly or monthly one.
 */
namespace ETModel
{
    /// <summary>
    /// 每日刷新接口
    /// </summary>
    public interface IDailyRefreshSystem
    {
        System.Type Type();
        void Run(object o);
    }

    /// <summary>
    /// 每日零点重置接口
    /// </summary>
    public interface IDailyZeroResetSystem
    {
        /// <summary>
        /// Same members as IDailyRefreshSystem, yet a separate type, so implementing one does not
        /// implement the other.
        /// </summary>
        System.Type Type();
        void Run(object o);
    }

    /// <summary>
    /// 每周刷新接口
    /// </summary>
    public interface IWeeklyRefreshSystem
    {
        System.Type Type();
        void Run(object o);
    }

    /// <summary>
    /// 每月刷新接口
    /// </summary>
    public interface IMonthlyRefreshSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
