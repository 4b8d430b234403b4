// What Unity's player does at launch: a fresh engine and game state in the chosen persistent folder,
// the scene and prefab setups registered, and the first scene loaded.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Boot
{
	/// <summary>
	/// Starts the game in dataDir, built with the given GameSparks key (the production key when null), from the
	/// loading scene or the named one.
	/// </summary>
	public static void Start (string dataDir, string apiKey = null, string scene = null)
	{
		Directory.CreateDirectory (dataDir);
		Host.Reset (Path.GetFullPath (dataDir));
		GameSparksSettings.ApiKey = apiKey ?? GameSparksSettings.DefaultApiKey;
		// A new process starts the game's static state anew; a test that boots again gets the same.
		NewStatics (typeof (LocalGameData));
		NewStatics (typeof (LocalSaveData));
		MainScreenViewController.canShowIntro = true;
		Scenes.Register ();
		SceneManager.LoadScene (scene ?? SceneLoader.sceneLoading);
		Host.Frame ();
	}

	static void NewStatics (Type holder)
	{
		foreach (var field in holder.GetFields (BindingFlags.Public | BindingFlags.Static)) {
			field.SetValue (null, Activator.CreateInstance (field.FieldType));
		}
	}
}
