// Stand-in for the Firebase Analytics and Messaging bindings: nothing is sent; the events logged and the topics
// subscribed to are recorded.
using System.Collections.Concurrent;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        /// <summary>The events logged, oldest first: name and parameters.</summary>
        public static ConcurrentQueue<(string Name, Bundle Parameters)> Events { get; } = new ConcurrentQueue<(string, Bundle)>();

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void LogEvent(string name, Bundle @params) => Events.Enqueue((name, @params));
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>The topics subscribed to.</summary>
        public ConcurrentDictionary<string, bool> Topics { get; } = new ConcurrentDictionary<string, bool>();

        public void SubscribeToTopic(string topic) => Topics[topic] = true;
    }
}
