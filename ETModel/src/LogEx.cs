/*
 * Extension methods that let ILogPropertys implementers and Unity objects log with themselves as
 * the logEx source, forwarding to Log with a frame-skip count of 4. For ILogPropertys callers, the
 * console filter takes its type name from the implementer, and its GetPropertysStr text is
 * appended to the entry. For Unity objects, the object serves as both context and logEx.
 */
using System;
using Object = UnityEngine.Object;

public static class LogEx 
{
    /// <summary>
    /// One more than Log.StackTraceIgnore because the extension method adds its own frame between
    /// the caller and Log, so the first printed frame is still the caller.
    /// </summary>
    public const int StackTraceIgnore = 4;
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogTrace(this ILogPropertys logPropertys, string message, Object context = default) => Log.Trace(message, context, logPropertys, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogDebug(this ILogPropertys logPropertys, string message, Object context = default) => Log.Debug(message, context, logPropertys, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssert(this ILogPropertys logPropertys, Object context, string message      = null) => Log.Assert(false, message, context, logPropertys, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssert(this ILogPropertys logPropertys, bool     condition, string message = default, Object context = default) => Log.Assert(condition, message, context, logPropertys, StackTraceIgnore);
    /// <summary>
    /// The optional context becomes the object the console selects and adds a Type name=... section
    /// after the logEx description.
    /// </summary>
    public static void LogInfo(this ILogPropertys logPropertys, string         message, Object context = default) => Log.Info(message, context, logPropertys, StackTraceIgnore);
    public static void LogWarning(this ILogPropertys logPropertys, string      message, Object context = default) => Log.Warning(message, context, logPropertys, StackTraceIgnore);
    /// <summary>A plain tag stands as the logEx source where no object is at hand.</summary>
    public static void LogWarning(string tag, string message) => Log.Warning(message, default, tag, StackTraceIgnore);
    public static void LogError(this ILogPropertys logPropertys, string        message, Object context = default) => Log.Error(message, context, logPropertys, StackTraceIgnore);
    /// <summary>
    /// Exception overloads take the exception branch in AddMessage, which always writes through
    /// Debug.LogError with the exception chain and stack traces.
    /// </summary>
    public static void LogError(this ILogPropertys logPropertys, Exception     exception, string message = default, Object context = default) => Log.Error(exception, message, context, logPropertys, StackTraceIgnore);
    public static void LogFatal(this ILogPropertys logPropertys, string        message, Object context = default) => Log.Fatal(message, context, logPropertys, StackTraceIgnore);
    public static IDisposable LogProfile(this ILogPropertys logPropertys, string message, Object context = default)
    {
        return null;
    }
    
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogTrace(this Object context, string message) => Log.Trace(message, context, context, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogDebug(this Object context, string message) => Log.Debug(message, context, context, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssert(this Object context, string message = null) => Log.Assert(false, message, context, context, StackTraceIgnore);
    [System.Diagnostics.Conditional("UNITY_ASSERTIONS")]
    public static void LogAssert(this Object context, bool condition, string message = default) => Log.Assert(condition, message, context, context, StackTraceIgnore);
    /// <summary>
    /// Passing the object twice makes the type filter use its full type name, giving an entry like
    /// &lt;Game.Player  name=Hero&gt;  &lt;Player  name=Hero&gt; for a component named Hero.
    /// </summary>
    public static void LogInfo(this Object context, string         message) => Log.Info(message, context, context, StackTraceIgnore);
    public static void LogWarning(this Object context, string      message) => Log.Warning(message, context, context, StackTraceIgnore);
    public static void LogError(this Object context, string        message) => Log.Error(message, context, context, StackTraceIgnore);
    public static void LogError(this Object context, Exception     exception, string message = default) => Log.Error(exception, message, context, context, StackTraceIgnore);
    public static IDisposable LogProfile(this Object context, string message)
    {
        return null;
    }
}
