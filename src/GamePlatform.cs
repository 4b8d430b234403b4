// Stand-in for the game services wrapper (leaderboards, achievements): the player is never signed in; the rest only logs.
using System;
using UnityEngine;

namespace com.zaltelio.standards
{
	public class GamePlatform : Singleton<GamePlatform>
	{
		public event Action<bool> GamePlatformInitialized;

		/// <summary>
		/// The sign-in fails at once and reports false to the listeners.
		/// </summary>
		public static void Init(string senderId)
		{
			Debug.Log("GamePlatform: sign-in failed");
			if (Instance.GamePlatformInitialized != null)
				Instance.GamePlatformInitialized(false);
		}

		public static bool isSignedIn()
		{
			return false;
		}

		public static void ShowAchievements() { Debug.Log("GamePlatform: show achievements"); }
		public static void ShowLeaderboards() { Debug.Log("GamePlatform: show leaderboards"); }
		public static void SubmitScore(string leaderboardId, long score) { Debug.Log("GamePlatform: score " + score + " to " + leaderboardId); }
		public static void UnlockAchievement(string achievementId) { Debug.Log("GamePlatform: unlock " + achievementId); }
	}
}
