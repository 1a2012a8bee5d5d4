/*
 * Small enumerations shared across the client: awaiter states, channel direction, download
 * priority, UI language, share kind and Wi-Fi quality.
 */
namespace ETModel
{
    public enum AwaiterStatus
    {
        Pending = 0,
        Succeeded = 1,
        Faulted = 2,
        Canceled = 3,
    }

    public enum ChannelType
    {
        Connect = 0,
        Accept = 1,
    }

    public enum DownloadPriority
    {
        eNormal = 0,
        eMostTop = 1,
    }

    public enum EGameLanguage
    {
        /// <summary>
        /// def and chs share the value 1, so they compare equal.
        /// </summary>
        def = 1,
        chs = 1,
        cht = 2,
        en = 3,
        ja = 4,
        ko = 5,
        th = 6,
        vi = 7,
    }

    public enum EShareType
    {
        eImage = 0,
        eLink = 1,
    }

    public enum EWifiQuality
    {
        eNone = 0,
        eLow = 1,
        eMiddle = 2,
        eHight = 3,
    }
}
