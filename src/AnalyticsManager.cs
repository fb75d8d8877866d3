/*
 * Starts the analytics SDK once, guarded by a static flag, and reports activation or deactivation
 * as the application resumes or pauses.
 */
using UnityEngine;
using Toast.Analytics;

public class AnalyticsManager : Singleton<AnalyticsManager> {
    static bool s_Init = false;

    public AnalyticsManager()
    {
    }

	public void Awake () {
		// Keeps this object across scene loads so pause and resume keep being traced.
		DontDestroyOnLoad(gameObject);
	}

	public void Init () {
		if ( ! s_Init )
		{
			GameAnalytics.initializeSdk( "YOUR_GAME_KEY",
			                            "YOUR_SECRET_KEY",
			                            "1.0", false );
			s_Init = true;
			GameAnalytics.traceActivation();
		}
	}

	void OnApplicationPause (bool status) {
		if ( status )
		{
			GameAnalytics.traceDeactivation();
		}
		else
		{
			GameAnalytics.traceActivation();
		}
	}
}
