// Stand-in for the ad network: shows no ad, prints what it would do. An interstitial is ready
// after a fetch, until one is shown.
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public static AdManager instance;

	bool interstitialReady;

	void Awake()
	{
		instance = this;
	}

	public void ShowBanner()
	{
		Debug.Log("Ads: banner");
	}

	public void FetchInterstitials()
	{
		interstitialReady = true;
		Debug.Log("Ads: interstitials fetched");
	}

	public bool HasIntersitialReady()
	{
		return interstitialReady;
	}

	public void ShowInterstitial()
	{
		interstitialReady = false;
		Debug.Log("Ads: interstitial");
	}

	public void FetchVideos()
	{
		Debug.Log("Ads: videos fetched");
	}

	public void ShowRewardedVideo()
	{
		Debug.Log("Ads: rewarded video");
	}
}
