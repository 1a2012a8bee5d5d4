/*
 * Awake handler contracts that take the target object plus zero to three typed arguments, and a
 * separate interface exposing the handled System.Type.
 */
namespace ETModel
{
    public interface IAwake
    {
        void Run(object o);
    }

    public interface IAwakeSystem
    {
        System.Type Type();
    }

    public interface IAwake<A>
    {
        void Run(object o, A a);
    }

    public interface IAwake<A, B>
    {
        void Run(object o, A a, B b);
    }


    public interface IAwake<A, B, C>
    {
        void Run(object o, A a, B b, C c);
    }
}
