/*
 * Tests a whole round through the GameTest harness. Each test opens the game and advances
 * simulated time with Engine.Run or Engine.Step. It sets Engine.pointer to hold or release the
 * ship. It then checks scene objects, the GameVariables statics, PlayerPrefs, logged calls and
 * Engine.heard. Fly() and OpenGame() come from the base class and give the starting state. The
 * classes follow one round in order: the startup house ad, Play and the tutorial, flight and
 * swinging, anchor placement, gems, and the end of the round. A test that edits a shared prefab or
 * a static setting restores it so later tests start from the same state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseAdTests : GameTest
{
	[Fact]
	public void TheHouseAdStopsTimeUntilItsXIsPressed()
	{
		// These tests pass false to OpenGame, which leaves the startup ad panel in place for them
		// to test.
		OpenGame(false);
		// While the ad is up, time is frozen.
		Assert.Equal(0f, Time.timeScale);
		// Only the sprite's name prefix is checked, so any of the house ad images passes.
		Assert.StartsWith("house_ad_", Find<StartupBootstrapAd>().mainAdImage.sprite.name);
		Click("X");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Find<StartupBootstrapAd>());
		// Closing the panel also clears the fader's bStrapper reference, not only the panel
		// object.
		Assert.Null(FaderReferenceSetup.ourFaderReference.bStrapper);
	}

	[Fact]
	public void TheAdButtonOpensTheStorePageAndResumesTime()
	{
		OpenGame(false);
		Click("AdButton");
		// The log records Application.OpenURL calls, and only the start of the store link is
		// compared.
		Assert.Contains(log, l => l.StartsWith("Application.OpenURL: market://details?id=house.game"));
		Assert.Equal(1f, Time.timeScale);
		// The ad button removes the whole panel, so X is gone as well.
		Assert.False(CanClick("X"));
	}

	[Fact]
	public void WithNoAdsOrTheBootstrapperOffThePanelGoesAtOnce()
	{
		// The template lives inside the shared fader prefab, so edits to it last beyond this test;
		// the finally block puts both settings back.
		StartupBootstrapAd template = GameVariables.screenFaderPrefab.GetComponentInChildren<StartupBootstrapAd>();
		OurLocalGameAdAssets[] ads = template.localBootStrapAds;
		try
		{
			// With no ads to show, the panel is removed at once and time never stops.
			template.localBootStrapAds = new OurLocalGameAdAssets[0];
			OpenGame(false);
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(Find<StartupBootstrapAd>());
			// The ads are restored first, so the second case checks disableBootstrapper alone.
			template.localBootStrapAds = ads;
			template.disableBootstrapper = true;
			// The game is reset so that the second OpenGame builds the fader again from the edited
			// prefab.
			Engine.Reset();
			OpenGame(false);
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(Find<StartupBootstrapAd>());
		}
		finally
		{
			template.localBootStrapAds = ads;
			template.disableBootstrapper = false;
		}
	}
}

public class PlayTests : GameTest
{
	[Fact]
	public void PlayShowsTheTutorialOnceAndGotItStartsTheRound()
	{
		OpenGame();
		// The menu's Play button only becomes clickable about 1.5 seconds after load (see
		// StartTests).
		Engine.Run(1.5f);
		Click("Play");
		// The first Play only opens the tutorial; the round starts on GotIt.
		Assert.False(GameVariables.gameHasStarted);
		Click("GotIt");
		Assert.True(GameVariables.gameHasStarted);
		Assert.Contains("spaceship_start", Engine.heard);
		// Track 0 of the case's animation state is expected to show the start animation.
		Assert.Equal("start", Find<GameController>().caseObject.state.GetCurrent(0).AnimationName);
		Engine.Run(0.5f);
		Assert.False(CanClick("Play"));
		Assert.False(CanClick("GotIt"));

		// After the scene reloads, Play starts the round straight away and no GotIt appears, so
		// the tutorial shows once per run.
		Engine.LoadScene("Game");
		Engine.Run(1.5f);
		Assert.False(GameVariables.gameHasStarted);
		Click("Play");
		Assert.False(CanClick("GotIt"));
		Assert.True(GameVariables.gameHasStarted);
		Engine.Run(0.5f);
		Assert.False(CanClick("Play"));
	}
}

public class FlightTests : GameTest
{
	[Fact]
	public void ReleasedTheShipFliesOnAndHeldNearAnAnchorItSwingsAroundIt()
	{
		// Fly() hands back the player's controller once the round is under way.
		PlayerController pc = Fly();
		float y = pc.transform.position.y;
		Engine.Run(1f);
		Assert.Equal(ShipMode.ShipFlyingForward, pc.ourShipMode);
		Assert.True(pc.transform.position.y > y + 8f);
		// During normal flight the distance is the height divided by four and truncated.
		Assert.Equal((int)(pc.transform.position.y / 4), GameVariables.playerDistanceVar);

		// The anchor the seeker picked while the ship was flying forward becomes the swing centre.
		Transform anchor = pc.anchSeeker.selectedTarget;
		float radius = Vector3.Distance(pc.transform.position, anchor.position);
		Engine.pointer = true;
		Engine.Run(0.5f);
		Assert.Equal(ShipMode.ShipRotating, pc.ourShipMode);
		// The distance to the anchor stays equal to the starting radius, to one decimal place.
		Assert.Equal(radius, Vector3.Distance(pc.transform.position, anchor.position), 1);
		Assert.True(pc.transform.position.y > y + 8f);
		Assert.True(pc.lR.enabled);
		// During a swing the line renderer is on and every boundary collider is off.
		Assert.DoesNotContain(pc.boundaryGameObject.GetComponentsInChildren<BoxCollider>(), b => b.enabled);
		Assert.Equal("move", anchor.GetComponent<Anchor>().anchorObj.state.GetCurrent(0).AnimationName);
		Assert.Contains("docking_spin", Engine.heard);

		Engine.pointer = false;
		// One frame after release is enough to get back to forward flight with all boundaries on
		// again.
		Engine.Step();
		Assert.Equal(ShipMode.ShipFlyingForward, pc.ourShipMode);
		Assert.True(pc.boundaryGameObject.GetComponentsInChildren<BoxCollider>().All(b => b.enabled));
		Assert.Contains("docking_start", Engine.heard);
		Assert.Equal("idle", anchor.GetComponent<Anchor>().anchorObj.state.GetCurrent(0).AnimationName);
	}

	[Fact]
	public void DistanceIsAQuarterOfTheHeightAndStepsOnlyAfterHalfAUnit()
	{
		PlayerController pc = Fly();
		// Turning the controller off stops its own update, so only the explicit calls below move
		// or measure the ship.
		pc.enabled = false;
		// Worked cases: 41/4 = 10.25 gives 10; 43.9 stays 10; 44.2 would truncate to 11 but stays
		// 10; 44.5 gives 11. A new unit counts only once the height is half a unit past its
		// multiple of four.
		foreach (float[] step in new[] { new[] { 41f, 10f }, new[] { 43.9f, 10f }, new[] { 44.2f, 10f }, new[] { 44.5f, 11f } })
		{
			pc.transform.position = new Vector3(0, step[0], 0);
			pc.CheckDistanceCovered();
			Assert.Equal((int)step[1], GameVariables.playerDistanceVar);
		}
	}

	[Fact]
	public void TheSwingWindsTowardTheAnchorsSideAtASpeedSetByDistance()
	{
		PlayerController pc = Fly();
		pc.enabled = false;
		Transform anchor = new GameObject("a").transform;
		// The anchor sits 3 units to the right, then to the left, level with the ship at the
		// origin.
		foreach (float side in new[] { 3f, -3f })
		{
			pc.transform.position = Vector3.zero;
			pc.meshForPointingDir.transform.rotation = Quaternion.identity;
			anchor.position = new Vector3(side, 0, 0);
			pc.GetDirectionFromPointingAngle(pc.meshForPointingDir.transform.up, pc.meshForPointingDir.transform.forward, anchor);
			pc.GetRotationSpeedFromDistance(3f);
			pc.RotateAroundAnchor(anchor);
			// The ship moves on a circle of radius 3 around a level anchor, so asin(y/3) gives the
			// angle it swept.
			float angle = Mathf.Rad2Deg * (float)System.Math.Asin(pc.transform.position.y / 3f);
			// The ship ends above the anchor's level from either side, so the turn direction
			// depends on which side the anchor is on.
			Assert.Equal(230f * 1.5f * Engine.frameStep, angle, 2);
			// The second frame uses a speed set from distance 12 and adds the same angle again, so
			// 12 gives the same rate as 3.
			pc.GetRotationSpeedFromDistance(12f);
			pc.RotateAroundAnchor(anchor);
			Assert.Equal(2f * angle, Mathf.Rad2Deg * (float)System.Math.Asin(pc.transform.position.y / 3f), 2);
		}
	}

	[Fact]
	public void AHoldOverTheUiOrOutOfRangeIsARelease()
	{
		PlayerController pc = Fly();
		Engine.Run(1f);
		Assert.NotNull(pc.anchSeeker.selectedTarget);
		// A hold over the UI is treated as a release, so no swing begins.
		Engine.pointer = Engine.pointerOverUI = true;
		Engine.Run(0.2f);
		Assert.Equal(ShipMode.ShipFlyingForward, pc.ourShipMode);
		Engine.pointerOverUI = false;
		// An anchor beyond maxSwingDistance cannot be held, so the ship keeps flying and the
		// boundaries stay on.
		pc.maxSwingDistance = 0.1f;
		Engine.Run(0.2f);
		Assert.Equal(ShipMode.ShipFlyingForward, pc.ourShipMode);
		Assert.True(pc.boundaryGameObject.GetComponentsInChildren<BoxCollider>().All(b => b.enabled));
	}
}

public class AnchorFieldTests : GameTest
{
	static Anchor[] Placed()
	{
		// Only anchors within 100 units of x = 0 count as placed, and they are sorted from bottom
		// to top.
		return Object.FindObjectsOfType<Anchor>().Where(a => System.Math.Abs(a.transform.position.x) < 100).OrderBy(a => a.transform.position.y).ToArray();
	}

	[Fact]
	public void AnchorsFillTheWayAheadAndTheNearestIsSelected()
	{
		PlayerController pc = Fly();
		AnchorCreation field = Find<AnchorCreation>();
		Anchor[] placed = Placed();
		// The field reaches further than rewpawnDistance above the ship.
		Assert.True(placed.Last().transform.position.y > pc.transform.position.y + field.rewpawnDistance);
		// Placed anchors and pooled anchors always add up to 30.
		Assert.Equal(30, placed.Length + field.anchorPool.Count);
		for (int i = 0; i < placed.Length; i++)
		{
			// The first gap is measured from y = 10. Each gap is 8 to 13 units, and each anchor
			// links to the one below it through prevAnchor.
			float step = placed[i].transform.position.y - (i == 0 ? 10f : placed[i - 1].transform.position.y);
			Assert.InRange(step, 8f, 13f);
			Assert.InRange(placed[i].transform.position.x, field.anchorPosXAxisMin, field.anchorPosXAxisMax);
			Assert.Equal(i == 0 ? null : placed[i - 1], placed[i].prevAnchor);
		}
		// The test steps up to 300 frames, until the detector holds two anchors.
		for (int i = 0; i < 300 && pc.anchSeeker.anchorDetectScript.anchorsToTarget.Count < 2; i++)
		{
			Engine.Step();
		}
		// The ship is frozen so the seeker's choice can be checked against a fixed position.
		pc.enabled = false;
		Engine.Run(0.2f);
		Assert.Equal(2, pc.anchSeeker.anchorDetectScript.anchorsToTarget.Count);
		Transform nearest = pc.anchSeeker.anchorDetectScript.anchorsToTarget.OrderBy(t => Vector3.Distance(t.position, pc.transform.position)).First();
		Assert.Equal(nearest, pc.anchSeeker.selectedTarget);
	}

	[Fact]
	public void AnchorsBehindAreRecycledAndSpacingTightensWithDistance()
	{
		PlayerController pc = Fly();
		pc.enabled = false;
		AnchorCreation field = Find<AnchorCreation>();
		// At distance 500, UpdateDifficult narrows the gap between anchors from 8–13 to 5–6.
		GameVariables.playerDistanceVar = 500;
		field.UpdateDifficult();
		float y = Placed().Last().transform.position.y;
		for (int i = 0; i < 10; i++)
		{
			float next = field.RespawnNextAnchor().transform.position.y;
			Assert.InRange(next - y, 5f, 6f);
			y = next;
		}
		Anchor first = Placed().First();
		// Moving the ship to y 200 leaves the lower anchors far behind, and they go back to the
		// pool.
		pc.transform.position = new Vector3(40, 200, 0);
		Engine.Run(3f);
		// No placed anchor is left lower than 200 − rewpawnDistance − anchorPosYAxisMax.
		Assert.True(Placed().First().transform.position.y > 200 - field.rewpawnDistance - field.anchorPosYAxisMax);
		Assert.Contains(first, field.anchorPool);
		int pooled = field.anchorPool.Count;
		// Adding an anchor that is already pooled does not add it twice.
		field.InsertAnchorPool(first);
		Assert.Equal(pooled, field.anchorPool.Count);
	}
}

public class GemTests : GameTest
{
	[Fact]
	public void AGemIsPlacedAheadAndFlyingThroughItCountsOne()
	{
		PlayerController pc = Fly();
		Engine.Run(0.5f);
		pc.enabled = false;
		// With the ship frozen, the next gem is placed 40 units above it.
		Engine.Run(9.5f);
		GemPickUp gem = Find<GemPickUp>();
		Assert.Equal(pc.transform.position.y + 40f, gem.transform.position.y, 1);
		// Moving the gem onto the ship collects it on the next frame.
		gem.transform.position = pc.transform.position + new Vector3(0, 1, 0);
		Engine.Step();
		Assert.Equal(1, GameVariables.playerGemScore);
		Assert.Contains("dia_get", Engine.heard);
		Assert.False(gem.diaObject.activeSelf);
		Assert.True(gem.diaEffect.gameObject.activeSelf);
		// The pickup effect hides itself after about a second.
		Engine.Run(1.1f);
		Assert.False(gem.diaEffect.gameObject.activeSelf);
	}

	[Fact]
	public void AGemThatWouldLieOnAnAnchorMovesUpFour()
	{
		PlayerController pc = Fly();
		Engine.Run(0.5f);
		pc.enabled = false;
		Anchor anchor = Object.FindObjectsOfType<Anchor>().First();
		// An anchor 1 unit above the gem's usual spot pushes the gem from +40 to +44.
		anchor.transform.position = new Vector3(1, pc.transform.position.y + 41f, 0);
		Engine.Run(9.5f);
		Assert.Equal(pc.transform.position.y + 44f, Find<GemPickUp>().transform.position.y, 1);
	}
}

public class RoundEndTests : GameTest
{
	/// <summary>Swings round the first anchor and lets go toward the right boundary.</summary>
	PlayerController Crash()
	{
		PlayerController pc = Fly();
		Engine.Run(1f);
		Engine.pointer = true;
		Engine.Run(1f);
		Engine.pointer = false;
		Engine.Run(0.5f);
		return pc;
	}

	[Fact]
	public void HittingABoundaryEndsTheRoundAndSavesIt()
	{
		// The round's 7 gems are added to the saved 40, so the best saved is 47.
		GameVariables.playerHighestGemScore = 40;
		GameVariables.playerGemScore = 7;
		PlayerController pc = Crash();
		GameController gc = Find<GameController>();
		Assert.False(pc.gameObject.activeSelf);
		Assert.True(gc.isGameOver);
		Assert.Contains("spaceship_die", Engine.heard);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "ShipGibs(Clone)");
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "DeathParticles(Clone)");
		int distance = GameVariables.playerDistanceVar;
		Assert.True(distance > 3);
		// The end screen shows the distance followed by "m".
		Assert.Equal(distance + "m", gc.endHeightText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("totalRoundsPlayed"));
		Assert.Equal(distance, PlayerPrefs.GetInt("farthestDistance"));
		Assert.Equal(47, PlayerPrefs.GetInt("highestGemScore"));
		Assert.Equal("x47", UIManager.Instance.gemText.text);
		// The distance is sent as the rank score.
		Assert.Contains("UM_GameServiceManager.SubmitScore rank " + distance, log);
		// Restart only becomes clickable after about 1.5 seconds.
		Assert.False(CanClick("Restart"));
		Engine.Run(1.5f);
		Assert.True(CanClick("Restart"));
		// At the end of the round the camera zooms out to an orthographic size of 30.
		Assert.Equal(30f, gc.shipAndBoundaryCamera.orthographicSize);
		// The finish line moves to the height of the crash.
		Assert.Equal(pc.transform.position.y, gc.startAndFinishLine.position.y, 0);
	}

	[Fact]
	public void ClearingTheLevelEndsTheRoundTheSameWay()
	{
		PlayerController pc = Fly();
		GameController gc = Find<GameController>();
		// A single frame from 3999 reaches the end of the level at 4000.
		pc.transform.position = new Vector3(0, 3999, 0);
		Engine.Step();
		Assert.True(gc.isGameOver);
		// When the level is cleared the camera stops following, and after about 4 seconds the ship
		// is removed.
		Assert.Null(gc.shipCameraGameObject.target);
		Assert.Equal(1, PlayerPrefs.GetInt("totalRoundsPlayed"));
		Engine.Run(4.1f);
		Assert.Null(Find<PlayerController>());
		Assert.Equal(4000f, gc.startAndFinishLine.position.y, 0);
		Assert.True(CanClick("Restart"));
	}

	[Fact]
	public void ARoundEndCountsEachRoundAndKeepsTheBest()
	{
		OpenGame();
		GameController gc = Find<GameController>();
		GameVariables.playerHighestGemScore = 40;
		GameVariables.playerGemScore = 7;
		GameVariables.playerDistanceVar = 12;
		// Two round ends count 2 rounds. The farthest distance stays 12 after a shorter 5, and the
		// gem total is 47 after both.
		gc.SetPlayerPrefsDataAtRoundEnd();
		GameVariables.playerDistanceVar = 5;
		gc.SetPlayerPrefsDataAtRoundEnd();
		Assert.Equal(2, PlayerPrefs.GetInt("totalRoundsPlayed"));
		Assert.Equal(12, PlayerPrefs.GetInt("farthestDistance"));
		Assert.Equal(47, PlayerPrefs.GetInt("highestGemScore"));
		// Calling ActivateGameOverMenu directly, outside a finished round, does not make Restart
		// clickable.
		gc.ActivateGameOverMenu(0f);
		Engine.Run(2f);
		Assert.False(CanClick("Restart"));
	}

	[Fact]
	public void RestartPlaysANewRoundInAFreshSceneWithTheSavedTotals()
	{
		// The 3 gems from this round still show after the restart.
		GameVariables.playerGemScore = 3;
		PlayerController old = Crash();
		Engine.Run(1.5f);
		Click("Restart");
		Engine.Run(0.5f);
		PlayerController pc = Find<PlayerController>();
		Assert.NotEqual(old, pc);
		// The new ship starts at height 0 and waits for Play.
		Assert.Equal(0f, pc.transform.position.y);
		Assert.False(GameVariables.gameHasStarted);
		Engine.Run(1.5f);
		Assert.Equal("x3", UIManager.Instance.gemText.text);
		Click("Play");
		Assert.True(GameVariables.gameHasStarted);
		Engine.Run(1f);
		Assert.True(pc.transform.position.y > 5f);
	}
}
