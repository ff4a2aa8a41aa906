using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's statics outlive a test: one test at a time, each on a fresh scene and save folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The scene as the player builds it, driven by the player's typed commands.</summary>
public class Game
{
	public readonly string folder;
	readonly StringWriter output = new StringWriter();

	public Game(string folder = null, int seed = 1)
	{
		this.folder = folder ?? Directory.CreateTempSubdirectory().FullName;
		Console.SetOut(output);
		UnityEngine.Random.InitState(seed);
		Program.loadScene(this.folder);
	}

	public static Globals globals { get { return Globals.instance; } }

	public static ProgressController progress { get { return Globals.instance.progressController; } }

	/// <summary>All that the game printed since it started.</summary>
	public string log { get { return output.ToString(); } }

	/// <summary>Runs the commands and returns what the game printed meanwhile.</summary>
	public string run(params string[] commands)
	{
		int start = output.GetStringBuilder().Length;
		foreach (string command in commands) {
			Program.run(command);
		}
		return output.ToString().Substring(start);
	}

	public string screen()
	{
		return Program.screen();
	}

	/// <summary>Quits the player and starts it again on the same saves.</summary>
	public Game restart()
	{
		Engine.stop();
		return new Game(folder);
	}

	/// <summary>Moves until a cube of another colour than the selected one is on the board.</summary>
	public Cube otherColour()
	{
		for (int i = 0; i < 20 && cubes().All(c => c.selected); i++) {
			run("key " + (i % 2 == 0 ? "LeftArrow" : "RightArrow"), "key DownArrow");
		}
		return cubes().First(c => !c.selected);
	}

	public Game pastTutorial()
	{
		run("click OKButton1", "click OKButton2");
		return this;
	}

	public Game startMode(string mode)
	{
		run("click MenuButton", "click " + mode + "SelectButton", "click StartPlayButton");
		return this;
	}

	public static List<Cube> cubes()
	{
		return Engine.scene.SelectMany(o => o.GetComponents<Cube>()).ToList();
	}

	public string tap(Cube cube)
	{
		return run("tap " + cube.position.x + " " + cube.position.y);
	}

	/// <summary>Cycles the arrows, now and then choosing another colour, until the board is full;
	/// check runs after every move.</summary>
	public string playUntilOver(Action check = null)
	{
		string printed = "";
		string[] keys = {"LeftArrow", "DownArrow", "RightArrow", "UpArrow"};
		for (int i = 0; i < 500 && !globals.gameOver; i++) {
			List<Cube> others = cubes().Where(c => !c.selected).ToList();
			if (i % 3 == 0 && others.Count > 0) {
				printed += tap(others[i / 3 % others.Count]);
			}
			printed += run("key " + keys[i % 4]);
			check?.Invoke();
		}
		Assert.True(globals.gameOver);
		return printed + run("wait 2");
	}
}
