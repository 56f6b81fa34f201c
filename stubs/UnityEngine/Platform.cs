// Stand-in for Unity's UnityEngine (platform bridges): AndroidJavaObject/AndroidJavaClass log what was asked and answer defaults (bridged objects come back as further stand-ins).
using System;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Name;

        /// <summary>
        /// Unlike the public constructor, this one writes no log line.
        /// </summary>
        internal AndroidJavaObject(string name, bool quiet) { m_Name = name; }
        public AndroidJavaObject(string className, params object[] args)
        {
            m_Name = className;
            // The request is only logged and no Java object exists; Unity builds the object
            // through JNI.
            Debug.Log($"AndroidJava: new {className}({Args(args)})");
        }

        static string Args(object[] args) => args == null ? "" : string.Join(", ", args.Select(a => a switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            AndroidJavaObject o => o.m_Name,
            AndroidJavaRunnable _ => "<runnable>",
            _ => a.ToString()
        }));

        // Bridged objects answer as further stand-ins, so chained calls keep working; other types get their default value.
        T Answer<T>(string what)
        {
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(what, false);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(what, false);
            if (typeof(T) == typeof(string)) return (T)(object)"";
            return default;
        }

        void Log(string kind, string member, object[] args) => Debug.Log($"AndroidJava: {m_Name}.{kind} {member}{(args == null ? "" : "(" + Args(args) + ")")}");

        // A runnable handed to the activity runs at once, as it would on the UI thread.
        public void Call(string methodName, params object[] args)
        {
            Log("Call", methodName, args ?? new object[0]);
            foreach (var a in args ?? new object[0])
                if (a is AndroidJavaRunnable r)
                    try { r(); } catch (Exception e) { Debug.LogException(e); }
        }
        public T Call<T>(string methodName, params object[] args) { Log("Call", methodName, args ?? new object[0]); return Answer<T>($"{m_Name}.{methodName}()"); }
        public void CallStatic(string methodName, params object[] args) => Log("CallStatic", methodName, args ?? new object[0]);
        public T CallStatic<T>(string methodName, params object[] args) { Log("CallStatic", methodName, args ?? new object[0]); return Answer<T>($"{m_Name}.{methodName}()"); }
        public T Get<T>(string fieldName) { Log("Get", fieldName, null); return Answer<T>($"{m_Name}.{fieldName}"); }
        public T GetStatic<T>(string fieldName) { Log("GetStatic", fieldName, null); return Answer<T>($"{m_Name}.{fieldName}"); }
        /// <summary>
        /// Dispose does nothing here; in Unity it releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        internal AndroidJavaClass(string name, bool quiet) : base(name, quiet) { }
        public AndroidJavaClass(string className) : base(className, false) { }
    }

}
