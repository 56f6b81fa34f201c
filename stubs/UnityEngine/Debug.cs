// Stand-in for Unity's UnityEngine (Debug): every log is one line on stderr (and goes to Application.logMessageReceived); drawing calls do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static string Text(object message) => message == null ? "Null" : message is Object o && Object.IsNull(o) ? "null" : message.ToString();
        static string OneLine(string s) => s.Replace("\r\n", " | ").Replace('\n', ' ').Replace('\r', ' ');

        static void Write(LogType type, string message, string stackTrace = "")
        {
            string tag = type == LogType.Log ? "Log" : type.ToString();
            lock (s_Lock) Console.Error.WriteLine($"[{tag}] {OneLine(message)}");
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Text(message));
        /// <summary>
        /// The context is dropped in this stub, while Unity keeps it with the console entry so the
        /// object can be selected.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));

        // One line: the exception and where it was thrown.
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            string trace = exception.StackTrace ?? "";
            string where = trace.Split('\n')[0].Trim();
            string ctx = Object.IsNull(context) ? "" : $" (in {context.name})";
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}{ctx}{(where.Length > 0 ? " " + where : "")}", trace);
        }

        /// <summary>
        /// Nothing is drawn in this stub, while Unity draws the line in the editor's Scene view for
        /// the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
