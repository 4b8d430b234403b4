using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
	[Fact]
	public void WithNoConnectionTheLoadingScreenWarnsThenReloads ()
	{
		using var game = new Play ();
		LocalBackend.Online = false;
		Object.FindObjectOfType<PhotonConnection> ().AutoConnect = false;
		var first = Object.FindObjectOfType<LoadingScreen> ();

		game.Wait (1);
		Assert.Contains ("label progressLabel: 0%", game.Screen ());
		Assert.DoesNotContain ("badConnectionLabel", game.Screen ());
		game.Wait (9.5f);
		Assert.Contains ("badConnectionLabel", game.Screen ());
		game.Wait (5);
		Assert.True (first == null);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.NotNull (Object.FindObjectOfType<LoadingScreen> ());
	}

	[Fact]
	public void SceneLoaderGoesThroughTheLoadingSceneAndKeepsItsTarget ()
	{
		using var game = new Play ();
		SceneManager.LoadScene (SceneLoader.sceneMainScreen);
		game.Wait (0.1f);

		SceneLoader.Load (SceneLoader.sceneTavern);
		game.Wait (0.1f);
		Assert.Equal (SceneLoader.sceneLoading, SceneManager.GetActiveScene ().name);
		Assert.Equal (SceneLoader.sceneMainScreen, SceneLoader.I.PreviousScene);
		SceneLoader.Load (SceneLoader.sceneLoading);
		Assert.Equal (SceneLoader.sceneTavern, SceneLoader.I.LevelLoaderScene);
	}
}
