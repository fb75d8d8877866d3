/*
 * Runs the round lifecycle for one scene-wide controller. Awake resets the started flag and loads
 * the ship table, and Start brings up sound, analytics and billing, then shows the main menu after
 * 1.1 s. StartGame opens a round. A round ends either in ClearedAllObstacles here or in
 * PlayerController.CollideWithObstacle, and both paths call CallFinishLine,
 * SetPlayerPrefsDataAtRoundEnd and ActivateGameOverMenu. CallFinishLine detaches the ship camera's
 * follower, then eases the finish line and the camera with two coroutines.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Spine.Unity;

public class GameController : Singleton<GameController>
{
	public Transform startAndFinishLine;
	public Camera shipAndBoundaryCamera;
	public float moveTimeFinishLine;
	public float moveTimeCameraPosAndZoom;
	public float delayAmt;
	public TextMesh endHeightText;
	public Transform playerShipTrans;
	/// <summary>
	/// Cached from playerShipTrans in Start, and ClearedAllObstacles relies on it, so that method
	/// must not run before Start.
	/// </summary>
	PlayerController pc;
	public ObjectFollow boundariesGameObejct;
	public ObjectFollow shipCameraGameObject;

	public SkeletonAnimation caseObject;									// Spine case Object

	public bool isGameOver = false;											// 게임 오버여부

	private void Awake ()
	{
		GameVariables.gameHasStarted = false;
		SpaceShipTable.LoadTable();
		applicationIsQuitting = false;
	}
	
	void Start ()
	{
		SoundManager.instance.Init();
		SoundManager.instance.PlayBgm(SoundManager.SoundType.BGM, SoundManager.BGMName.main_bgm.ToString());
		AnalyticsManager.Instance.Init();
		BillingManager.init();

		pc = playerShipTrans.gameObject.GetComponent<PlayerController> ();
		ActivateMenu (1.1f);
	}

	public void ActivateMenu (float waitTime)
	{
		// Invoke finds the method by its name, so renaming CallMainMenu silently stops the menu
		// from appearing.
		Invoke ("CallMainMenu", waitTime);
	}

	public void StartGame()
	{

		SoundManager.instance.PlaySound(SoundManager.SoundType.SFX, SoundManager.SFXName.spaceship_start.ToString(), false);

		caseObject.state.SetAnimation(0, "start", false);
		// ObjectFollow, the player's input handling and the game-over menu all wait on this flag.
		GameVariables.gameHasStarted = true;
		isGameOver = false;
	}
	
	public void ActivateGameOverMenu (float waitTime)
	{
		Invoke ("CallGameOverMenu", waitTime);
	}

	public void SetPlayerPrefsDataAtRoundEnd()
	{
		GameVariables.numOfRoundsPlayed++;
		PlayerPrefs.SetInt ("totalRoundsPlayed", GameVariables.numOfRoundsPlayed);

		if (GameVariables.playerDistanceVar > GameVariables.playerHighestDistanceVar)
		{
			GameVariables.playerHighestDistanceVar = GameVariables.playerDistanceVar;
			PlayerPrefs.SetInt ("farthestDistance", GameVariables.playerHighestDistanceVar);
		}

		if (UM_GameServiceManager.Instance.ConnectionSate == UM_ConnectionState.CONNECTED)
		{
			UM_GameServiceManager.Instance.SubmitScore("rank", GameVariables.playerHighestDistanceVar);
		}
		// The best gem score is a running total: each round's gems are added and saved, so 10
		// stored plus 3 picked up saves 13, and the round's gem count is then reset to 0.
		PlayerPrefs.SetInt("highestGemScore", GameVariables.playerHighestGemScore += GameVariables.playerGemScore);
		GameVariables.playerGemScore = 0;
		UIManager.Instance.SetGemScore();
	}

	public void CallFinishLine(float height)
	{
		int newHeightVal = (int)height;
		// The height is truncated first, so a ship at y 12.7 puts the line at 12, and the line
		// starts moving after 0.75 s.
		StartCoroutine(MoveFinishLine(0.75f, moveTimeFinishLine, startAndFinishLine, newHeightVal));
		ObjectFollow shipCam = shipAndBoundaryCamera.GetComponentInParent<ObjectFollow>();
		Vector3 pos = shipCam.transform.position;
		// The ObjectFollow on the camera or its nearest ancestor is switched off so it stops
		// moving the camera while the zoom coroutine animates it, and its position is read first
		// to serve as the end point.
		shipCam.enabled = false;
		StartCoroutine (DecreaseCameraZoomAndCenterCamera (1f, moveTimeCameraPosAndZoom, 30f, pos));
	}

	public void ClearedAllObstacles()
	{
		CallFinishLine (transform.position.y);
		endHeightText.text = GameVariables.playerDistanceVar.ToString() + "m";
		SetPlayerPrefsDataAtRoundEnd ();
		// Clearing both targets freezes the boundaries and the ship camera, because ObjectFollow
		// returns early on a null target.
		boundariesGameObejct.target = null;
		shipCameraGameObject.target = null;
		pc.stopUpdatingDistance = true;
		pc.DestroyShip ();
		isGameOver = true;
		ActivateGameOverMenu (1.5f);
	}

	IEnumerator MoveFinishLine(float delay, float moveTime, Transform lineTrans, float yPos)
	{
		yield return new WaitForSeconds(delay);

		for(float t = 0f; t < moveTime; t += Time.deltaTime)
		{
			// Each frame lerps from the current position, so t/moveTime is a share of the
			// remaining gap, and x and z are forced to 0. The assignment after the loop snaps
			// exactly to yPos.
			lineTrans.position = new Vector3(0, Mathf.Lerp (lineTrans.position.y, yPos, t/moveTime), 0);
			yield return null;
		}
		lineTrans.position = new Vector3(0, yPos, 0);
	}

	IEnumerator DecreaseCameraZoomAndCenterCamera(float delay, float moveTime, float newSize, Vector3 finalCamPos)
	{
		yield return new WaitForSeconds(delay);

		Vector3 newPos = finalCamPos;
		newPos.x = 0;
		Transform camTran = shipAndBoundaryCamera.transform;

		for(float t = 0f; t < moveTime; t += Time.deltaTime)
		{
			shipAndBoundaryCamera.orthographicSize = Mathf.Lerp(shipAndBoundaryCamera.orthographicSize, newSize, t/moveTime);
			camTran.position = Vector3.Lerp(camTran.position, newPos, t/moveTime);
			yield return null;
		}
		shipAndBoundaryCamera.orthographicSize = newSize;
		camTran.position = newPos;
	}

	void CallMainMenu ()
	{
		UIManager.Instance.FadeTitlePanel ();
		UIManager.Instance.FadeGamePanel ();
	}

	void CallGameOverMenu ()
	{
		// 게임이 시작했을 때만, 게임 오버 메뉴를 호출 함.
		if (GameVariables.gameHasStarted) {
			UIManager.Instance.FadeGamePanel ();
			UIManager.Instance.FadeGameOverPanel ();
		}
	}
}
