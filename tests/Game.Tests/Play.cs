// Boots the game through the player's own start in a fresh persistent folder, and plays it with the typed commands.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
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

	/// <summary>
	/// A returning player: a new player signs in (in a fresh folder, or booting again in dataDir), then ComeBack (change),
	/// run up to the frame on which MainScreen is active and, if `seconds` is more, on to `seconds` after that boot.
	/// </summary>
	public static Play Returning (Action<JsonNode> change = null, string dataDir = null, float seconds = 0)
	{
		var first = dataDir == null ? new Play () : new Play (dataDir);
		first.Wait (6);
		var game = first.ComeBack (change);
		int frame = 0;
		for (; frame < 300 && SceneManager.GetActiveScene ().name != SceneLoader.sceneMainScreen; frame++) {
			Host.Frame ();
		}
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		for (int frames = (int) Math.Round (seconds / Host.FrameTime); frame < frames; frame++) {
			Host.Frame ();
		}
		Assert.Equal (SceneLoader.sceneMainScreen, SceneManager.GetActiveScene ().name);
		return game;
	}

	/// <summary>
	/// Marks the signed-in player's account as past its first play, makes `change` to it and boots again in this folder;
	/// the game returned has run its boot frame only.
	/// </summary>
	public Play ComeBack (Action<JsonNode> change = null)
	{
		EditAccount (account => {
			account ["data"] ["general"] ["firstPlay"] = false;
			change?.Invoke (account);
		});
		return new Play (DataDir);
	}

	/// <summary>
	/// The stored account of a player (by default the signed-in one).
	/// </summary>
	public static JsonNode Account (string userId = null) => JsonNode.Parse (File.ReadAllText (LocalBackend.AccountFile (userId ?? LocalBackend.CurrentUserId)));

	public static void EditAccount (Action<JsonNode> change, string userId = null)
	{
		var path = LocalBackend.AccountFile (userId ?? LocalBackend.CurrentUserId);
		var account = JsonNode.Parse (File.ReadAllText (path));
		change (account);
		File.WriteAllText (path, account.ToJsonString ());
	}

	public static int Balance (string currency) => (int) Account () ["balance"] [currency];

	public void Wait (float seconds) => Host.Run (seconds);

	public void Tap (string name) => Assert.True (Commands.Tap (name), "nothing to tap: " + name);

	public void Drag (string from, string to) => Assert.True (Commands.Drag (from, to), "nothing to drag: " + from + " to " + to);

	public void Type (string name, string text) => Assert.True (Commands.Type (name, text), "no input: " + name);

	/// <summary>
	/// Taps to start on the title; a player with no nickname yet chooses one first.
	/// </summary>
	public void Start (string nickname = null)
	{
		Tap ("TapToStart");
		if (nickname != null) {
			Tap ("btnGuest");
			Type ("nameInput", nickname);
		}
		Wait (1);
	}

	public string Screen () => Commands.Screen ();

	// The screen's line of buttons.
	public string Buttons () => Screen ().Split ('\n').Single (line => line.StartsWith ("buttons: "));

	/// <summary>
	/// What the game prints to the console while it does `action`.
	/// </summary>
	public static string Printed (Action action)
	{
		var log = new StringWriter ();
		var stdout = Console.Out;
		Console.SetOut (log);
		try {
			action ();
		} finally {
			Console.SetOut (stdout);
		}
		return log.ToString ();
	}

	/// <summary>
	/// A request that failed has closed the loading popup and says so.
	/// </summary>
	public void Warned ()
	{
		Assert.Contains ("label bodyText: Something went wrong", Screen ());
		Assert.False (Modals.Instance.IsLoading);
	}

	public bool Shown (string path) => Commands.Find (path) != null;

	public string Text (string path) => Commands.Find (path).GetComponent<UILabel> ().text;

	public void Dispose ()
	{
		try {
			Directory.Delete (DataDir, true);
		} catch (IOException) {
		}
	}
}
