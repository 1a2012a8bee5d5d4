/*
 * Contract for config records that carry a settable long Id.
 */
namespace ETModel
{
    public interface IConfig
    {
        long Id { get; set; }
    }
}
