/*
 * Keeps one ad object across scene loads, initialises Unity Ads on start and shows an ad only when
 * one is ready, otherwise doing nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsScript : MonoBehaviour
{
	public  bool showed = true;
	/// <summary>
	/// Static, so the first instance's Awake claims it and every later copy destroys itself.
	/// </summary>
	private static bool exist = false;
	
	void Awake() 
	{
		if (!exist)
		{
			exist = true;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
	}
	public void RequestInterstitial()
	{
	}

	public void ShowAds()
	{
		if (Advertisement.IsReady())
		{
			Advertisement.Show();
		}
	}

}
