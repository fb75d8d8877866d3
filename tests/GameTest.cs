using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a fresh engine, empty PlayerPrefs and reset game statics, and runs the host's own
/// prefabs and scenes. The game shares statics, so the tests run one at a time.
/// </summary>
public abstract class GameTest : System.IDisposable
{
	protected List<string> log = new List<string>();

	protected GameTest()
	{
		Scenes.Register();
		Engine.Reset();
		Engine.log = log.Add;
		PlayerPrefs.DeleteAll();
		Application.platform = RuntimePlatform.Android;
		Advertisement.result = ShowResult.Finished;
		UnityEngine.Random.InitState(7);
		GameVariables.gameHasStarted = false;
		GameVariables.playerDistanceVar = GameVariables.playerHighestDistanceVar = 0;
		GameVariables.playerGemScore = GameVariables.playerHighestGemScore = 0;
		GameVariables.numOfRoundsPlayed = 0;
		SpaceShipTable.spaceShipDatas.Clear();
		SpaceShipTable.isLoadTable = false;
		SpaceShipTable.selectSpaceShipID = SpaceShipTable.equipSpaceShipID = -1;
	}

	public void Dispose()
	{
		Assert.DoesNotContain(log, l => l.Contains("Exception:"));
	}

	/// <summary>The ship table is stored encrypted and never decrypted here, so the test fills it from its own data.</summary>
	protected static void Ships()
	{
		SpaceShipTable.spaceShipDatas.Clear();
		string[] rows = { "0\tScout\tnone\t0", "1\tComet\tdia\t30", "2\tNova\tinapp\t0" };
		foreach (string row in rows)
		{
			SpaceShipData data = Ship(row);
			SpaceShipTable.spaceShipDatas.Add(data.id, data);
		}
		SpaceShipTable.selectSpaceShipID = SpaceShipTable.equipSpaceShipID = 0;
		SpaceShipTable.isLoadTable = true;
	}

	/// <summary>One ship from a row of id, name, price type and price, separated by tabs.</summary>
	protected static SpaceShipData Ship(string row)
	{
		string[] f = row.Split('\t');
		return new SpaceShipData(new JSONObject(string.Format("{{\"id\":{0},\"name\":\"{1}\",\"priceType\":\"{2}\",\"price\":{3}}}", f[0], f[1], f[2], f[3])));
	}

	/// <summary>Loads the game scene with ships, runs its first frame and closes the startup ad.</summary>
	protected void OpenGame(bool closeAd = true)
	{
		Ships();
		Engine.LoadScene("Game");
		Engine.Run(0.05f);
		if (closeAd)
		{
			Click("X");
		}
	}

	/// <summary>From the game scene to a round in flight: menu, Play, Got it.</summary>
	protected PlayerController Fly()
	{
		OpenGame();
		Engine.Run(1.5f);
		Click("Play");
		Click("GotIt");
		Engine.Run(0.5f);
		return Object.FindObjectOfType<PlayerController>();
	}

	protected static void Click(string name)
	{
		Assert.True(Program.Click(name), "no button " + name + " to press");
	}

	protected static bool CanClick(string name)
	{
		return Program.Clickable().Any(b => b.name == name);
	}

	protected static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}
}
