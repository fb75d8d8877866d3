/*
 * Tells the GameController, found by tag, that all obstacles are cleared when the Player enters
 * this trigger.
 */
using UnityEngine;

public class ClearedEntireLevel : MonoBehaviour {

	GameController gc;

	void Start () {
		gc = GameObject.FindGameObjectWithTag ("GameController").GetComponent<GameController>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			gc.ClearedAllObstacles();
		}
	}
}
