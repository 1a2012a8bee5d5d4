/*
 * Start handler contract pairing a Type() query with Run on an object.
 */
namespace ETModel
{
    public interface IStartSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
