/*
 * Keeps a duplicate-free list of transforms tagged "AnchorPoint" that are currently inside this
 * object's trigger, adding on enter and removing on exit. AnchorSeeking sorts and reads this list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnchorDetectionArea : MonoBehaviour {

	public List<Transform> anchorsToTarget;

	void Start () {
		anchorsToTarget = new List<Transform>();
	}

	void OnTriggerEnter(Collider other) {
		if (other.CompareTag ("AnchorPoint")) {
			if(!anchorsToTarget.Contains(other.transform))
				anchorsToTarget.Add (other.transform);
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.CompareTag ("AnchorPoint")) {
			if(anchorsToTarget.Contains(other.transform))
				anchorsToTarget.Remove(other.transform);
		}
	}
}
