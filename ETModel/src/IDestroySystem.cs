/*
 * Destroy handler contract pairing Type() with Run on an object.
 */
namespace ETModel
{
    public interface IDestroySystem
    {
        System.Type Type();
        void Run(object o);
    }
}
