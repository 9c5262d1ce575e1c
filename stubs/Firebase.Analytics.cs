// Stand-in for Firebase Analytics (namespace Firebase.Analytics): each event is written to the log
// once collection is enabled, instead of being sent.
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics {
    public class Parameter {
        public string name;
        public long value;
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics {
        public const string ParameterLevel = "level";
        /// <summary>
        /// Starts false, so nothing is logged until SetAnalyticsCollectionEnabled(true) is called,
        /// whereas Firebase Analytics collects by default.
        /// </summary>
        private static bool collectionEnabled;

        public static void SetAnalyticsCollectionEnabled(bool enabled) { collectionEnabled = enabled; }
        public static void SetCurrentScreen(string screenName, string screenClass) { log("screen_view", screenName + " (" + screenClass + ")"); }
        public static void LogEvent(string name) { log(name, ""); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { log(name, parameterName + "=" + parameterValue); }
        public static void LogEvent(string name, params Parameter[] parameters) {
            log(name, string.Join(", ", parameters.Select(p => p.name + "=" + p.value)));
        }

        private static void log(string name, string parameters) {
            if (collectionEnabled) Debug.Log("[analytics] " + name + " " + parameters);
        }
    }
}
