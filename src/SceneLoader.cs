using UnityEngine;
using UnityEngine.SceneManagement;
using com.zaltelio.standards;

/// <summary>
/// Scene names, and scene changes through the loading scene, which reconnects and then loads
/// LevelLoaderScene. Keeps the flags that must outlive a scene load.
/// </summary>
public class SceneLoader : Singleton<SceneLoader>
{
	public const string sceneLoading = "Loading";
	public const string sceneMainScreen = "MainScreen";
	public const string sceneGameplay = "Gameplay";
	public const string sceneGameplayHalloween = "GameplayHalloween";
	public const string sceneTavern = "Tavern";
	public const string sceneDeckScreen = "DeckScreen";
	public const string sceneBlacksmith = "Blacksmith";
	public const string sceneCaravan = "Caravan";

	/// <summary>
	/// The scene the loading scene goes on to; empty means MainScreen.
	/// </summary>
	public string LevelLoaderScene { get; set; }

	/// <summary>
	/// The scene that was active at the last Load; never null.
	/// </summary>
	public string PreviousScene { get; set; } = string.Empty;

	public bool CanReturnToArena { get; set; }
	public bool HasBattled { get; set; }

	/// <summary>
	/// Goes to sceneName through the loading scene. Loading the loading scene itself keeps the
	/// previous target, so the loading scene never loads itself.
	/// </summary>
	public static void Load(string sceneName)
	{
		if (sceneName != sceneLoading)
			I.LevelLoaderScene = sceneName;
		I.PreviousScene = SceneManager.GetActiveScene().name;
		SceneManager.LoadScene(sceneLoading);
	}

	public static void GarbageCollector()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
