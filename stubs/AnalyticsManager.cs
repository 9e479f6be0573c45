// Stand-in for the analytics services: sends nothing, prints each event.
using UnityEngine;

public static class AnalyticsManager
{
	public static void SetAppLaunchFirst()
	{
		Debug.Log("Analytics: first launch");
	}

	public static void MixPanelInitPlayerDatas()
	{
		Debug.Log("Analytics: player data");
	}

	public static void LogNbPartiesTenjin(int count)
	{
		Debug.Log("Analytics: games " + count);
	}

	public static void LogGameStart(int count)
	{
		Debug.Log("Analytics: game start " + count);
	}

	public static void LogInterstitial()
	{
		Debug.Log("Analytics: interstitial");
	}

	public static void LogChallenge(string id, bool success)
	{
		Debug.Log("Analytics: challenge " + id + (success ? " success" : " failed"));
	}

	public static void LogRewardedVideoTrySkin()
	{
		Debug.Log("Analytics: rewarded video try skin");
	}

	public static void LogRewardedVideoContinue()
	{
		Debug.Log("Analytics: rewarded video continue");
	}
}
