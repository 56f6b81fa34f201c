// Stand-in for Unity's UnityEngine (MonoBehaviour): the script base class with StartCoroutine/StopCoroutine/StopAllCoroutines; its messages (Awake, Update ...) are called by the Host.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopAllCoroutines() => Coroutine.StopWhere(c => c.m_Owner == this);
    }
}
