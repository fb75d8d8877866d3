/*
 * Moves this object toward a target's position plus offset each frame, but only after the game has
 * started and while a target is set, so clearing the target freezes it. It can copy all axes or a
 * single one, either snapping or easing.
 */
using UnityEngine;

public class ObjectFollow : MonoBehaviour
{
	public Transform target;
	public bool useSmoothing;
	public float smoothing = 5f;

	[Header("Should the Object Follow Completely or Only on one Axis?")]
	[Space(5f)]
	public bool axisOnlyFollowing;
	[Space(5f)]
	[Header("If 'axisOnlyFollowing', which axis? ( Choose One )")]
	[Space(2f)]
	public bool followX;
	[Space(2f)]
	public bool followY;
	[Space(2f)]
	public bool followZ = false;
	[Space(2f)]
	public Vector3 offset;

	void Start () 
	{}

	void Update ()
	{
		if( target == null ) 
		{
			return;
		}
		if (GameVariables.gameHasStarted) {
			Vector3 pos = target.position + offset;

			// In single-axis mode the other two coordinates are forced to 0, and the offset only
			// affects the followed axis. If several axes are ticked, X wins over Y and Y over Z,
			// and the editor is paused.
			if (axisOnlyFollowing) {
				if (followX) {
					if (!useSmoothing) {
						transform.position = new Vector3 (pos.x, 0, 0);
					} else {
						transform.position = new Vector3 (Mathf.Lerp (transform.position.x, pos.x, smoothing * Time.deltaTime), 0, 0);
					}

					if (followY || followZ) {
						Debug.Log ("this option is only for single axis following.  More than one axis was Selected.  Pausing Game... Please Fix!");
						Debug.Break ();
					}
				} else if (followY) {
					if (!useSmoothing) {
						transform.position = new Vector3 (0, pos.y, 0);
					} else {
						transform.position = new Vector3 (0, Mathf.Lerp (transform.position.y, pos.y, smoothing * Time.deltaTime), 0);
					}

					if (followX || followZ) {
						Debug.Log ("this option is only for single axis following.  More than one axis was Selected.  Pausing Game... Please Fix!");
						Debug.Break ();
					}
				} else if (followZ) {
					if (!useSmoothing) {
						transform.position = new Vector3 (0, 0, pos.z);
					} else {
						transform.position = new Vector3 (0, 0, Mathf.Lerp (transform.position.z, pos.z, smoothing * Time.deltaTime));
					}

					if (followX || followY) {
						Debug.Log ("this option is only for single axis following.  More than one axis was Selected.  Pausing Game... Please Fix!");
						Debug.Break ();
					}
				}
			} else {
				if (!useSmoothing) {
					transform.position = pos;
				} else {
					// Covers smoothing * deltaTime of the gap per frame, so a value of 5 with a
					// 0.02 s frame closes 10 % of it.
					transform.position = Vector3.Lerp (transform.position, pos, smoothing * Time.deltaTime);
				}
			}
		}
	}

}
