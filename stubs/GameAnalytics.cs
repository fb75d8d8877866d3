// Stand-in for the Toast analytics SDK (Toast.Analytics.GameAnalytics). An analytics service, not
// rebuilt: each call is only printed through Debug.Log.
using UnityEngine;

namespace Toast.Analytics
{
	public static class GameAnalytics
	{
		public static void initializeSdk(string appId, string companyId, string appVersion, bool useLoggingUserId)
		{
			Debug.Log("GameAnalytics.initializeSdk " + appId + " " + companyId + " " + appVersion + " " + useLoggingUserId);
		}

		public static void traceActivation()
		{
			Debug.Log("GameAnalytics.traceActivation");
		}

		public static void traceDeactivation()
		{
			Debug.Log("GameAnalytics.traceDeactivation");
		}

		public static void traceEvent(string eventType, string param1, string param2, string param3, int value)
		{
			Debug.Log("GameAnalytics.traceEvent " + eventType + " " + param1 + " " + param2 + " " + param3 + " " + value);
		}
	}
}
