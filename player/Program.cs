// The start: plays Unity's part for the game's scripts. It loads the loading scene (or the one named by --scene),
// then reads typed commands from standard input, one a line, until `quit` or the end of input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main (string[] args)
	{
		string dataDir = Path.Combine (Directory.GetCurrentDirectory (), "save");
		string apiKey = null, scene = null;
		for (int i = 0; i < args.Length - 1; i++) {
			if (args [i] == "--data") {
				dataDir = args [i + 1];
			} else if (args [i] == "--api-key") {
				apiKey = args [i + 1];
			} else if (args [i] == "--scene") {
				scene = args [i + 1];
			}
		}

		Boot.Start (dataDir, apiKey, scene);
		// The first frame runs before anything is shown.
		Host.Frame ();
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine ()) != null) {
			if (!Commands.Run (line, Console.Out)) {
				break;
			}
		}
		return 0;
	}
}
