/*
 * Byte tags SYN = 1 through MSG = 4; zero has no tag.
 */
namespace ETModel
{
    public static class KcpProtocalType
    {
        public const byte SYN = 1;
        public const byte ACK = 2;
        public const byte FIN = 3;
        public const byte MSG = 4;
    }
}
