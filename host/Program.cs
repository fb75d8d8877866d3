// The start: plays Unity's part for the game's two scenes. It reads one command a line from standard input,
// runs frames at 60 a second and prints what the screen would show after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// The last line Log printed and how many identical lines followed it; FlushLog reports the
	/// count and clears both.
	/// </summary>
	static string s_lastLog;
	static int s_repeats;

	public static void Main(string[] args)
	{
		Engine.log = Log;
		// An optional first argument names the prefs file, else PlayerPrefs.txt; prefs are written
		// back only after quit or the end of input.
		Engine.LoadPrefs(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
		// Register must come first: LoadScene runs the builder filed under Game, and that builder
		// wires the prefabs Register makes.
		Scenes.Register();
		Engine.LoadScene("Game");
		PrintScreen();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// The line splits into at most two parts, so a button name may hold spaces: click Foo
			// Bar gives click and Foo Bar. Blank lines are skipped without echo.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit")
			{
				break;
			}
			// An unknown command, or seconds that don't parse, prints the usage and no screen.
			if (!Run(words[0], arg))
			{
				Console.WriteLine("commands: wait S, hold S, click NAME, pause, resume, quit");
				continue;
			}
			PrintScreen();
		}
		PlayerPrefs.Save();
	}

	static bool Run(string command, string arg)
	{
		float seconds;
		switch (command)
		{
		case "wait":
		case "hold":
			// Invariant culture makes 1.5 parse the same way on every locale; the seconds become
			// whole frames, so 0.5 runs 30 frames of 1/60 s.
			if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
			{
				return false;
			}
			// The pointer stays down through every frame of a hold and is released after, so each
			// command starts with it up.
			Engine.pointer = command == "hold";
			Engine.Run(seconds);
			Engine.pointer = false;
			return true;
		case "click":
			if (!Click(arg))
			{
				Console.WriteLine("no button " + arg + " to press");
			}
			return true;
		case "pause":
		case "resume":
			Engine.Broadcast("OnApplicationPause", command == "pause");
			return true;
		}
		return false;
	}

	/// <summary>Presses the button of that name, if a player could, and runs the frame; false when there is none.</summary>
	public static bool Click(string name)
	{
		// Only a pressable button matches, the first by name if several share it; a hidden one
		// gives the no-button line, and the screen is still printed.
		Button button = Clickable().FirstOrDefault(b => b.name == name);
		if (button == null)
		{
			return false;
		}
		if (EventSystem.current != null)
		{
			// The button is selected before its listeners run, then one frame steps so that what
			// they start takes effect.
			EventSystem.current.SetSelectedGameObject(button.gameObject);
		}
		button.onClick.Invoke();
		Engine.Step();
		return true;
	}

	static void Log(string line)
	{
		// Three identical lines in a row print once, followed by (the line above 2 more times) at
		// the next different line or screen.
		if (line == s_lastLog)
		{
			s_repeats++;
			return;
		}
		FlushLog();
		Console.WriteLine(line);
		s_lastLog = line;
	}

	static void FlushLog()
	{
		if (s_repeats > 0)
		{
			Console.WriteLine("  (the line above " + s_repeats + " more times)");
		}
		s_repeats = 0;
		s_lastLog = null;
	}

	/// <summary>An object is seen when it is active and every canvas group above it is visible.</summary>
	public static bool Visible(Component c, bool takesInput = false)
	{
		if (!c.gameObject.activeInHierarchy)
		{
			return false;
		}
		for (Transform t = c.transform; t != null; t = t.parent)
		{
			CanvasGroup g = t.GetComponent<CanvasGroup>();
			// Alpha 0 on any group up the chain hides; to take input every group must also be
			// interactable and block raycasts.
			if (g != null && (g.alpha <= 0f || takesInput && (!g.interactable || !g.blocksRaycasts)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>The buttons a player could press now.</summary>
	public static IEnumerable<Button> Clickable()
	{
		return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && b.interactable && Visible(b, true));
	}

	static string Plain(string text)
	{
		return Regex.Replace(text, "<[^>]+>", "");
	}

	static void PrintScreen()
	{
		FlushLog();
		Console.WriteLine("-- scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + string.Format(CultureInfo.InvariantCulture, ", {0:F1} s", Time.unscaledTime) + (Time.timeScale == 0f ? " (time stopped)" : ""));
		Console.WriteLine("panels: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<CanvasGroup>().Where(g => Visible(g)).Select(g => g.name)));
		// Text components must be enabled and visible; TextMesh texts count whenever their object
		// is active.
		IEnumerable<string> texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && Visible(t) && t.text != "").Select(t => t.name + " \"" + Plain(t.text) + "\"")
			.Concat(UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => t.text != "").Select(t => t.name + " \"" + t.text + "\""));
		Console.WriteLine("texts: " + string.Join(" | ", texts));
		Console.WriteLine("pictures: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.enabled && i.sprite != null && Visible(i)).Select(i => i.name + " " + i.sprite.name)));
		Console.WriteLine("buttons: " + string.Join(", ", Clickable().Select(b => b.name)));
		PlayerController ship = UnityEngine.Object.FindObjectOfType<PlayerController>();
		if (ship != null)
		{
			Console.WriteLine("ship: " + ship.transform.position + " " + ship.ourShipMode + ", distance " + GameVariables.playerDistanceVar + " m");
		}
		Console.WriteLine("gems: round " + GameVariables.playerGemScore + ", total " + GameVariables.playerHighestGemScore + "; best " + GameVariables.playerHighestDistanceVar + " m");
		// Sounds played since the last screen, a repeat given once with a count such as x3; the
		// list is then emptied.
		Console.WriteLine("heard: " + string.Join(", ", Engine.heard.GroupBy(h => h).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		Engine.heard.Clear();
	}
}
