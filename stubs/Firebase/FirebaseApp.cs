// Stand-in for Firebase (core): the dependency check, which answers Available at once.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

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
        public bool IsCompleted => true;
        public bool IsFaulted => false;
        public bool IsCanceled => false;
        public AggregateException Exception => null;
        public void ContinueWith(Action<FirebaseTask<T>> next) { next(this); }
        public FirebaseTask<R> ContinueWith<R>(Func<FirebaseTask<T>, R> next) => new FirebaseTask<R>(next(this));
        public TaskAwaiter<T> GetAwaiter() => Task.FromResult(Result).GetAwaiter();
        public static implicit operator Task<T>(FirebaseTask<T> t) => Task.FromResult(t.Result);
    }
}
