/*
 * Deserialize handler contract pairing Type() with Run on an object.
 */
namespace ETModel
{
    public interface IDeserializeSystem
    {
        System.Type Type();
        void Run(object o);
    }
}
