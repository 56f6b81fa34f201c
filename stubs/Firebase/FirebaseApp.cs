// Stand-in for Firebase (core): the dependency check, which answers Available at once.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public static class FirebaseApp
    {
        // A completed task whose continuations run at once on the caller's thread (a real Task would run
        // them on the thread pool, and the game's "initialized" flag would be set at an unknown moment).
        public static FirebaseTask<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            UnityEngine.Debug.Log("[Firebase] dependencies: Available");
            return new FirebaseTask<DependencyStatus>(DependencyStatus.Available);
        }
    }

    public class FirebaseTask<T>
    {
        public FirebaseTask(T result) { Result = result; }
        public T Result { get; }
        public void ContinueWith(Action<FirebaseTask<T>> next) { next(this); }
    }
}
