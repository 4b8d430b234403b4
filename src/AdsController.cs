// Stand-in for the ads wrapper (mediation and rewarded video): mediation shows nothing; a rewarded video "plays" and reports on the next frame that it was watched.
using System;
using UnityEngine;

public static class AdsController
{
	public static void Init()
	{
	}

	public static void ShowMediation()
	{
	}

	public static void WatchRewardedVideo(Action onRewarded, Action onFailed = null)
	{
		Host.Later(onRewarded);
	}
}
