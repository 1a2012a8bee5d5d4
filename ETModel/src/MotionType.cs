/*
 * Motion states with implicit values 0, 1 and 2.
 */
namespace ETModel
{
    public enum MotionType
    {
        None,
        Idle,
        Run
    }
}
