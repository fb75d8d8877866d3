/*
 * StartAberration restarts a pulse that eases amount from maxAmount down to 0 over duration; it
 * uses scaled time, so it holds while timeScale is 0.
 */
using UnityEngine;
using System.Collections;

public class ChromaticAberration : MonoBehaviour
{
	public float maxAmount = 1f;
	public float duration = 0.5f;
	public float amount { get; private set; }

	public void StartAberration()
	{
		StopAllCoroutines();
		StartCoroutine(Pulse());
	}

	IEnumerator Pulse()
	{
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			amount = maxAmount * Easing.EaseInOut(1f - t / duration, EasingType.Cubic);
			yield return null;
		}
		amount = 0f;
	}
}
