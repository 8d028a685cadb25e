/*
 * Drives the arena menu panel. Each time the panel is enabled, it refreshes the gold-per-win
 * labels and the win and defeat counters held on the shared GameSettingsScript, then shows either
 * the entry offer or the play button. Entry is bought with 150 gold through Pay_arena or granted
 * by Valid_arena; both set the arena flag and rerun the same check. Once a run reaches 10 wins or
 * 3 defeats, that check pays out rewards, resets the counters and falls back to the entry offer.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelArenaScript : MonoBehaviour 
{
	public MenuSoundsScript menuSounds;
	public GameObject rewards_go, participate_go;

    public GameObject play_button_go, participate_button_go;

	public Text ui_victory, ui_defeat;
	public ParticleSystem finish_arena;
	/// <summary>
	/// Six reward labels, where index i shows the gold paid for i+1 wins: 1 win shows 10 and 6 wins
	/// show 100. All values are doubled while the bonus is active.
	/// </summary>
	public Text[] all_gold;
	public Text ui_gold, ui_chest;
    public Text price_arena;

	public GoogleAnalyticsV3 googleAnalytics;

    public ShopScript shopScript;

    /// <summary>
    /// Looked up by name in Awake, so a GameSettings object must exist in the scene before this
    /// panel wakes.
    /// </summary>
    private GameSettingsScript settings;

    
    private void Awake() {
        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
    }

    
    private void OnEnable() {
        Check_Gold();
        Check_Arena();
    }

    
    /// <summary>
    /// Base values are written first and all six are overwritten when CheckBonusScript.bonus is
    /// set, so each call leaves the labels matching the current bonus state.
    /// </summary>
    private void Check_Gold() {
        all_gold[0].text = "10";
        all_gold[1].text = "20";
        all_gold[2].text = "30";
        all_gold[3].text = "40";
        all_gold[4].text = "50";
        all_gold[5].text = "100";

        if (CheckBonusScript.bonus) {
            all_gold[0].text = "20";
            all_gold[1].text = "40";
            all_gold[2].text = "60";
            all_gold[3].text = "80";
            all_gold[4].text = "100";
            all_gold[5].text = "200";
        }
    }

    
    private void Check_Arena() {
        ui_victory.text = settings.myWinArena + "/10";
        ui_defeat.text = settings.myDefeatArena + "/3";

        if (settings.myArena) {
            // Finishing condition for a run. Rewards are computed before the counters are zeroed
            // because Define_rewards reads myWinArena.
            if (settings.myWinArena >= 10 || settings.myDefeatArena >= 3) {
                Define_rewards();
                rewards_go.SetActive(true);
                finish_arena.Play();

                settings.myWinArena = 0;
                settings.myDefeatArena = 0;
                settings.myArena = false;
				
				// The second pass sees myArena false and drops into the else branch, so the
				// participate offer and button come back alongside the rewards panel.
				Check_Arena();
            }
            else {
                participate_button_go.SetActive(false);
                play_button_go.SetActive(true);
            }
        }
        else {
            Show_participate();

            participate_button_go.SetActive(true);
            play_button_go.SetActive(false);
        }
    }

    
	public void Pay_arena() {
        // Below 150 gold nothing happens: no charge, no sound and no analytics event.
        if (settings.myGold >= 150) {
            settings.myGold -= 150;

            settings.myArena = true;
            Hide_participate();

            AudioSource.PlayClipAtPoint(menuSounds.sounds[4], Vector3.zero, 0.5f);
			Check_Arena();

			googleAnalytics.LogEvent("Buy", "Arena", "Gold", 150);
        }
    }

    /// <summary>
    /// Enters the arena without charging gold and logs the entry as an in-app purchase with value
    /// 0.
    /// </summary>
    public void Valid_arena()
    {
        settings.myArena = true;
        Hide_participate();

        AudioSource.PlayClipAtPoint(menuSounds.sounds[4], Vector3.zero, 0.5f);
        Check_Arena();

        googleAnalytics.LogEvent("Buy", "Arena", "Inapp", 0);
    }
    
    public void Hide_rewards() {
        rewards_go.SetActive(false);
    }

    
    public void Show_participate() {
        participate_go.SetActive(true);
    }

    
    public void Hide_participate() {
        participate_go.SetActive(false);
    }

    public void Pay_realMoney_arena()
    {
        shopScript.BuyArena();
    }

    
    /// <summary>
    /// Maps the win count at the end of a run to gold and chests. For example, 9 wins give 250 gold
    /// and 2 chests, or 500 gold with the bonus, while 0 or 1 win gives 10 gold and 1 chest. The
    /// amounts are credited to settings and shown as +N.
    /// </summary>
    public void Define_rewards() {
        int gold = 0, chest = 0;

        if (settings.myWinArena <= 1) {
            gold = 10;
            chest = 1;
        }
        else if (settings.myWinArena == 2) {
            gold = 20;
            chest = 1;
        }
        else if (settings.myWinArena == 3) {
            gold = 30;
            chest = 1;
        }
        else if (settings.myWinArena == 4) {
            gold = 40;
            chest = 1;
        }
        else if (settings.myWinArena == 5) {
            gold = 50;
            chest = 1;
        }
        else if (settings.myWinArena == 6) {
            gold = 100;
            chest = 1;
        }
        else if (settings.myWinArena == 7) {
            gold = 150;
            chest = 1;
        }
        else if (settings.myWinArena == 8) {
            gold = 200;
            chest = 1;
        }
        else if (settings.myWinArena == 9) {
            gold = 250;
            chest = 2;
        }
        else if (settings.myWinArena >= 10) {
            gold = 300;
            chest = 3;
        }

        if (CheckBonusScript.bonus)
            gold *= 2;

        ui_gold.text = "+" + gold;
        ui_chest.text = "+" + chest;
        settings.myGold += gold;
        settings.myChest += chest;
    }
}
