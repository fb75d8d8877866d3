/*
 * Jitters this object's position on x and y for shakeDuration seconds per StartShake call, adding
 * a new random offset to the current position each frame, then snaps back to the position recorded
 * in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleCameraShake : MonoBehaviour
{
	[HideInInspector]
	public Transform shakeCam;
	public float shakeDuration = 0.5f;
	public float shakeMagnitude = 0.1f;
	[HideInInspector]
    public Vector3 startPos = new Vector3(0f, 0f, 0f);

    void Start()
	{
		shakeCam = GetComponent<Transform>();
        startPos = shakeCam.position;
	}

	public void StartShake()
	{
		StopAllCoroutines();
		StartCoroutine("Shake");
	}

	IEnumerator Shake()
	{
		float elapsedTime = 0f;

		while (elapsedTime < shakeDuration)
		{
			elapsedTime += Time.deltaTime;

			float percentComplete = elapsedTime / shakeDuration;
			// Full strength for the first 75% of the shake, then fades linearly: at 87.5% the
			// clamp gives 0.5, so damper is 0.5.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
			
			// map value to [-1, 1]
			float x = Random.value * 2.0f - 1.0f;
			float y = Random.value * 2.0f - 1.0f;
			x *= shakeMagnitude * damper;
			y *= shakeMagnitude * damper;

			shakeCam.position = new Vector3(shakeCam.position.x + x, shakeCam.position.y + y, shakeCam.position.z);

			yield return null;
		}
        shakeCam.position = startPos;
    }
}
