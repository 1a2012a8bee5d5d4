/*
 * Static entry points for leveled logging. Each method turns its level into the matching EType
 * number and forwards the message, optional exception, context, logEx source and frame-skip count
 * to LogToUnityConsole.AddMessage. Trace, Debug and Assert carry Conditional("UNITY_ASSERTIONS"),
 * so their calls are removed when that symbol is not defined, including the evaluation of their
 * arguments.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public static class Log
{
    /// <summary>
    /// Number of frames skipped in the printed call stack. When an exception is logged, the trace
    /// is taken inside LogToUnityConsole. Frames 0 to 2 are then that formatter, AddMessage and the
    /// Log method, and frame 3 is the caller.
    /// </summary>
    public const int             StackTraceIgnore = 3;
    [Conditional("UNITY_ASSERTIONS")]
    public static void Trace(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Trace, message, null, context, logEx, stackTraceIgnore);
    [Conditional("UNITY_ASSERTIONS")]
    public static void Debug(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Debug, message, null, context, logEx, stackTraceIgnore);
    [Conditional("UNITY_ASSERTIONS")]
    public static void Assert(bool condition, string message = default, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore)
    {
        // Only a false condition logs; a true one returns before any formatting happens.
        if(condition)
            return;
        LogToUnityConsole.AddMessage((int)EType.Assert, message, null, context, logEx, stackTraceIgnore);
    }
    public static void Info(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Info, message, null, context, logEx, stackTraceIgnore);
    public static void Warning(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Warning, message, null, context, logEx, stackTraceIgnore);
    public static void Error(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Error, message, null, context, logEx, stackTraceIgnore);
    public static void Error(Exception exception, string message = default, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Error, message, exception, context, logEx, stackTraceIgnore);
    public static void Fatal(string message, Object context = default, object logEx = default, int stackTraceIgnore = StackTraceIgnore) => LogToUnityConsole.AddMessage((int)EType.Fatal, message, null, context, logEx, stackTraceIgnore);
    public static IDisposable Profile(string message, Object context = null, object logEx = null)
    {
        return null;
    }

    /// <summary>
    /// The numeric value is used as an index into LogToUnityConsole.logInfos, so adding or
    /// reordering members needs a matching row there.
    /// </summary>
    public enum EType
    {
        Trace,
        Debug,
        Assert,
        Info,
        Warning,
        Error,
        Fatal,
    }

    public struct _LogProfile : IDisposable
    {
        public string     message;
        public object     context;
        public object     logEx;
        public Stopwatch  stopwatch;
        
        /// <summary>
        /// Requires stopwatch to be assigned: a default struct holds a null stopwatch, and Dispose
        /// then throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            stopwatch.Stop();
        }
    }
}
