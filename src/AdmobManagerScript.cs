/*
 * Counts each call as a played game in the shared settings and asks the persistent ad object to
 * show an ad when the settings then report an even game count.
 */
using UnityEngine;

public class AdmobManagerScript : MonoBehaviour
{
	private GameSettingsScript settings = null;
	AdsScript adScripts;
	// Use this for initialization
	void Awake ()
	{
		settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
		adScripts = GameObject.Find ("Admob").GetComponent<AdsScript> ();
	}
	// Use this for initialization
	void Start ()
	{
	}

	void Update ()
	{
	}

	public void ShowAds()
	{
		// Repeats the Awake lookup if it left the reference null.
		if(settings == null)
		{
			settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
		}
		settings.myPlayGame += 1;
		if((settings.getNbrGames()%2) == 0)
		{
			adScripts.ShowAds ();
		}
	}
}
