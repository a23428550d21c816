using System;

/// <summary>
/// Starts the game as the player would: scene 0, then the steps of the command line (see README).
/// </summary>
public static class Program
{
	public static int Main (string[] args)
	{
		string dataDir = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "game-data");
		int first = 0;
		if (args.Length >= 2 && args [0] == "--data") {
			dataDir = args [1];
			first = 2;
		}
		Host.Start (dataDir);
		// As pressing play on the battle scene in the editor: that stage, no profile loaded (0 is the test stage).
		if (args.Length >= first + 2 && args [first] == "--stage") {
			Defines.MyProfile.nCurStage = int.Parse (args [first + 1]);
			UnityEngine.EngineHost.LoadLevel (4);
			first += 2;
		}
		for (int i = first; i < args.Length && !UnityEngine.EngineHost.Quit; i++) {
			Console.Write (Host.Run (args [i]));
		}
		Console.Write (Host.Show ());
		// The run ends as a quitting player's: the scene's objects get OnDestroy (the task board saves there).
		UnityEngine.EngineHost.Reset ();
		return 0;
	}
}
