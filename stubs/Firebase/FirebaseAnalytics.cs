// Stand-in for Firebase Analytics (namespace Firebase.Analytics): the settings are accepted; nothing is sent.
using System;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled) { }
        public static void SetSessionTimeoutDuration(TimeSpan timeSpan) { }
    }
}
