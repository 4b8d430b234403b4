// Stand-in for the analytics wrapper: every event is only written to the log.
using UnityEngine;
using com.zaltelio.standards;

public class AnalyticsController : Singleton<AnalyticsController>
{
	public enum ForgedType
	{
		FREE,
		VIDEO,
		GOLD,
		DIAMOND
	}

	public static void Init()
	{
		Debug.Log("Analytics: init");
	}

	public void SetUserId(string userId) { Debug.Log("Analytics: user id " + userId); }
	public void TrackBattleRewards() { Debug.Log("Analytics: battle rewards"); }
	public void TrackCaravanRefresh(string method) { Debug.Log("Analytics: caravan refresh by " + method); }
	public void TrackFirstMatches(int battles) { Debug.Log("Analytics: first matches " + battles); }
	public void TrackForgedCard(ForgedType type) { Debug.Log("Analytics: forged card " + type); }
	public void TrackHireHero(int heroId) { Debug.Log("Analytics: hire hero " + heroId); }
	public void TrackImproveCards(int cardId) { Debug.Log("Analytics: improve card " + cardId); }
	public void TrackLoginMethod(string method) { Debug.Log("Analytics: login by " + method); }
	public void TrackMatchAgainst(string opponent) { Debug.Log("Analytics: match against " + opponent); }
	public void TrackMatchResult(MatchResult result) { Debug.Log("Analytics: match result " + result); }
	public void TrackOpenProfile() { Debug.Log("Analytics: open profile"); }
	public void TrackOpenStore() { Debug.Log("Analytics: open store"); }
	public void TrackPlayerGender(string gender) { Debug.Log("Analytics: player gender " + gender); }
	public void TrackPlayerLevelUp(int level) { Debug.Log("Analytics: player level " + level); }
	public void TrackSelectFaction(Faction faction) { Debug.Log("Analytics: select faction " + faction); }
	public void TrackUnlockForge(int forgeIndex) { Debug.Log("Analytics: unlock forge " + forgeIndex); }
	public void TrackWatchVideoReward() { Debug.Log("Analytics: watch video reward"); }
}
