/*
 * Handles the answers to an app-rating prompt, logging each choice to analytics before hiding the
 * panel.
 */
using UnityEngine;

public class PanelRateScript : MonoBehaviour 
{
	private GoogleAnalyticsV3 googleAnalytics;

	void Awake()
	{
		googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
	}

	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

	/// <summary>
	/// Unlike Rate and No, leaves no_rate unset.
	/// </summary>
	public void Later()
	{
		googleAnalytics.LogEvent("Rate", "Panel", "Later", 1);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The event label records which prompt was shown, checking Propos_rate30 before Propos_rate10
	/// and defaulting to Rate_5. The no_rate flag is saved before the store page opens.
	/// </summary>
	public void Rate()
	{
		if (PlayerPrefs.GetInt("Propos_rate30", 0) == 1)
			googleAnalytics.LogEvent("Rate", "Panel", "Rate_30", 1);
		else if (PlayerPrefs.GetInt("Propos_rate10", 0) == 1)
			googleAnalytics.LogEvent("Rate", "Panel", "Rate_10", 1);
		else
			googleAnalytics.LogEvent("Rate", "Panel", "Rate_5", 1);

		PlayerPrefs.SetInt("no_rate", 1);

		gameObject.SetActive(false);
		Application.OpenURL(GameSettingsScript.google_play_link);
	}

	public void No()
	{
		PlayerPrefs.SetInt("no_rate", 1);
		googleAnalytics.LogEvent("Rate", "Panel", "No", 1);
		gameObject.SetActive(false);
	}
}
