/*
 * Event contract invokable with no argument or with one object.
 */
namespace ETModel
{
    public interface IEvent
    {
        void Invoke();
        void Invoke(object obj);
    }
}
