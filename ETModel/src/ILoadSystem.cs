/*
 * Load handler contract pairing Type() with Run on an object.
 */
namespace ETModel
{
    public interface ILoadSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
