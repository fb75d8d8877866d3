/*
 * Places pickup gems ahead of a rising object from a fixed pool reused in round-robin order.
 * Update waits for both a random timer and enough climb since the last spawn before moving the
 * next pooled gem into place.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomGemSpawning : MonoBehaviour 
{
	float timeTillSpawn;
	[Range(6f, 10f)]
	public float minTimeTillSpawn;
	[Range(12f, 24f)]
	public float maxTimeTillSpawn;

	float moveDistance;
	float prevSpawnYPostion;
	[Range(2f, 6f)]
	public float minMoveDistance;
	[Range(8f, 14f)]
	public float maxMoveDistance;

	public GameObject gemPrefabToUse;
	public int numOfGemsToPool;

	float currentPosition;

	int currentGem;

	GameObject gemGO;
	List<GemPickUp> gemPool = new List<GemPickUp>();
	// Use this for initialization
	void Start () 
	{
		for (int i = 0; i < numOfGemsToPool; i++) 
		{
			// Pooled gems start inactive at y -60.
			gemGO = Instantiate(gemPrefabToUse, new Vector3(0, -60, 0), Quaternion.identity);
			GemPickUp g = gemGO.GetComponent<GemPickUp>();
			gemPool.Add(g);
			gemGO.SetActive(false);
		}

		// The first spawn waits longer and needs more climb than later ones; minTimeTillSpawn 6
		// gives a 9 second wait.
		timeTillSpawn = minTimeTillSpawn * 1.5f;
		moveDistance = minMoveDistance * 1.5f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (GameVariables.gameHasStarted == true)
		{
			timeTillSpawn -= Time.deltaTime;

			if (timeTillSpawn <= 0)
			{
				// Once spent, the timer stays at or below zero, so a spawn fires on the first
				// frame the object has climbed past the last spawn height plus moveDistance.
				if (prevSpawnYPostion + moveDistance < transform.position.y)
				{
					prevSpawnYPostion = transform.position.y;

					moveDistance = Random.Range(minMoveDistance, maxMoveDistance);
					MoveGemIntoPosition();

					timeTillSpawn = Random.Range(minTimeTillSpawn, maxTimeTillSpawn);
				}
			}
		}
	}

	void MoveGemIntoPosition()
	{
		if (currentGem >= numOfGemsToPool)
		{
			currentGem = 0;
		}

		// The gem goes 40 units above this object at x 0; the index wraps to 0 after the last
		// pooled gem.
		gemPool[currentGem].CachedTransform.position = new Vector3(0, transform.position.y + 40, 0);

		CheckProximityToAnchorPoint(gemPool[currentGem].CachedTransform.position, 2);

		gemPool[currentGem].ShowDia();

		currentGem++;
	}

	void CheckProximityToAnchorPoint(Vector3 center, float radius)
	{
		Collider[] hitColliders = Physics.OverlapSphere(center, radius);

		for (int i = 0; i < hitColliders.Length; i++)
		{
			// Each AnchorPoint collider within radius 2 of the original spot pushes the gem up 4
			// more, so two hits raise it by 8.
			if (hitColliders[i].CompareTag("AnchorPoint"))
			{
				gemPool[currentGem].CachedTransform.position = new Vector3(0, gemPool[currentGem].CachedTransform.position.y + 4, 0);
			}
		}
	}
}
