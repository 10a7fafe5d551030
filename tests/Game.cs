// Runs the player in-process, as the start command does but without waiting for the clock, on a save folder
// of the test's own; the game's objects stay for the test to read until the next run.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	static Game()
	{
		Environment.SetEnvironmentVariable("GAME_SERVERS_DIR", Path.Combine(Root(), "stubs", "servers"));
	}

	static string Root([CallerFilePath] string here = "") { return Path.GetDirectoryName(Path.GetDirectoryName(here)); }

	/// <summary>A new, empty save folder, made the current one.</summary>
	public static string NewSave()
	{
		var dir = Path.Combine(Path.GetTempPath(), "neet-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", dir);
		return dir;
	}

	/// <summary>Starts the game and runs the commands, one a line; "quit" or the end quits. Returns what the player printed.</summary>
	public static string Run(params string[] commands)
	{
		var output = new StringWriter();
		Player.Run(new StringReader(string.Join("\n", commands)), output);
		return output.ToString();
	}

	/// <summary>Starts the game and runs the commands without quitting, so that a test can go on with Player.Execute.</summary>
	public static string Start(params string[] commands)
	{
		var output = new StringWriter();
		Player.Start(output);
		foreach (var c in commands) Player.Execute(c);
		return output.ToString();
	}

	/// <summary>A new game past the title, with the character chosen, on the main page, the login bonus closed.</summary>
	public static string NewGameWith(string character, params string[] more)
	{
		NewSave();
		var commands = new System.Collections.Generic.List<string> { "wait 5", "tap", "wait 1",
			"click CharacterSelectPageController.OnClickedIcon " + character, "click CharacterSelectPageController.OnStart", "wait 1", "click DialogUI.OnClickCloseDialog" };
		commands.AddRange(more);
		return Start(commands.ToArray());
	}

	/// <summary>Restarts on the same save, passes the title to the main page and runs the commands there.</summary>
	public static void Restart(params string[] more) { Player.Stop(); Player.Start(new StringWriter()); Do("wait 6", "tap", "wait 3"); Do(more); }

	/// <summary>Runs more commands in the game already started.</summary>
	public static void Do(params string[] commands) { foreach (var c in commands) Player.Execute(c); }

	/// <summary>Runs the action and returns what the game logged meanwhile.</summary>
	public static string Logged(Action action)
	{
		var was = Console.Error;
		var log = new StringWriter();
		Console.SetError(log);
		try { action(); } finally { Console.SetError(was); }
		return log.ToString();
	}

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	/// <summary>The text that the named child of c shows.</summary>
	public static string Label(Component c, string child) { return c.transform.Find(child).GetComponent<Text>().text; }

	/// <summary>What the current save folder's save file holds.</summary>
	public static string SavedText() { return File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("GAME_SAVE_DIR"), "savedata.json")); }

	public static StatusDataRecorder Status { get { return GameModel.Get<StatusDataRecorder>(); } }
}
