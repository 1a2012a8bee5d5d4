/*
 * Contract whose GetFilter returns an array of types.
 */
namespace ETModel
{
    public interface IFilter
    {
        System.Type[] GetFilter();
    }
}
