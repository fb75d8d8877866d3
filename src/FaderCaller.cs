/*
 * On start, calls DebugSpawn on the ScreenFaderSingleton instance.
 */
using UnityEngine;

public class FaderCaller : MonoBehaviour {

	// Use this for initialization
	void Start () {
		ScreenFaderSingleton.Instance.DebugSpawn ();
	}
}
