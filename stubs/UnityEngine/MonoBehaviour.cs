// Stand-in for Unity's UnityEngine (MonoBehaviour): the script base class with StartCoroutine/StopCoroutine/StopAllCoroutines; its messages (Awake, Update ...) are called by the Host.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null && value == null) m = Host.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null), methodName);
        }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutine.StopWhere(c => c.m_Owner == this && c.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName) => Coroutine.StopWhere(c => c.m_Owner == this && c.m_MethodName == methodName);
        public void StopAllCoroutines() => Coroutine.StopWhere(c => c.m_Owner == this);

        public static void print(object message) => Debug.Log(message);
    }
}
