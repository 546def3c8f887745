/*
 * Starts the Unity Analytics SDK with the app id when the scene starts.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour {

	// Use this for initialization
	void Start () {
        UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
    }
}
