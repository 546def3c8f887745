// Stands in for the Unity Cloud Analytics SDK: StartSDK and CustomEvent write their event to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string appId) { EngineHost.Log("Analytics StartSDK " + appId); }
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            EngineHost.Log("Analytics " + customEventName + " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
        }
    }
}
