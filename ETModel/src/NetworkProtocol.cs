/*
 * Transport choices with implicit values 0, 1 and 2, so reordering them changes their numbers.
 */
namespace ETModel
{
    public enum NetworkProtocol
    {
        KCP,
        TCP,
        WebSocket
    }
}
