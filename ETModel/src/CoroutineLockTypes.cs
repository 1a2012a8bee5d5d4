/*
 * Types used by lock and config code: a contract for reading config text and objects, a record
 * pairing a pending lock completion source with a time value, and the list of lock kinds.
 */
namespace ETModel
{
    public interface ConfigReaderInterface
    {
        string GetText(string key);
        T ToObject<T>(string str);
    }

    public struct CoroutineLockInfo
    {
        public ETTaskCompletionSource<CoroutineLock> Tcs;
        public int Time;
    }

    public enum CoroutineLockType
    {
        None = 0,
        Client = 1,
        ServerLibDB = 2,
        RealmLogin = 3,
        LoginGate = 4,
        LoginOutGate = 5,
        LogicUnitLogin = 6,
        UpgradeRoom = 7,
        AttachedUnit = 8,
        StartMatch = 9,
        QRCodeOnlineRoom = 10,
        QueryUnitData = 11,
        LoadGiuldRankData = 12,
        LoadGuildData = 13,
        CallPlayerFucn = 14,
        PeakGameMatch = 15,
        BloodTowerMatch = 16,
        UserRegister = 17,
        /// <summary>
        /// Max comes after the last kind, so it equals the number of values below it, 18.
        /// </summary>
        Max = 18,
    }
}
