using System;
using System.IO;
using Xunit;

// The engine stand-in and the game's profile are static, as in the player: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Starts the example's host on a fresh data folder, as a new player would.</summary>
static class Game
{
	public static string Start (int firstScene = 0)
	{
		string dir = Path.Combine (Path.GetTempPath (), "game-test-" + Guid.NewGuid ().ToString ("N"));
		Host.Start (dir, firstScene);
		return dir;
	}

	/// <summary>Runs the steps and returns what the screen shows after them.</summary>
	public static string Steps (params string[] steps)
	{
		foreach (string step in steps)
			Host.Run (step);
		return Host.Show ();
	}
}
