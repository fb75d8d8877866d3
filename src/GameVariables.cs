/*
 * Holds process-wide game state as static fields: scores, flags, volumes, ship unlock values and
 * prefab references, many seeded from PlayerPrefs when the class is first used. Distance and gem
 * scores sit in CSecureVar wrappers and are reached only through the properties below, which call
 * Get and Set. GameController writes them back to PlayerPrefs at round end.
 */
using UnityEngine;
using SGuard;

public static class GameVariables 
{
	private static CSecureVar<int> se_playerDistanceVar			= new CSecureVar<int>(0);
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so on a first run these start at 0.
	/// </summary>
	private static CSecureVar<int> se_playerHighestDistanceVar	= new CSecureVar<int>(PlayerPrefs.GetInt("farthestDistance"));
	private static CSecureVar<int> se_playerHighestGemScore		= new CSecureVar<int>(PlayerPrefs.GetInt("highestGemScore"));
	private static CSecureVar<int> se_playerGemScore			= new CSecureVar<int>(0);

	public static string pink = "ff1f6a";
	public static string green = "00ffce";
	public static string white = "ffffff";
	public static string gray = "7b7b7b";

	/// <summary>
	/// Cleared in GameController.Awake and set by StartGame; ObjectFollow, PlayerController input
	/// and CallGameOverMenu all check it.
	/// </summary>
	public static bool gameHasStarted = false;
	public static int numOfRoundsPlayed = PlayerPrefs.GetInt ( "totalRoundsPlayed" );

	public static int playerDistanceVar
	{
		get {
			return se_playerDistanceVar.Get();
		}
		set {
			se_playerDistanceVar.Set(value);
		}
	}
	public static int playerHighestDistanceVar
	{
		get {
			return se_playerHighestDistanceVar.Get();
		}
		set {
			se_playerHighestDistanceVar.Set(value);
		}
	}
	public static int playerHighestGemScore
	{
		get {
			return se_playerHighestGemScore.Get();
		}
		set {
			se_playerHighestGemScore.Set(value);
		}
	}
	public static int playerGemScore
	{
		get {
			return se_playerGemScore.Get();
		}
		set {
			se_playerGemScore.Set(value);
		}
	}
	public static float soundVolume = .2f;
	public static int soundEffectsVolume	= PlayerPrefs.GetInt("sFxVol");
	public static int musicVolume	= PlayerPrefs.GetInt("musicVol");

	//Spaceship Info
	public static int selectedPlayer	= PlayerPrefs.GetInt ("selectedPlayer");
	public static int playerZeroUnlocked	= PlayerPrefs.GetInt ("p0Unlocked");
	public static int playerOneUnlocked		= PlayerPrefs.GetInt ("p1Unlocked");
	public static int playerTwoUnlocked		= PlayerPrefs.GetInt ("p2Unlocked");
	public static int playerThreeUnlocked	= PlayerPrefs.GetInt ("p3Unlocked");
	public static int playerFourUnlocked	= PlayerPrefs.GetInt ("p4Unlocked");
	public static int playerFiveUnlocked	= PlayerPrefs.GetInt ("p5Unlocked");

	public static int restartCount = 0;
	public static int adCount = 0; 	

	//PreFabs
	public static GameObject screenFaderPrefab = Resources.Load( "FaderCanvas(DontDestroyOnLoad)" ) as GameObject;   //Use Resource.load to load prefabs from resource folder
	/// <summary>
	/// Both prefabs are loaded once, during static initialisation, and the as cast leaves null if a
	/// resource is missing or is not a GameObject.
	/// </summary>
	public static GameObject tutorialCanvasPrefab = Resources.Load( "TutorialCanvas(Overlay(Highest))animated" ) as GameObject;   //Use Resource.load to load prefabs from resource folder
}
