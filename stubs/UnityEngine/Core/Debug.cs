// Stand-in for UnityEngine.Debug and LogType: log calls go to Debug.Sink (by default Console.WriteLine);
// the host or a test may replace the sink. Drawing calls only exist for the editor view and draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        static readonly Action<LogType, string> DefaultSink = (type, message) =>
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
        };

        public static Action<LogType, string> Sink = DefaultSink;

        static void Write(LogType type, object message)
        {
            Action<LogType, string> sink = Sink ?? DefaultSink;
            sink(type, message == null ? "Null" : message.ToString());
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        /// <summary>
        /// The context object is ignored here, and in LogError too; Unity uses it to select that
        /// object when the console entry is clicked in the editor.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        /// <summary>
        /// This check runs in every build, while Unity compiles Debug.Assert calls only when
        /// UNITY_ASSERTIONS is defined.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }
    }
}
