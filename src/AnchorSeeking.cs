/*
 * Picks the nearest detected anchor as selectedTarget while the PlayerController is not anchored.
 * SlowUpdate repeats every slowUpdateInterval seconds, sorts AnchorDetectionArea's list by
 * distance to this object, and takes the first entry, or null when the list is empty.
 */
using UnityEngine;

public class AnchorSeeking : MonoBehaviour {

	public float slowUpdateInterval;
	[HideInInspector]
	public Transform selectedTarget;
	public PlayerController pc;
	public AnchorDetectionArea anchorDetectScript;	

	void Start () {
		pc = GetComponent<PlayerController> ();
		selectedTarget = null;
		InvokeRepeating ("SlowUpdate", slowUpdateInterval, slowUpdateInterval);
	}

	public void DistanceToTarget()
	{
		// Sorts the shared list in place, and any pair involving a null transform compares as
		// equal.
		anchorDetectScript.anchorsToTarget.Sort (delegate(Transform t1, Transform t2) {
			if(t1 != null && t2 != null)
			{
				float distance1 = Vector3.Distance (t1.position, transform.position);
				float distance2 = Vector3.Distance (t2.position, transform.position);
				return distance1.CompareTo (distance2);
			}

			return 0;
		});
	}

	void SlowUpdate()
	{
		if (!pc.anchored) {
			GetNewTarget ();
		}
	}

	public void GetNewTarget()
	{
		if (anchorDetectScript.anchorsToTarget.Count >= 1) {
			DistanceToTarget ();
			selectedTarget = anchorDetectScript.anchorsToTarget [0];
		} else {
			selectedTarget = null;
		}
			
	}

	public void OnDisable() {
		// Stops the repeating SlowUpdate; it is not restarted on re-enable, because
		// InvokeRepeating is called only in Start.
		CancelInvoke ();
	}
}
