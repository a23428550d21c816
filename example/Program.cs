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
		for (int i = first; i < args.Length && !UnityEngine.EngineHost.Quit; i++) {
			Console.Write (Host.Run (args [i]));
		}
		Console.Write (Host.Show ());
		return 0;
	}
}
