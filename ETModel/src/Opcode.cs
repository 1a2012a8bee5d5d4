/*
 * Three reserved ushort opcodes, numbered 1 to 3.
 */
namespace ETModel
{
    public static class Opcode
    {
        public const ushort ActorResponse = 1;
        public const ushort FrameMessage = 2;
        public const ushort OneFrameMessage = 3;
    }
}
