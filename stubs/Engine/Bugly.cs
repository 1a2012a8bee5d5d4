/*
 * Stand-in for the Bugly crash-reporting SDK (outside code, a reporting service): it keeps the app id,
 * scene and log lines it is given and sends nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public enum LogSeverity { Log, LogDebug, LogInfo, LogWarning, LogAssert, LogError, LogException }

public static class BuglyAgent
{
    public static string AppId { get; private set; }
    public static int SceneId { get; private set; }
    public static readonly List<string> Logs = new List<string>();

    public static void InitWithAppId(string appId) => AppId = appId;
    public static void SetScene(int sceneId) => SceneId = sceneId;
    public static void PrintLog(LogSeverity level, string message) => Logs.Add($"{level}: {message}");
}

public abstract class BuglyCallback
{
    public abstract void OnApplicationLogCallbackHandler(string condition, string stackTrace, LogType type);
}
