// Stand-ins for the analytics and ad plug-ins: GoogleAnalyticsV3 logs each event, and
// UnityEngine.Advertisements.Advertisement is ready once initialized and logs each ad it shows.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("Analytics event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        static bool initialized;

        internal static void Reset() { initialized = false; }

        public static void Initialize(string appId) { initialized = true; }

        public static bool IsReady() { return initialized; }

        public static void Show() { Debug.Log("Advertisement: an ad was shown"); }
    }
}
