using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// A collectible gem: adds one to the round's gem count and plays a one-shot Spine pickup effect.
/// </summary>
public class GemPickUp : MonoBehaviour
{
	Transform mCachedTransform;
    public Vector3 eulerAngleVelocity;
    public Rigidbody rb;

	public SkeletonAnimation diaEffect;
	public GameObject diaObject;

    public Transform CachedTransform
	{
		get 
        {
			if (mCachedTransform == null) 
            {
                mCachedTransform = transform;
            }
			return mCachedTransform;
		}
	}
    
	void Start ()
	{
		rb = GetComponentInChildren<Rigidbody>();

		// The effect object is hidden when its animation ends. The handler is added once in Start
		// and is never removed.
		diaEffect.state.End += state_End;
	}

	void state_End (Spine.TrackEntry trackEntry)
	{
		diaEffect.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reactivates the gem for reuse after its model was hidden by a pickup.
	/// </summary>
	public void ShowDia()
	{
		gameObject.SetActive(true);
		diaObject.SetActive(true);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("Player") && diaObject.activeSelf)
		{
			// Only the round count changes here; it is added to the saved total at round end.
			GameVariables.playerGemScore = GameVariables.playerGemScore + 1;

			diaEffect.gameObject.SetActive(true);
			diaEffect.state.SetAnimation(0, "animation", false);
			
			SoundManager.instance.PlaySound(SoundManager.SoundType.SFX, SoundManager.SFXName.dia_get.ToString(), false);
			// Only the model is hidden. The root and the effect stay active so the effect can
			// play; the trigger stays too, but counts nothing until ShowDia shows the model again.
			diaObject.SetActive(false);
		}
	}
}
