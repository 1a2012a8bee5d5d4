/*
 * Formats log entries and writes them to the Unity console through one MonoBehaviour, found or
 * created on first use, whose Inspector fields hold the filter, level table and format strings,
 * all read through the static Inst. AddMessage selects a LogInfos row by level number and drops
 * the entry when Unity's stack trace setting for that LogType is None. It then applies the
 * type-name filter where the row allows it and builds the text: time and tag, message and
 * properties, plus, for an exception, the exception chain and rewritten stack traces from the
 * GetStackTraceInfo overloads.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class LogToUnityConsole : MonoBehaviour
{
    /// <summary>
    /// One row per level: the Unity LogType that chooses the Debug method, whether the whitelist or
    /// blacklist applies, and the tag shown as {1} of logFormat01.
    /// </summary>
    [Serializable]
    public struct LogInfos
    {
        public   LogType   uLogType;
        public   bool      ignoreTest;
        public   string    logTypeName;

        public LogInfos(LogType uLogType, bool ignoreTest, string logTypeName)
        {
            this.uLogType = uLogType;
            this.ignoreTest = ignoreTest;
            this.logTypeName = logTypeName;
        }
    }

    public enum EInclude
    {
        WhiteList,
        BlackList,
        None,
    }

    [Header("Include")] 
    public  EInclude include     = EInclude.None;
    public  string[] whiteList   = Array.Empty<string>();
    public  string[] blackList   = Array.Empty<string>();
    public int stackTraceIgnoreOffset;

    /// <summary>
    /// Indexed by Log.EType value, so rows must stay in enum order. Error and Fatal set ignoreTest
    /// false and so bypass the filter.
    /// </summary>
    [Header("Log Infos")]
    public  LogInfos[] logInfos = 
    {
        new LogInfos(LogType.Log     , ignoreTest: true , "<color=white>T</color>"), 
        new LogInfos(LogType.Log     , ignoreTest: true , "<b><color=white>D</color></b>"), 
        new LogInfos(LogType.Assert  , ignoreTest: true , "<b><color=red>A</color></b>"), 
        new LogInfos(LogType.Log     , ignoreTest: true , "<color=white>I</color>"), 
        new LogInfos(LogType.Warning , ignoreTest: true , "<color=yellow>W</color>"), 
        new LogInfos(LogType.Error   , ignoreTest: false, "<b><color=red>E</color></b>"),
        new LogInfos(LogType.Error   , ignoreTest: false, "<b><color=black>F</color></b>"), 
    };
    
    /// <summary>
    /// {0} is DateTime.Now and {1} the level tag, giving a header such as
    /// [14:05:09-&lt;color=white&gt;I&lt;/color&gt;] for Info.
    /// </summary>
    [TextArea]
    public string logFormat01          = "[{0:HH:mm:ss}-{1}] ";
    [TextArea]
    public string logFormat2           = "{0}\n";
    /// <summary>
    /// {0} is the exception's full type name and {1} its message. Each inner exception gets
    /// logFormat34Separator prepended once more, so nesting depth shows as extra indentation.
    /// </summary>
    [TextArea]
    public string logFormat34          = "<i>{0}</i> : {1}\n";
    public string logFormat34Separator = "  ";
    [TextArea]
    public string logFormat5           = "<color=grey><<i>{0}</i>></color>\n";
    
    public string thisPropertysSeparator1 = "  ";
    public string thisPropertysSeparator2 = ">  <";
    public string thisPropertysNameStr    = "name";

    protected static LogToUnityConsole Inst { get; private set; }

    /// <summary>
    /// With whiteList {"Net"}, "Game.NetClient" passes and "Game.UI" does not. Contains is
    /// case-sensitive, and an empty list admits nothing under WhiteList and everything under
    /// BlackList.
    /// </summary>
    private bool Include(string type)
    {
        if (include == EInclude.None)
            return true;
        // A missing type name, as when logEx is null, is blocked by a whitelist and passed by a
        // blacklist.
        if (string.IsNullOrWhiteSpace(type))
        {
            //空 类型 默认 如下
            if (include == EInclude.WhiteList)
                return false;
            return true;
        }

        return include == EInclude.WhiteList ? whiteList.Any(x => type.Contains(x)) : !blackList.Any(x => type.Contains(x));
    }
    
    /// <summary>
    /// Reuses a component already in the scene before creating one; a created object is hidden in
    /// the hierarchy and not saved with the scene.
    /// </summary>
    static void InitInst()
    {
        if (Inst == null)
            Inst = FindObjectOfType<LogToUnityConsole>();
        else
            return;
        if (Inst == null)
        {
            Inst                   = new GameObject(nameof(LogToUnityConsole)).AddComponent<LogToUnityConsole>();
            Inst.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    static void Init()
    {
        InitInst();
    }
    
    /// <summary>
    /// logType must index logInfos, 0 to 6 with the default rows, or the array access throws.
    /// </summary>
    public static void AddMessage(int logType,string message, Exception exception, object context, object propertys,int stackTraceIgnore)
    {
        if (Inst == null)
            Init();
        
        ref var info = ref Inst.logInfos[logType];
        if(UnityEngine.Application.GetStackTraceLogType(info.uLogType) == StackTraceLogType.None)
            return;
        string type;//日志名
        if (propertys is ILogPropertys logPropertys)
            type = logPropertys.GetType().FullName;
        else
            type = propertys?.GetType().FullName;
        if (info.ignoreTest && Ignore(type))
            return;

        var messageBuilder = new StringBuilder(1024);
        // Every exception entry goes out through Debug.LogError, whatever its level, and without a
        // context object for the console to select.
        if (exception != null)
        {
            GetStackTraceInfo(messageBuilder, info.logTypeName, message, exception, LogPropertys(type, propertys, context), stackTraceIgnore);
            Debug.LogError(messageBuilder.ToString());
        }
        else
        {
            messageBuilder.AppendFormat(Inst.logFormat01, DateTime.Now, info.logTypeName);
            if (!string.IsNullOrWhiteSpace(message))
                messageBuilder.AppendFormat(Inst.logFormat2, message);

            var  logPropertysStr = LogPropertys(type, propertys, context);
            if (!string.IsNullOrWhiteSpace(logPropertysStr))
                messageBuilder.AppendFormat(Inst.logFormat5, logPropertysStr);
            
            // A LogType not listed, such as Exception set in the Inspector, throws
            // ArgumentOutOfRangeException naming logType.
            switch (info.uLogType)
            {
                case LogType.Error  

                  : Debug.LogError(messageBuilder.ToString(), context as Object); break;

                case LogType.Warning


                  : Debug.LogWarning(messageBuilder.ToString(), context as Object);break;

                case LogType.Log    

                  : Debug.Log(messageBuilder.ToString(), context as Object);break;

                default
                                    : throw new ArgumentOutOfRangeException(nameof(logType), logType, null);

                case LogType.Assert 
              : Debug.LogAssertion(messageBuilder.ToString(), context as Object); break;
            }
        }
    }

    /// <summary>
    /// logEx contributes the string itself, its type plus name for a live Unity object, its type
    /// for a destroyed or other object, or nothing for null, extended by GetPropertysStr for
    /// ILogPropertys. context then adds separator2 with short type and name for a live Unity
    /// object, nothing for a destroyed or null one, or separator2 and type otherwise. Separator2
    /// closes the first part inside logFormat5's angle brackets and opens the second.
    /// </summary>
    private static string LogPropertys(string type, object propertys, object context)
    {
        //名
        string property1Str = propertys switch
        {
            string str => str                                                                                                     //直接是字符
        ,             Object unityC when unityC != null => type + Inst.thisPropertysSeparator1 + Inst.thisPropertysNameStr + "=" + unityC.name //unity对象
         ,               { }          => type                                                                                //普通对象
          , null         => string.Empty                                                                                       //Null 
        };
        //如果继承
        if (propertys is ILogPropertys pr)
            property1Str += Inst.thisPropertysSeparator1 + pr.GetPropertysStr();
        //所属类型
        var propertys02Str = context switch
        {
            Object unityObj => unityObj == null ? string.Empty : Inst.thisPropertysSeparator2 + unityObj.GetType().Name + Inst.thisPropertysSeparator1 + Inst.thisPropertysNameStr + "=" + unityObj.name
          , { }             => Inst.thisPropertysSeparator2 + context.GetType().Name
          , null            => string.Empty
        };
        
        property1Str += propertys02Str;

        if (context is ILogPropertys cp)
            property1Str += Inst.thisPropertysSeparator1 + cp.GetPropertysStr();

        return property1Str;
    }

    /// <summary>
    /// Nothing is ignored before an instance exists.
    /// </summary>
    private static bool Ignore(string type) => !(Inst?.Include(type) ?? true);

    /// <summary>
    /// Lists the exception chain outermost first, then appends each exception's rewritten trace,
    /// repeating its header line first only when there are inner exceptions. For example, A
    /// wrapping B prints A and B, then A's header and trace, then B's header and trace; properties
    /// and the current call stack follow.
    /// </summary>
    private static (string file, int line) GetStackTraceInfo(StringBuilder messageBuilder, string logTypeName, string message, Exception exception, string propertysStr, int ignore)
    {
        (string file, int line) result = ("", -1);
        messageBuilder.AppendFormat(Inst.logFormat01, DateTime.Now, logTypeName);
        if (!string.IsNullOrWhiteSpace(message)) messageBuilder.AppendFormat(Inst.logFormat2, message);
        string formatStr;
        bool  exceptionAny  = exception != null && exception.InnerException != null;
        formatStr = Inst.logFormat34;
        for (Exception ex = exception; ex != null; ex = ex.InnerException)
        {
            messageBuilder.AppendFormat(formatStr, ex.GetType().FullName, ex.Message);
            formatStr = Inst.logFormat34Separator + formatStr;
        }

        formatStr = Inst.logFormat34;
        for (Exception ex = exception; ex != null; ex = ex.InnerException)
        {
            if (exceptionAny)
            {
                messageBuilder.AppendFormat(formatStr, ex.GetType().FullName, ex.Message);
                formatStr = Inst.logFormat34Separator + formatStr;
            }

            var traceInfo = GetStackTraceInfo(messageBuilder, ex);
            if(traceInfo.file != null)
                result = traceInfo;
        }

        if (!string.IsNullOrWhiteSpace(propertysStr)) messageBuilder.AppendFormat(Inst.logFormat5, propertysStr);

        // With an exception, file and line come from the last exception trace that yielded a file,
        // and the call stack's result is discarded.
        if (exception != null)
            GetStackTraceInfo(messageBuilder, new StackTrace(true), ignore + Inst.stackTraceIgnoreOffset);
        else
            result    = GetStackTraceInfo(messageBuilder, new StackTrace(true), ignore + Inst.stackTraceIgnoreOffset);
        
        return result;
    }

    private static (string file, int line) GetStackTraceInfo(StringBuilder stackTraceBuilder, Exception exception)
    {
        (string file, int line) result = (null, -1);
        try
        {
            string stackTrace = exception.StackTrace;
            if (stackTrace != null)
            {
                stackTrace           = stackTrace.Replace("  at ", "");
                stackTrace           = Regex.Replace(stackTrace, @"\[0x(.+)\] in", "(at");
                stackTrace           = Regex.Replace(stackTrace, @":(\d+)\s", ":$1)");
                stackTrace           = Regex.Replace(stackTrace, @"\s\/(.+)\/Assets\/", " Assets/");
                var match = Regex.Match(stackTrace, @"Assets\/(.+):");
                string file  = match.Length > 0 ? stackTrace.Substring(match.Index, match.Length - 1) : null;
                match = Regex.Match(stackTrace, @":(\d+)\)");
                string lineRaw = match.Length > 0 ? stackTrace.Substring(match.Index + 1, match.Length - 2) : null;
                int line    = string.IsNullOrWhiteSpace(lineRaw) ? 0 : int.Parse(lineRaw);

                result = (file, line);
                
                stackTraceBuilder.Append(stackTrace);
                stackTraceBuilder.AppendLine();
            }
        }
        catch (Exception e)
        {
            // A failure while rewriting is reported instead of ending the log entry; that
            // exception's trace text is then left out, and (null, -1) is returned when parsing had
            // not finished.
            Debug.LogException(e);
        }
        return result;
    }

    /// <summary>
    /// Prints frames from ignore on, with ignore clamped to 0..FrameCount: with 10 frames and
    /// ignore 3, frames 3 to 9 appear. Each frame is shown as Type.Method (ParamTypes), plus (at
    /// file:line) when it has a file, and the method returns the first frame that has a file name.
    /// </summary>
    private static (string file, int line) GetStackTraceInfo(StringBuilder stackTraceBuilder, StackTrace stackTrace, int ignore)
    {
        int  traceCount = stackTrace.FrameCount;
        string fileName  = default;
        int    lineNum   = default;
        ignore = Mathf.Clamp(ignore, 0, traceCount);
        for (int i = ignore; i < traceCount; i++)
        {
            var frame       = stackTrace.GetFrame(i);
            stackTraceBuilder.AppendFormat("{0}.{1}", frame.GetMethod().DeclaringType.Name, frame.GetMethod().Name);

            var parameterInfos = frame.GetMethod().GetParameters();
            int  len             = parameterInfos.Length;
            if (len == 0)
                stackTraceBuilder.Append(" () ");
            else
            {
                stackTraceBuilder.Append(" (");
                for (int p = 0; p < len; p++)
                {
                    stackTraceBuilder.AppendFormat("{0}", parameterInfos[p].ParameterType.Name);
                    if (p != len - 1)
                        stackTraceBuilder.Append(", ");
                }

                stackTraceBuilder.Append(") ");
            }
            
            string frameFile = frame.GetFileName();
            // Backslashes become slashes and the part before /Assets/, matched without regard to
            // case, is dropped, so C:\p\Assets\A.cs prints as Assets/A.cs.
            if (!string.IsNullOrEmpty(frameFile) && !frameFile.ToLower().Equals("unknown"))
            {
                frameFile = frameFile.Replace(@"\", "/");
                int assetsIndex = frameFile.ToLower().IndexOf("/assets/");
                if (assetsIndex < 0)
                    assetsIndex = frameFile.ToLower().IndexOf("assets/");
                if (assetsIndex > 0)
                    frameFile = frameFile.Substring(assetsIndex + 1);
                stackTraceBuilder.AppendFormat("(at {0}:{1})", frameFile, frame.GetFileLineNumber());
            }

            if (fileName == null)
            {
                fileName = frameFile;
                lineNum  = frame.GetFileLineNumber();
            }

            stackTraceBuilder.AppendLine();
        }

        return (fileName, lineNum);
    }
}
