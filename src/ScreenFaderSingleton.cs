/*
 * Changes scene behind a fade: the fader group found through FaderReferenceSetup blocks input and
 * goes to alpha 1, the scene loads, one frame passes, then it fades back to 0 and lets input
 * through. With no fader the scene loads at once; DebugSpawn makes a fader from the prefab and
 * keeps it across loads. FadeAndLoadPlayerSelectScene toggles between the two scenes, and the ad
 * members pass the video placement to Unity Ads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;

public class ScreenFaderSingleton : Singleton<ScreenFaderSingleton>
{
	public float fadeTime = 0.3f;

	public bool IsInterstisialsAdReady
	{
		get
		{
			return Advertisement.IsReady("video");
		}
	}

	public void LoadInterstitialAd()
	{
		Advertisement.Load("video");
	}

	public void DebugSpawn()
	{
		if (FaderReferenceSetup.ourFaderReference == null)
		{
			GameObject fader = Instantiate(GameVariables.screenFaderPrefab);
			DontDestroyOnLoad(fader);
		}
	}

	public void FadeAndLoadPlayerSelectScene()
	{
		if (SceneManager.GetActiveScene().name == "PlayerSelect")
		{
			FadeAndLoadScene("Game");
		}
		else
		{
			FadeAndLoadScene("PlayerSelect");
		}
	}

	public void FadeAndLoadScene(string sceneName)
	{
		if (FaderReferenceSetup.ourFaderReference == null)
		{
			SceneManager.LoadScene(sceneName);
			return;
		}
		StartCoroutine(FadeAndLoad(sceneName, FaderReferenceSetup.ourFaderReference.faderCanvasGroup));
	}

	IEnumerator FadeAndLoad(string sceneName, CanvasGroup fader)
	{
		fader.blocksRaycasts = true;
		yield return Fade(fader, 1f, fadeTime);

		SceneManager.LoadScene(sceneName);
		yield return null;

		yield return Fade(fader, 0f, fadeTime);
		fader.blocksRaycasts = false;
	}

	/// <summary>
	/// Lerps the group's alpha to the given value over that much unscaled time.
	/// </summary>
	public static IEnumerator Fade(CanvasGroup group, float to, float time)
	{
		float from = group.alpha;
		// A time of 0 skips the loop and sets the target at once.
		for (float t = 0f; t < time; t += RealTime.deltaTime)
		{
			group.alpha = Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		group.alpha = to;
	}
}
