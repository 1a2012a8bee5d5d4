/*
 * Change handler contract pairing Type() with Run on an object.
 */
namespace ETModel
{
    public interface IChangeSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
