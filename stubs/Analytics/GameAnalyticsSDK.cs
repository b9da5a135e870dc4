// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): every call is printed through Debug.Log (src only imports the namespace).
using UnityEngine;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName) { Debug.Log("[GameAnalytics] Design " + eventName); }
		public static void NewDesignEvent(string eventName, float eventValue) { Debug.Log("[GameAnalytics] Design " + eventName + " " + eventValue); }
	}
}
