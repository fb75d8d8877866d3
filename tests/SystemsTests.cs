/*
 * Tests the shared systems, mostly on their own: camera follow and shake, ObjectFollow,
 * SoundManager pooling, repeat filtering and volumes, analytics start-up, the Loading overlay's
 * name counting, AnchorRotation and ResourcesManager caching. Several tests build bare GameObjects
 * and add one component to each instead of loading a scene. Private static state is reset through
 * reflection where a test needs a first-time start.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SystemsCameraTests : GameTest
{
	[Fact]
	public void TheCameraFollowsTheShipTheBackgroundScrollsAndACrashShakesTheCameraThenPutsItBack()
	{
		OpenGame();
		Engine.Run(1.5f);
		GameController gc = GameController.Instance;
		Assert.Equal(Vector3.zero, gc.shipCameraGameObject.transform.position);
		Click("Play");
		Click("GotIt");
		Engine.Run(0.5f);
		Transform ship = gc.playerShipTrans;
		ship.position = new Vector3(3, ship.position.y, 0);
		Engine.Step();
		float y = ship.position.y;
		// The camera follows the ship's x and sits 8 units above it. The boundaries follow only
		// the height.
		Assert.Equal(new Vector3(3, y + 8, 0), gc.shipCameraGameObject.transform.position);
		Assert.Equal(new Vector3(0, y, 0), gc.boundariesGameObejct.transform.position);
		Vector2 offset = Find<MeshRenderer>().material.mainTextureOffset;
		// The background texture offset is the camera position divided by 50: x 3 gives 0.06, and
		// y gives (y + 8) / 50.
		Assert.Equal(3f / 50, offset.x, 4);
		Assert.Equal((y + 8) / 50, offset.y, 4);
		// x 10 reaches a boundary and the ship is destroyed.
		ship.position = new Vector3(10, y, 0);
		Engine.Step();
		Assert.False(ship.gameObject.activeSelf);
		Transform cam = gc.shipAndBoundaryCamera.transform;
		// The shake runs for roughly 0.25 to 0.55 seconds, then puts the camera back exactly at
		// its follow position.
		Vector3 start = ship.position + new Vector3(0, 8, -10);
		Engine.Run(0.25f);
		Assert.NotEqual(start, cam.position);
		Engine.Run(0.3f);
		Assert.Equal(start, cam.position);
	}

	[Fact]
	public void ARestartedShakeDoesNotStackAndReturnsToWhereTheCameraStoodAtStart()
	{
		SimpleCameraShake shake = new GameObject("cam").AddComponent<SimpleCameraShake>();
		shake.transform.position = new Vector3(1, 2, 3);
		Engine.Step();
		shake.StartShake();
		Engine.Run(0.25f);
		// Starting the shake again partway through must not add to the current offset.
		shake.StartShake();
		float most = 0;
		for (int i = 0; i < 20; i++)
		{
			Vector3 was = shake.transform.position;
			Engine.Step();
			Vector3 step = shake.transform.position - was;
			most = System.Math.Max(most, System.Math.Max(System.Math.Abs(step.x), System.Math.Abs(step.y)));
		}
		// Over 20 frames the largest single move stays between 0.05 and shakeMagnitude.
		Assert.InRange(most, 0.05f, shake.shakeMagnitude);
		Engine.Run(0.2f);
		// The camera returns to where it stood before the first shake, not to its position at the
		// restart.
		Assert.Equal(new Vector3(1, 2, 3), shake.transform.position);
	}

	static ObjectFollow Follower(Transform target, bool smooth, string axes)
	{
		ObjectFollow f = new GameObject("f").AddComponent<ObjectFollow>();
		// Every follower starts at (4, 4, 4), and a non-empty axes string turns on axis-only
		// following.
		f.transform.position = new Vector3(4, 4, 4);
		f.target = target;
		f.useSmoothing = smooth;
		f.axisOnlyFollowing = axes != "";
		f.followX = axes.Contains('x');
		f.followY = axes.Contains('y');
		f.followZ = axes.Contains('z');
		return f;
	}

	[Fact]
	public void SmoothingClosesATwelfthAFrameOneAxisZeroesTheOthersAndTwoAxesPauseTheEditor()
	{
		GameVariables.gameHasStarted = true;
		Transform t = new GameObject("target").transform;
		t.position = new Vector3(16, 28, 40);
		ObjectFollow[] f = { Follower(t, true, ""), Follower(t, true, "x"), Follower(t, true, "y"), Follower(t, true, "z"), Follower(t, false, "xy"), Follower(t, false, "z") };
		Engine.Step();
		// Smoothing closes 1/12 of the gap per frame: 4 → 16 gives 5, 4 → 28 gives 6, and 4 → 40
		// gives 7. Axis-only followers set the other axes to zero. With "xy", only x is followed,
		// a warning is logged and the editor pauses.
		Vector3[] expected = { new Vector3(5, 6, 7), new Vector3(5, 0, 0), new Vector3(0, 6, 0), new Vector3(0, 0, 7), new Vector3(16, 0, 0), new Vector3(0, 0, 40) };
		Assert.Equal(expected, f.Select(o => o.transform.position));
		Assert.Collection(log, l => Assert.Contains("More than one axis was Selected", l), l => Assert.StartsWith("Debug.Break", l));
	}
}

public class SystemsSoundTests : GameTest
{
	const SoundManager.SoundType BGM = SoundManager.SoundType.BGM;
	const SoundManager.SoundType SFX = SoundManager.SoundType.SFX;
	SoundManager sm;

	AudioSource[] Sources()
	{
		return Object.FindObjectsOfType<SoundObject>().Select(o => o.audioSource).ToArray();
	}

	[Fact]
	public void TheMusicLoopsAndTheButtonAndLaunchAreHeard()
	{
		Fly();
		// The music, the button sound and the launch sound are the first three sounds heard.
		Assert.Equal(new[] { "main_bgm", "btn_main", "spaceship_start" }, Engine.heard.Take(3));
		Assert.True(SoundManager.instance.bgmSource.loop);
	}

	[Fact]
	public void TheSameMusicOnlyResumesAndANewNameSwitches()
	{
		sm = SoundManager.instance;
		sm.PlayBgm(BGM, "main_bgm");
		sm.PlayBgm(BGM, "main_bgm");
		sm.StopBgm();
		sm.PlayBgm(BGM, "main_bgm");
		sm.PlayBgm(BGM, "title_bgm");
		// Five calls give three heard entries, because one of the two repeated main_bgm calls adds
		// nothing.
		Assert.Equal(new[] { "main_bgm", "main_bgm", "title_bgm" }, Engine.heard);
	}

	[Fact]
	public void AClipPlaysOnAtMostFiveObjectsThenRestartsThemInTurn()
	{
		sm = SoundManager.instance;
		for (int i = 0; i < 5; i++)
		{
			sm.PlayUISound(SFX, "btn_main");
		}
		Engine.Step();
		// The sixth play restarts the first object (its time goes back to 0), and the seventh
		// restarts the second. All seven are heard.
		sm.PlayUISound(SFX, "btn_main");
		Assert.Equal(new[] { true, false, false, false, false }, Sources().Select(s => s.time == 0));
		Engine.Step();
		sm.PlayUISound(SFX, "btn_main");
		Assert.Equal(new[] { false, true, false, false, false }, Sources().Select(s => s.time == 0));
		Assert.Equal(7, Engine.heard.Count);
		Engine.Run(0.5f);
		// The next play after these goes to the third object in turn.
		sm.PlayUISound(SFX, "btn_main");
		Engine.Run(0.6f);
		Assert.True(Sources()[2].isPlaying);
	}

	[Fact]
	public void ARepeatWithinATenthOfASecondOfRealTimeIsIgnoredButNotForUISounds()
	{
		sm = SoundManager.instance;
		Engine.Run(0.5f);
		// With time stopped, the repeat filter still works on real time.
		Time.timeScale = 0;
		sm.PlaySound(SFX, "dia_get");
		sm.PlaySound(SFX, "dia_get");
		sm.PlayUISound(SFX, "btn_main");
		sm.PlayUISound(SFX, "btn_main");
		Engine.Run(0.05f);
		sm.PlaySound(SFX, "dia_get");
		Engine.Run(0.1f);
		sm.PlaySound(SFX, "dia_get");
		// Only the first of two quick dia_get plays is heard, while both button plays are. A play
		// 0.05 s later is dropped; one 0.15 s later is heard.
		Assert.Equal(new[] { "dia_get", "btn_main", "btn_main", "dia_get" }, Engine.heard);
	}

	[Fact]
	public void VolumesDefaultToOneAreAppliedSavedAndLoadedAndZeroStopsMusicAndEffects()
	{
		sm = SoundManager.instance;
		Assert.Equal(new[] { 1f, 1f }, new[] { sm.Music_Volume, sm.SFX_Volume });
		sm.Music_Volume = sm.SFX_Volume = 0.5f;
		sm.PlayBgm(BGM, "main_bgm");
		sm.PlaySound(SFX, "docking_spin", true);
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { sm.bgmSource.volume, Sources()[0].volume });
		sm.Music_Volume = 0.25f;
		Assert.Equal(0.25f, sm.bgmSource.volume);
		// At zero volume, music and effects stop. title_bgm is still heard but does not play, and
		// dia_get is not heard at all.
		sm.Music_Volume = 0;
		sm.SFX_Volume = 0;
		Engine.Run(0.2f);
		sm.PlaySound(SFX, "dia_get");
		sm.PlayBgm(BGM, "title_bgm");
		Assert.False(sm.bgmSource.isPlaying || Sources()[0].isPlaying);
		// The zero volumes are saved. Raising the music volume restarts the music, and LoadData
		// brings the saved zeros back.
		sm.SaveData();
		sm.Music_Volume = 1;
		Assert.True(sm.bgmSource.isPlaying);
		sm.LoadData();
		Assert.Equal(0f, sm.Music_Volume + sm.SFX_Volume);
		Assert.Equal(new[] { "main_bgm", "docking_spin", "title_bgm" }, Engine.heard);
	}

	[Fact]
	public void StopSoundStopsTheClipsLastObjectAndStopSFXStopsAllBackToThePool()
	{
		sm = SoundManager.instance;
		sm.PlaySound(SFX, "docking_spin", true);
		Engine.Run(0.2f);
		sm.PlaySound(SFX, "docking_spin", true);
		sm.PlaySound(SFX, "docking_start", true);
		// StopSound stops only the most recent object playing that clip, and StopSFX stops all of
		// them.
		sm.StopSound(SFX, "docking_spin");
		Assert.Equal(new[] { true, false, true }, Sources().Select(s => s.isPlaying));
		sm.StopSFX();
		Assert.DoesNotContain(Sources(), s => s.isPlaying);
		foreach (string clip in new[] { "btn_buy", "btn_fail", "shop_effect" })
		{
			sm.PlaySound(SFX, clip, true);
		}
		// After StopSFX, three new clips reuse the three pooled objects.
		Assert.Equal(3, Sources().Length);
		sm.StopSFX();
		sm.PlaySound(SFX, "dia_get");
		Engine.Run(0.2f);
		sm.PlaySound(SFX, "dia_get");
		Engine.Run(0.2f);
		sm.PlaySound(SFX, "dia_get", true);
		Engine.Run(1f);
		// StopSound on dia_get stops its looping play too, so nothing is left playing.
		sm.StopSound(SFX, "dia_get");
		Assert.DoesNotContain(Sources(), s => s.isPlaying);
	}
}

public class SystemsServiceTests : GameTest
{
	[Fact]
	public void AnalyticsStartsOnceAndTracesPauseAndResume()
	{
		// s_Init is cleared so the SDK starts up again in this test. The second scene load must
		// not start it twice.
		typeof(AnalyticsManager).GetField("s_Init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		OpenGame();
		Engine.LoadScene("Game");
		Engine.Run(0.05f);
		Engine.Broadcast("OnApplicationPause", true);
		Engine.Broadcast("OnApplicationPause", false);
		// The SDK starts once, then an activation, a deactivation on pause and an activation on
		// resume are traced.
		string[] calls = { "initializeSdk YOUR_GAME_KEY YOUR_SECRET_KEY 1.0 False", "traceActivation", "traceDeactivation", "traceActivation" };
		Assert.Equal(calls.Select(c => "GameAnalytics." + c), log.Where(l => l.StartsWith("GameAnalytics.")));
	}

	[Fact]
	public void TheOverlayStaysWhileAnyNameIsOnThenShrinksOutAndGoes()
	{
		// The overlay stays up while any name is still enabled.
		Loading.Enable("a");
		Loading.Enable("b");
		Loading.Disable("a");
		Assert.True(Loading.isEnable);
		Loading.Disable("b");
		Assert.False(Loading.isEnable);
		Transform panel = Loading.Instance.loadingPanel;
		Engine.Run(0.05f);
		// The panel shrinks over about 0.2 seconds and is then removed.
		Assert.InRange(panel.localScale.x, 0.1f, 0.99f);
		Engine.Run(0.15f);
		Assert.Null(Find<Loading>());
	}

	[Fact]
	public void ASecondEnableDoesNotCountTwiceAndAnEnableMidHideShowsItAgain()
	{
		Loading.Enable("a");
		// Enabling the same name twice counts once, so a single Disable hides the overlay.
		Loading.Enable("a");
		Loading.Disable("a");
		Assert.False(Loading.isEnable);
		Engine.Run(0.05f);
		// Enabling during the shrink brings the panel back to full scale, and disabling an unknown
		// name changes nothing.
		Loading.Enable("b");
		Loading.Disable("unknown");
		Engine.Run(0.5f);
		Assert.True(Loading.isEnable);
		Assert.Equal(Vector3.one, Find<Loading>().loadingPanel.localScale);
		Loading.Disable("b");
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void AnAnchorSpinsItselfOrItsChildRigidbodyUntilStopped()
	{
		// Without a Rigidbody child the component turns its own object; with one it turns the
		// child and leaves the parent still.
		AnchorRotation bare = new GameObject("bare").AddComponent<AnchorRotation>();
		GameObject parent = new GameObject("anchor");
		GameObject child = new GameObject("model");
		child.transform.parent = parent.transform;
		child.AddComponent<Rigidbody>();
		AnchorRotation withBody = parent.AddComponent<AnchorRotation>();
		bare.StartSpinningObject(new Vector3(0, 0, 90));
		withBody.StartSpinningObject(new Vector3(0, 0, 90));
		// Turning at 90 degrees per second about z for 1 second moves up from (0, 1, 0) to (-1, 0,
		// 0), and it stays there after the spin stops.
		Engine.Run(1f);
		Near(new Vector3(-1, 0, 0), bare.transform.up);
		Near(new Vector3(-1, 0, 0), child.transform.up);
		Near(Vector3.up, parent.transform.up);
		bare.StopSpinningObject();
		withBody.StopSpinningObject();
		Engine.Run(1f);
		Near(new Vector3(-1, 0, 0), bare.transform.up);
		Near(new Vector3(-1, 0, 0), child.transform.up);
	}

	[Fact]
	public void AssetsLoadOnceByPathAndAMissingOneIsNotCached()
	{
		// A missing asset returns null and is not cached, so it can still be found once it is
		// registered.
		Assert.Null(ResourcesManager.LoadAsset<TextAsset>("Systems/notes"));
		TextAsset first = new TextAsset { text = "1" };
		Engine.RegisterAsset("Systems/notes", first);
		// Backslashes resolve to the same path. Later registrations are ignored because the first
		// load is cached, but asking for a Sprite at that path still returns a Sprite.
		Assert.Same(first, ResourcesManager.LoadAsset<TextAsset>("Systems\\notes"));
		Engine.RegisterAsset("Systems/notes", new TextAsset { text = "2" });
		Assert.Same(first, ResourcesManager.LoadAsset<TextAsset>("Systems/notes"));
		Assert.IsType<Sprite>(ResourcesManager.LoadAsset<Sprite>("Systems/notes"));
	}
}
