/*
 * Declares an empty class that has no fields, methods or state.
 */
namespace ETModel
{
    public class IOSHelper
    {
    }
}
