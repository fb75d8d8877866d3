/*
 * Static shortcuts to Unity's unscaled clock, unaffected by Time.timeScale.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float time
	{
		get
		{
			return UnityEngine.Time.unscaledTime;
		}
	}

	public static float deltaTime
	{
		get
		{
			return UnityEngine.Time.unscaledDeltaTime;
		}
	}	
}
