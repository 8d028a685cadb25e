/*
 * Shows a seven-step daily login reward. When the panel is enabled after both tutorial flags are
 * set, it asks a server for the current day number. If that day has not been rewarded yet, it
 * opens the panel and moves a highlight onto the next step. Collect pays that step, advances the
 * streak and stores the server day, so the panel stays closed until the number changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PanelDailyRewardScript : MonoBehaviour 
{
    public Text[] day_text;
    public GameObject all;

    public Transform select;

    /// <summary>
    /// Streak position from 0 to 6, persisted under lastDayRewarded; it picks both the reward paid
    /// and the highlighted slot.
    /// </summary>
    private int lastDayRewarded;

    public static int curr_day;

    private GameSettingsScript settings;
    private int saveDay;

    private GoogleAnalyticsV3 googleAnalytics;

    private void Awake() {
	    for (int i = 0; i < day_text.Length; i++) {
	        day_text[i].text = LanguageScript.get_string(131) + " " + (i + 1);
	    }

	    if (GameObject.Find("GAv3")) {
	        googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
	    }

        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
        lastDayRewarded = PlayerPrefs.GetInt("lastDayRewarded", 0);
    }

    public void OnEnable() {
        if (PlayerPrefs.GetInt("tutorial_fk", 0) == 1 && PlayerPrefs.GetInt("tutorial_kub", 0) == 1) {
            CheckDay();
        }
    }

    public void CheckDay() {
        WWW www = new WWW("http://zenvatragames.com/getDay.php");
        StartCoroutine(Active_time(www));
    }

    IEnumerator Active_time(WWW w) {
        yield return w;

        int day = -1;
        curr_day = day;

        // Only a reply that is a number goes on; an empty one or an error page is ignored.
        if (int.TryParse(w.text, out day)) {
            // A stored day of 0 means nothing has been collected yet, so the panel opens
            // regardless of the reply.
            if (day != PlayerPrefs.GetInt("day_reward", 0) || PlayerPrefs.GetInt("day_reward", 0) == 0) {
                all.SetActive(true);

                // A consecutive day keeps the streak. With 41 stored, a reply of 42 continues it,
                // while 44 resets it to step 0.
                if (day - 1 == PlayerPrefs.GetInt("day_reward", 0) || day == 0)
                    Define_Select();
                else {
                    PlayerPrefs.SetInt("lastDayRewarded", 0);
                    lastDayRewarded = 0;

                    Define_Select();
                }

                // Held until Collect writes it, so only a collected reward marks the day as done.
                saveDay = day;
            }
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    public void Collect() {
        if (lastDayRewarded == 0)
            settings.myGold += 10;
        else if (lastDayRewarded == 1)
            settings.myGold += 20;
        else if (lastDayRewarded == 2)
            settings.myGold += 30;
        else if (lastDayRewarded == 3)
            settings.myGold += 40;
        else if (lastDayRewarded == 4)
            settings.myGold += 50;
        else if (lastDayRewarded == 5)
            settings.myGold += 60;
        else if (lastDayRewarded == 6)
            settings.myChest += 1;

        if (googleAnalytics != null)
            googleAnalytics.LogEvent("Daily Reward", "" + lastDayRewarded, "1", 1);

        // Wraps after the chest step, so step 6 is followed by step 0 on the next collection.
        lastDayRewarded += 1;

        if (lastDayRewarded >= 7)
            lastDayRewarded = 0;

        PlayerPrefs.SetInt("day_reward", saveDay);
        PlayerPrefs.SetInt("lastDayRewarded", lastDayRewarded);

        all.SetActive(false);
    }

    /// <summary>
    /// The highlight x position is -240 + 80 × step, giving seven slots from -240 to 240; for
    /// example, step 3 sits at 0.
    /// </summary>
    private void Define_Select() {
        if (lastDayRewarded == 0) {
            select.localPosition = new Vector3(-240.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 1) {
            select.localPosition = new Vector3(-160.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 2) {
            select.localPosition = new Vector3(-80.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 3) {
            select.localPosition = new Vector3(0.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 4) {
            select.localPosition = new Vector3(80.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 5) {
            select.localPosition = new Vector3(160.0f, -2.5f, 0.0f);
        }
        else if (lastDayRewarded == 6) {
            select.localPosition = new Vector3(240.0f, -2.5f, 0.0f);
        }
    }
}
