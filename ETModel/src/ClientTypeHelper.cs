/*
 * Sets the client type to Android mobile; Is reports whether two flag values share any bit.
 */
namespace ETModel
{
    public static class ClientTypeHelper
    {
        public const EClientType ClientType = EClientType.eMobileAndroid;
		
        public static bool Is(this EClientType a, EClientType b)
        {
            return (a & b) != 0;
        }
    }
}
