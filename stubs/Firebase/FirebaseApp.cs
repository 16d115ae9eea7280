// Stand-in for the Firebase SDK core (namespace Firebase): the dependency check always finds what it needs.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();

        // Nothing is missing here: the task is already done with Available, so the caller's
        // ContinueWith runs at once (on the thread pool, as with the real SDK).
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}
