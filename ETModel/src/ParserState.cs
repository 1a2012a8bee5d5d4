/*
 * Two parser phases: the size prefix first, then the body.
 */
namespace ETModel
{
    public enum ParserState
    {
        PacketSize,
        PacketBody
    }
}
