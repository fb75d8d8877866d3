/*
 * Awake stores the latest instance statically so ScreenFaderSingleton can reach its fader group.
 */
using UnityEngine;

public class FaderReferenceSetup : MonoBehaviour
{
	public static FaderReferenceSetup ourFaderReference;

	public StartupBootstrapAd bStrapper;
	public CanvasGroup faderCanvasGroup;

	void Awake()
	{
		ourFaderReference = this;
	}
}
