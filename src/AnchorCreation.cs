/*
 * Spawns, recycles and culls anchors around the target as it climbs. Anchors form a doubly linked
 * chain through prevAnchor and nextAnchor, with firstAnchor as the lowest and lastAnchor as the
 * highest. SlowUpdate extends the chain above and below the target within rewpawnDistance, and
 * releases anchors that drift too far outside that band into a queue pool. Vertical spacing
 * tightens as difficulty grows with the player's distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnchorCreation : MonoBehaviour {
	public Transform target;
	public int numberOfAnchors;
	public float slowUpdateInterval = 0.08f;

	public float anchorPosXAxisMin;
	public float anchorPosXAxisMax;
	public float anchorPosYAxisMin;
	public float anchorPosYAxisMax;
	public float rewpawnDistance = 100.0f;

	public GameObject[] typesOfAnchors;
	public bool useRandomColorArray;
	public Color[] anchorColors;
	public Queue<Anchor> anchorPool = new Queue<Anchor>();

	 Vector3 startAnchorPos = new Vector3(0f, 10f, 0f);
	Vector3 tempAnchorPos = new Vector3(0f, 10f, 0f);
	List<Anchor> tempAnchors = new List<Anchor>();

	#region Anchor 정리
	// respawnPrevAnchor에서 만들어진 anchor는 firstAnchor가 된다.
	Anchor firstAnchor = null;

	// respawnNextAnchor에서 만들어진 anchor는 lastAnchor가 된다.
	Anchor lastAnchor = null;
	#endregion

	bool startSlowUpdate = false;

	/// <summary>
	/// Scales the gap ranges in RespawnNextAnchor and RespawnPrevAnchor; UpdateDifficult keeps it
	/// between 0 and 100.
	/// </summary>
	float difficult = 1f;

	void Awake()
	{
		// Prewarms the pool with 30 anchors so that early spawns dequeue instead of instantiating.
		for(int i = 0; i < 30; ++i)
		{
			InsertAnchorPool(_CreateAnchor());
		}
	}


	// Use this for initialization
	void Start () {
		if (!startSlowUpdate)
			StartCoroutine("SlowUpdate");
	}

	public void UpdateDifficult()
	{
		// Distance is divided by 5 and clamped: 250 gives 50, and 500 or more gives 100.
		difficult = Mathf.Clamp(GameVariables.playerDistanceVar / 5f, 0f, 100f);
	}

	/// <summary>
	/// Runs only while target exists, and startSlowUpdate keeps Start from launching a second copy.
	/// Each spawn or release yields one frame, which spreads the work out, and a full pass then
	/// waits one second.
	/// </summary>
	IEnumerator SlowUpdate () {
		startSlowUpdate = true;
		while (target != null) {
			UpdateDifficult();

			// firstAnchor가 null이면 RespawnNextAnchor()를 호출하여 첫 엔커를 생성한다.
			if (firstAnchor == null)
				RespawnNextAnchor();

			// 앵커 생성
			while (lastAnchor == null || (target.position.y > lastAnchor.CachedTransform.position.y - rewpawnDistance)) {
				RespawnNextAnchor();
				yield return null;
			}

			// Backfills below firstAnchor only after the target has risen more than
			// rewpawnDistance above startAnchorPos, so nothing spawns beneath the start area at
			// the beginning.
			while (firstAnchor == null || ((target.position.y < firstAnchor.CachedTransform.position.y + rewpawnDistance) && (target.position.y > (startAnchorPos.y + rewpawnDistance)))) {
				RespawnPrevAnchor();
				yield return null;
			}

			// 앵커 제거
			while (firstAnchor != null && firstAnchor.CachedTransform.position.y < (target.position.y - rewpawnDistance - anchorPosYAxisMax)) {
				// ReleaseAnchor leaves the links in place, so the released anchor's nextAnchor can
				// still be read to advance the chain head.
				Anchor temp = firstAnchor;
				ReleaseAnchor(firstAnchor);
				firstAnchor = temp.nextAnchor;
				if (firstAnchor != null)
				{
					firstAnchor.prevAnchor = null;
				}
				yield return null;
			}

			while (lastAnchor != null && lastAnchor.CachedTransform.position.y > (target.position.y + rewpawnDistance + anchorPosYAxisMax)) {
				Anchor temp = lastAnchor;
				ReleaseAnchor(lastAnchor);
				lastAnchor = temp.prevAnchor;
				if (lastAnchor != null)
				{
					lastAnchor.nextAnchor = null;
				}
				yield return null;
			}

			yield return new WaitForSeconds(1f);
		}
		startSlowUpdate = false;
	}

	/// <summary>
	/// Instantiates a random prefab far off to the side, tags it "AnchorPoint" so
	/// AnchorDetectionArea can detect it, and leaves it not rotating. Each prefab must carry an
	/// Anchor component.
	/// </summary>
	Anchor _CreateAnchor()
	{
		int anchorType = UnityEngine.Random.Range(0, typesOfAnchors.Length);
		GameObject temp = Instantiate(typesOfAnchors[anchorType], new Vector3(-9999f, 0f, 0f), Quaternion.identity);
		temp.tag = "AnchorPoint";
		Anchor res = temp.GetComponent<Anchor>();
		res.DeactiveAnchor();
		return res;
	}

	public void InsertAnchorPool(Anchor anchor)
	{
		if(anchor == null)
			return;

		// Parks the anchor out of view, and the Contains check keeps one anchor from being queued
		// twice.
		anchor.CachedTransform.position = new Vector3 (9999f, 0f, 0f);
		if(!anchorPool.Contains(anchor))
			anchorPool.Enqueue (anchor);
	}

	/// <summary>
	/// Creates a new instance when the pool is empty, so the pool never caps the number of anchors.
	/// </summary>
	public Anchor GetAnchor()
	{
		if(anchorPool.Count > 0)
		{
			return anchorPool.Dequeue();
		}

		return _CreateAnchor();
	}

	public Anchor RespawnNextAnchor()
	{
		// X is drawn within 8 units of the target and clamped to the axis bounds. With bounds
		// -5..5 and target x 3, this gives Range(-5, 5).
		float xPos = UnityEngine.Random.Range(Mathf.Max(anchorPosXAxisMin, target.position.x - 8f), Mathf.Min(anchorPosXAxisMax, target.position.x + 8f));
		// The gap range shrinks with difficulty. With min 4, max 10 and difficult 100, it becomes
		// Range(2.8, 5).
		float yGap = UnityEngine.Random.Range (anchorPosYAxisMin - (anchorPosYAxisMin * 0.3f * difficult / 100f), anchorPosYAxisMax - (anchorPosYAxisMax * 0.5f * difficult / 100f));

		if(lastAnchor != null)
			tempAnchorPos = lastAnchor.CachedTransform.position;
		else
			tempAnchorPos = startAnchorPos;

		// Both values are truncated toward zero, so a gap of 4.9 moves the anchor exactly 4 units.
		tempAnchorPos.x = (int)xPos;
		tempAnchorPos.y += (int)yGap;

		Anchor anchor = GetAnchor();
		anchor.CachedTransform.position = tempAnchorPos;
		// Clears links left over from the anchor's earlier use before it is chained in below.
		anchor.ActiveAnchor();

		// 처음 생성된 앵커를  firstAnchor로 등록한다.
		if(firstAnchor == null)
			firstAnchor = anchor;

		if(lastAnchor != null && lastAnchor != anchor)
		{
			lastAnchor.nextAnchor = anchor;
			anchor.prevAnchor = lastAnchor;
		}

		lastAnchor = anchor;

		return anchor;
	}

	public Anchor RespawnPrevAnchor()
	{
		// Unlike RespawnNextAnchor, x is drawn over the full axis range rather than near the
		// target.
		float xPos = UnityEngine.Random.Range(anchorPosXAxisMin, anchorPosXAxisMax);
		float yGap = UnityEngine.Random.Range (anchorPosYAxisMin - (anchorPosYAxisMin * 0.3f * difficult / 100f), anchorPosYAxisMax - (anchorPosYAxisMax * 0.5f * difficult / 100f));

		if (firstAnchor != null)
			tempAnchorPos = firstAnchor.CachedTransform.position;
		else
			tempAnchorPos = startAnchorPos;

		tempAnchorPos.x = (int)xPos;
		tempAnchorPos.y -= (int)yGap;

		Anchor anchor = GetAnchor();
		anchor.CachedTransform.position = tempAnchorPos;

		anchor.ActiveAnchor();

		// 이전에 생성된 앵커가 있는경우 매칭
		if(firstAnchor != null && firstAnchor != anchor)
		{
			firstAnchor.prevAnchor = anchor;
			anchor.nextAnchor = firstAnchor;
		}

		firstAnchor = anchor;

		// When the chain was empty, this single anchor is both ends.
		if(lastAnchor == null)
			lastAnchor = firstAnchor;

		return anchor;
	}

	public void ReleaseAnchor(Anchor anchor)
	{
		if(anchor == null)
			return;

		anchor.DeactiveAnchor();
		InsertAnchorPool(anchor);
	}
}
