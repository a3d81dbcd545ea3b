// The start: loads the level scene and plays it from commands typed on standard input, doing the engine's part
// (running frames) and the input device's part (Rewired button and axis states). After each command it prints the
// board, the score and the goals; what the game logs appears as it happens.
using System;
using Rewired;
using UnityEngine;

public static class Program
{
	const int Player = 0;

	public static int Main()
	{
		EngineHost.Reset();
		LevelScene.Register();
		Application.LoadLevel(LevelScene.Name);
		Console.WriteLine("Commands: left|right|up|down [n], drag, use, pause, wait <seconds>, quit");
		Show();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			if (words[0] == "quit" || !Run(words))
			{
				break;
			}
			Show();
			if (EngineHost.quitRequested)
			{
				break;
			}
		}
		return 0;
	}

	static bool Run(string[] words)
	{
		int count = words.Length > 1 && int.TryParse(words[1], out int n) ? n : 1;
		switch (words[0])
		{
			case "left": Walk(InputMappings.Horizontal, -1, count); break;
			case "right": Walk(InputMappings.Horizontal, 1, count); break;
			case "up": Walk(InputMappings.Vertical, 1, count); break;
			case "down": Walk(InputMappings.Vertical, -1, count); break;
			case "drag":
				dragging = !dragging;
				InputHost.SetButton(Player, (int)ActionKeys.Drag, dragging);
				EngineHost.RunFrames(2);
				Console.WriteLine(dragging ? "drag held" : "drag released");
				break;
			case "use": Press(ActionKeys.Use); break;
			case "pause": Press(ActionKeys.Pause); break;
			case "wait":
				float seconds = words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) ? s : 1f;
				EngineHost.RunSeconds(seconds);
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	static bool dragging;

	// Holds the direction long enough for one step (a move takes a quarter of a second), then lets go.
	static void Walk(int axis, float value, int steps)
	{
		for (int i = 0; i < steps; i++)
		{
			InputHost.SetAxis(Player, axis, value);
			EngineHost.RunSeconds(0.2f);
			InputHost.SetAxis(Player, axis, 0);
			EngineHost.RunSeconds(0.15f);
		}
	}

	static void Press(ActionKeys key)
	{
		InputHost.SetButton(Player, (int)key, true);
		EngineHost.RunFrames(1);
		InputHost.SetButton(Player, (int)key, false);
		EngineHost.RunFrames(1);
	}

	static void Show()
	{
		PiecesPanel panel = UnityEngine.Object.FindObjectOfType<PiecesPanel>();
		Console.WriteLine("BOARD  t=" + Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? "  PAUSED" : ""));
		if (panel != null)
		{
			Console.Write(LevelScene.BoardView(panel));
		}
		Console.WriteLine(LevelScene.Status());
	}
}
