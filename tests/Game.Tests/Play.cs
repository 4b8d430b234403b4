// Boots the game through the player's own start in a fresh persistent folder, and plays it with the typed commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	public readonly string DataDir = Path.Combine (Path.GetTempPath (), "game-tests", Guid.NewGuid ().ToString ("N"));

	public Play ()
	{
		Boot.Start (DataDir);
	}

	/// <summary>
	/// Boots again in an earlier game's folder (the same device and stored accounts).
	/// </summary>
	public Play (string dataDir)
	{
		DataDir = dataDir;
		Boot.Start (DataDir);
	}

	public void Wait (float seconds) => Host.Run (seconds);

	public void Tap (string name) => Assert.True (Commands.Tap (name), "nothing to tap: " + name);

	public void Type (string name, string text) => Assert.True (Commands.Type (name, text), "no input: " + name);

	public string Screen () => Commands.Screen ();

	public void Dispose ()
	{
		try {
			Directory.Delete (DataDir, true);
		} catch (IOException) {
		}
	}
}
