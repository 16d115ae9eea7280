/*
 * Initialises Firebase at start-up. When the dependency check finishes, analytics collection is
 * turned on, and then, if the dependencies are available, the session timeout is set to 30
 * minutes. Otherwise the status is logged as an error. The code runs as a Task continuation, which
 * may not be on Unity's main thread.
 */
using UnityEngine;
using Firebase;
using Firebase.Analytics;

public class CrashlyticsInit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {

            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            
            DependencyStatus dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Firebase.FirebaseApp app = Firebase.FirebaseApp.DefaultInstance;
                FirebaseAnalytics.SetSessionTimeoutDuration(new System.TimeSpan(0, 30, 0));
            }
            else
            {
                Debug.LogError(System.String.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }

            
        });
    }
}
