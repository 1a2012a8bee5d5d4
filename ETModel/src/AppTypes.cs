/*
 * Enumerations that tag the running build, the server roles, the assembly kinds and the client
 * device kinds. AppType and EClientType are bit flags, so one value can combine several roles and
 * be tested with bitwise AND. The combined AppType members are precomputed unions of single bits.
 */
using System;

namespace ETModel
{
    public enum APPType
    {
        None = 0,
        Dev = 1,
        Test = 2,
        Pre = 3,
        Dist = 4,
        Review = 5,
        TxTest = 6,
    }

    [Flags]
    public enum AppType
    {
        None = 0,
        Manager = 1,
        Realm = 2,
        Gate = 4,
        Http = 8,
        DB = 16,
        Location = 32,
        Logic = 64,
        Fight = 128,
        Center = 256,
        OfflineFight = 512,
        Guild = 1024,
        Social = 1024,
        BenchmarkWebsocketServer = 67108864,
        BenchmarkWebsocketClient = 134217728,
        Robot = 268435456,
        Benchmark = 536870912,
        ClientH = 1073741824,
        /// <summary>
        /// ClientM is bit 31, the sign bit of int, which is why its literal is negative.
        /// </summary>
        ClientM = -2147483648,
        AllFight = 640,
        GateSessionCom = 1992,
        GateAndRealm = 6,
        DeviceSession = 640,
        LogicUnitOperNotic = 1920,
        UserOnlineNotice = 1992,
        UnitSyncData = 1984,
        /// <summary>
        /// AllServer is 2047 plus 67108864: every bit from Manager through Guild, plus
        /// BenchmarkWebsocketServer.
        /// </summary>
        AllServer = 67110911,
    }

    public enum DLLType
    {
        Model = 0,
        Hotfix = 1,
        Editor = 2,
        ELib = 3,
    }

    [Flags]
    public enum EClientType
    {
        Unknow = 0,
        ePad = 8,
        eMobileAndroid = 64,
        eMobileJudgeAndroid = 256,
        eMobileIOS = 1024,
        eMobileJudgeIOS = 512,
    }

    public enum EnvKey
    {
        ChannelError = 0,
    }
}
