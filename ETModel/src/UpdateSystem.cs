/*
 * Update and late-update handler contracts, each with Type() and Run(object).
 */
namespace ETModel
{
    public interface IUpdateSystem
    {
        System.Type Type();
        void Run(object o);
    }

    public interface ILateUpdateSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
