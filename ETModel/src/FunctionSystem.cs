/*
 * Contracts for opening and closing functions: one Run takes a user id and a function id, while
 * the per-module open and close handlers take the module object plus the function id.
 */
namespace ETModel
{
    /// <summary>
    /// 玩家功能开闭接口
    /// </summary>
    public interface IFunctionOpenSystem
    {
        void Run(int userId, int functionId);
    }

    /// <summary>
    /// 玩家功能开闭对应模块接口
    /// </summary>
    public interface IFunctionOpenUnitSystem
    {
        System.Type Type();

        void Run(object obj, int functionId);
    }

    /// <summary>
    /// 玩家关闭功能模块接口
    /// </summary>
    public interface IFunctionCloseUnitSystem
    {
        System.Type Type();

        void Run(object obj, int functionId);
    }
}
