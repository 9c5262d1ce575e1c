using Firebase.Analytics;

namespace LorsaTor.WordSearch {
    /// <summary>
    /// Readies Firebase Analytics once for the whole app.
    /// </summary>
    public class FirebaseUtils {
        public static FirebaseUtils Instance { get; } = new FirebaseUtils();
        private bool ready = false;

        private FirebaseUtils() {
        }

        public void setupFirebase() {
            if (!ready) {
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                ready = true;
            }
        }
    }
}
