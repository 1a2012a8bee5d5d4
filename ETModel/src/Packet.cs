/*
 * Packet layout constants. The size prefix is 2 or 4 bytes, the opcode sits at offset 0, and the
 * message starts at offset 2, so a ushort opcode fills exactly the first two bytes.
 */
namespace ETModel
{
    public static class Packet
    {
        public const int PacketSizeLength2 = 2;
        public const int PacketSizeLength4 = 4;
        public const int MinPacketSize = 2;
        public const int OpcodeIndex = 0;
        public const int MessageIndex = 2;
    }
}
