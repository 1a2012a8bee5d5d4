/*
 * Unit contract pairing Type() with RunReadyforRun on an object.
 */
namespace ETModel
{
    public interface IUnitSystem
    {
        System.Type Type();
        void RunReadyforRun(object o);
    }
}
