/*
 * Builds the ranked-mode panel from the rating and ranked win count stored on the shared
 * GameSettingsScript. Start places the rating in one of six cup tiers (below 1600, 1700, 1800,
 * 2000, 2200, or above), highlights that tier's reward tab, shows the matching cup and contour
 * sprites and reports the rating to the platform leaderboard. CheckRankUp compares the tier with
 * the cup saved last time to show a promotion banner, then saves the new cup. DefineSlider caps
 * wins at 10, pays any milestone reward not yet paid for the stored reward day, and hides the
 * markers of milestones already reached.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PanelRankedScript : MonoBehaviour 
{
    public enum cup
    {
        wood,
        rock,
        bronze,
        silver,
        gold,
        diamond
    }

    /// <summary>
    /// Index 0 is the unselected tab color and index 1 the selected one, as used by unSelectAll and
    /// SelectCup.
    /// </summary>
    public Color[] colorButton;
    /// <summary>
    /// One entry per tier in the order wood, rock, bronze, silver, gold, diamond; SelectCup indexes
    /// this array and allRewards from 0 to 5 in that order.
    /// </summary>
    public Image[] backgroundCup;
    public GameObject[] allRewards;

    public Text ratingUI;

    /// <summary>
    /// Promotion banner, shown by showRankUp and closed by HideRankUp.
    /// </summary>
    public GameObject promotedGo;
    public Image cup_image;
    public Image myCup;
    public Image myContour;

    /// <summary>
    /// One slider per tier, indexed by posRank; only the slider of the player's current tier is
    /// set.
    /// </summary>
    public Slider[] allSlider;
    public Text UIWins;

    /// <summary>
    /// A single popup shared by every milestone reward; each payout overwrites its image and count.
    /// </summary>
    public GameObject rewardsGo;
    public Text UINbrReward;
    public Image UIImageReward;

    /// <summary>
    /// Four markers per tier, at index posRank × 4 plus the milestone slot (0 for 2 wins, 1 for 3,
    /// 2 for 5, 3 for 10).
    /// </summary>
    public GameObject[] allRewardsUI;

    private GameSettingsScript settings;


    private void Awake() {
        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
    }

    // Use this for initialization
    void Start () 
    {
        // Ratings are compared against strict upper bounds, so exactly 1600 already counts as rock
        // and exactly 2200 as diamond.
        ratingUI.text = settings.myRating + string.Empty;

        // Tier index from 0 to 5 passed on to DefineSlider; each branch sets it to match the cup
        // it selects.
        int posRank = 0;

        if (settings.myRating < 1600) {
            SelectCup("wood");

            myCup.sprite = Resources.Load<Sprite>("cup_wood");
            myContour.sprite = Resources.Load<Sprite>("contour_wood");
            posRank = 0;
        }
        else if (settings.myRating < 1700) {
            SelectCup("rock");

            myCup.sprite = Resources.Load<Sprite>("cup_rock");
            myContour.sprite = Resources.Load<Sprite>("contour_rock");
            posRank = 1;
        }
        else if (settings.myRating < 1800) {
            SelectCup("bronze");

            myCup.sprite = Resources.Load<Sprite>("cup_bronze");
            myContour.sprite = Resources.Load<Sprite>("contour_bronze");
            posRank = 2;
        }
        else if (settings.myRating < 2000) {
            SelectCup("silver");

            myCup.sprite = Resources.Load<Sprite>("cup_silver");
            myContour.sprite = Resources.Load<Sprite>("contour_silver");
            posRank = 3;
        }
        else if (settings.myRating < 2200) {
            SelectCup("gold");

            myCup.sprite = Resources.Load<Sprite>("cup_gold");
            myContour.sprite = Resources.Load<Sprite>("contour_gold");
            posRank = 4;
        }
        else {
            SelectCup("diamond");

            myCup.sprite = Resources.Load<Sprite>("cup_diamond");
            myContour.sprite = Resources.Load<Sprite>("contour_diamond");
            posRank = 5;
        }

        // CheckRankUp reads settings.myCup before overwriting it, so a promotion is detected
        // against the cup saved on the previous visit. DefineSlider then uses the tier found here.
        CheckRankUp();
        DefineSlider(posRank);

        // Saving the high score.
        Social.ReportScore(settings.myRating, "LEADERBOARD_ID_PLACEHOLDER", (bool success) => {
            return;
        });
	}

    /// <summary>
    /// When acceptConnectGPS is 0, the leaderboard opens directly. Otherwise this tap only signs
    /// in; a successful sign-in clears the flag so the next tap opens the leaderboard, and a failed
    /// one leaves the flag as it was.
    /// </summary>
    public void ShowLeaderBoard() {
        if (PlayerPrefs.GetInt("acceptConnectGPS", 0) == 0) {
            Social.ShowLeaderboardUI();
        }
        else {
            Social.localUser.Authenticate((bool success) => {
                if (success) {
                    PlayerPrefs.SetInt("acceptConnectGPS", 0);
                }
                else {
                }
            });
        }
    }

    /// <summary>
    /// At most one promotion is shown per visit, chosen by the saved cup. A saved wood cup with
    /// rating 1750 shows the rock banner, and the block below then saves bronze. A rating drop
    /// shows nothing but still saves the lower cup.
    /// </summary>
    private void CheckRankUp() {
        // WOOD TO ROCK
        if (settings.myRating >= 1600 && settings.myCup == "wood") {
            showRankUp("rock");
        }

        // ROCK TO BRONZE
        else if (settings.myRating >= 1700 && settings.myCup == "rock") {
            showRankUp("bronze");
        }
        // BRONZE TO SILVER
        else if (settings.myRating >= 1800 && settings.myCup == "bronze") {
            showRankUp("silver");
        }
        // SILVER TO GOLD
        else if (settings.myRating >= 2000 && settings.myCup == "silver") {
            showRankUp("gold");
        }
        // GOLD TO DIAMOND
        else if (settings.myRating >= 2200 && settings.myCup == "gold") {
            showRankUp("diamond");
        }

        // Save the new rank

        if (settings.myRating < 1600) {
            settings.myCup = "wood";
        }
        else if (settings.myRating < 1700) {
            settings.myCup = "rock";
        }
        else if (settings.myRating < 1800) {
            settings.myCup = "bronze";
        }
        else if (settings.myRating < 2000) {
            settings.myCup = "silver";
        }
        else if (settings.myRating < 2200) {
            settings.myCup = "gold";
        }
        else {
            settings.myCup = "diamond";
        }
    }

    /// <summary>
    /// Loads the promoted cup's sprite from Resources by its cup_ name, then shows the banner.
    /// </summary>
    private void showRankUp(string newRank) {
        if (newRank == "rock")
            cup_image.sprite = Resources.Load<Sprite>("cup_rock");
        if (newRank == "bronze")
            cup_image.sprite = Resources.Load<Sprite>("cup_bronze");
        if (newRank == "silver")
            cup_image.sprite = Resources.Load<Sprite>("cup_silver");
        if (newRank == "gold")
            cup_image.sprite = Resources.Load<Sprite>("cup_gold");
        if (newRank == "diamond")
            cup_image.sprite = Resources.Load<Sprite>("cup_diamond");

        promotedGo.SetActive(true);
    }

    public void HideRankUp() {
        promotedGo.SetActive(false);
    }

	// Update is called once per frame
	void Update () 
    {
        
	}

    /// <summary>
    /// Resets every tab first, so afterwards only the named tier is highlighted and its reward list
    /// shown; a name outside the six tiers leaves every tab unselected.
    /// </summary>
    public void SelectCup(string name) {
        unSelectAll();


        if (name == "wood") {
            allRewards[0].SetActive(true);

            backgroundCup[0].color = colorButton[1];
        }
        else if (name == "rock") {
            allRewards[1].SetActive(true);

            backgroundCup[1].color = colorButton[1];
        }
        else if (name == "bronze") {
            allRewards[2].SetActive(true);

            backgroundCup[2].color = colorButton[1];
        }
        else if (name == "silver") {
            allRewards[3].SetActive(true);

            backgroundCup[3].color = colorButton[1];
        }
        else if (name == "gold") {
            allRewards[4].SetActive(true);

            backgroundCup[4].color = colorButton[1];
        }
        else if (name == "diamond") {
            allRewards[5].SetActive(true);

            backgroundCup[5].color = colorButton[1];
        }
    }

    private void DefineSlider(int posRank) {
        // Wins are capped at the last milestone, so 13 wins show 10 and set the slider value to
        // 10.
        int wins = settings.myRankedWin;
        if (wins > 10)
            wins = 10;

        UIWins.text = string.Empty + wins;

        allSlider[posRank].value = wins;

        // Rewards are granted before the collected markers are hidden, and both steps use the
        // capped count.
        DefineRewards(posRank, wins);
        HideRewardsCollected(posRank, wins);
    }

    private void DefineRewards(int posRank, int win) {
        // Milestones are keyed to the day number stored by the daily reward panel, so each one
        // pays at most once per stored day. The -1 default lets the first payout happen even when
        // that stored number is 0.
        int day = PlayerPrefs.GetInt("day_reward", 0);

        // The 2-win milestone pays whenever wins are 2 or more, while the 3, 5 and 10 checks need
        // the capped count to equal the milestone. Several can pay in one call: 10 wins on a fresh
        // day pays both the 2-win and 10-win rewards, and both are credited even though the popup
        // ends up showing only the last one.
        if (win >= 2 && ObscuredPrefs.GetInt("ranked_2", -1) != day) {
            ObscuredPrefs.SetInt("ranked_2", day);
            RewardsPlayer(posRank, 2);
        }
        if (win == 3 && ObscuredPrefs.GetInt("ranked_3", -1) != day) {
            ObscuredPrefs.SetInt("ranked_3", day);
            RewardsPlayer(posRank, win);
        }
        if (win == 5 && ObscuredPrefs.GetInt("ranked_5", -1) != day) {
            ObscuredPrefs.SetInt("ranked_5", day);
            RewardsPlayer(posRank, win);
        }
        if (win == 10 && ObscuredPrefs.GetInt("ranked_10", -1) != day) {
            ObscuredPrefs.SetInt("ranked_10", day);
            RewardsPlayer(posRank, win);
        }
    }

    /// <summary>
    /// Reward table by tier and milestone: gold for 2, 3 and 5 wins and chests for 10. Diamond
    /// gives a diamond chest already at 5 wins and five chests at 10. Only the wood tier adds to
    /// myChest and shows its count without a plus sign; higher tiers add to myNewChest.
    /// </summary>
    private void RewardsPlayer(int posRank, int win) {
        if (posRank == 0) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = string.Empty + 5;

                settings.myGold += 5;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = string.Empty + 10;

                settings.myGold += 10;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = string.Empty + 30;

                settings.myGold += 30;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("chest_inapp_icon");
                UINbrReward.text = string.Empty + 1;

                settings.myChest += 1;
                rewardsGo.SetActive(true);
            }
        }
        if (posRank == 1) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 5;

                settings.myGold += 5;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 10;

                settings.myGold += 10;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 30;

                settings.myGold += 30;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 1;

                settings.myNewChest += 1;
                rewardsGo.SetActive(true);
            }
        }
        if (posRank == 2) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 10;

                settings.myGold += 10;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 20;

                settings.myGold += 20;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 50;

                settings.myGold += 50;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 1;

                settings.myNewChest += 1;
                rewardsGo.SetActive(true);
            }
        }
        if (posRank == 3) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 20;

                settings.myGold += 20;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 30;

                settings.myGold += 30;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 60;

                settings.myGold += 60;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 1;

                settings.myNewChest += 1;
                rewardsGo.SetActive(true);
            }
        }
        if (posRank == 4) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 30;

                settings.myGold += 30;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 60;

                settings.myGold += 60;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 100;

                settings.myGold += 100;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 3;

                settings.myNewChest += 3;
                rewardsGo.SetActive(true);
            }
        }
        if (posRank == 5) {
            if (win == 2) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 50;

                settings.myGold += 50;
                rewardsGo.SetActive(true);
            }
            else if (win == 3) {
                UIImageReward.sprite = Resources.Load<Sprite>("gold_stack");
                UINbrReward.text = "+" + 100;

                settings.myGold += 100;
                rewardsGo.SetActive(true);
            }
            if (win == 5) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 1;

                settings.myNewChest += 1;
                rewardsGo.SetActive(true);
            }
            if (win == 10) {
                UIImageReward.sprite = Resources.Load<Sprite>("icon_diamondChest");
                UINbrReward.text = "+" + 5;

                settings.myNewChest += 5;
                rewardsGo.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the marker for each milestone already reached; for example, posRank 2 with 5 wins
    /// hides markers 8, 9 and 10 and leaves 11 visible.
    /// </summary>
    private void HideRewardsCollected(int posRank, int wins) {
        if (posRank == 0) {
            if (wins >= 2) {
                allRewardsUI[0].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[1].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[2].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[3].SetActive(false);
            }
        }
        if (posRank == 1) {
            if (wins >= 2) {
                allRewardsUI[4].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[5].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[6].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[7].SetActive(false);
            }
        }
        if (posRank == 2) {
            if (wins >= 2) {
                allRewardsUI[8].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[9].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[10].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[11].SetActive(false);
            }
        }
        if (posRank == 3) {
            if (wins >= 2) {
                allRewardsUI[12].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[13].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[14].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[15].SetActive(false);
            }
        }
        if (posRank == 4) {
            if (wins >= 2) {
                allRewardsUI[16].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[17].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[18].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[19].SetActive(false);
            }
        }
        if (posRank == 5) {
            if (wins >= 2) {
                allRewardsUI[20].SetActive(false);
            }
            if (wins >= 3) {
                allRewardsUI[21].SetActive(false);
            }
            if (wins >= 5) {
                allRewardsUI[22].SetActive(false);
            }
            if (wins >= 10) {
                allRewardsUI[23].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets every tab to the unselected color and hides every reward list, so SelectCup starts from
    /// a blank state.
    /// </summary>
    private void unSelectAll() {
        foreach (Image image in backgroundCup) {
            image.color = colorButton[0];
        }

        foreach (GameObject go in allRewards)
            go.SetActive(false);
    }

    /// <summary>
    /// Closes the reward popup opened by RewardsPlayer.
    /// </summary>
    public void CloseRewards() {
        rewardsGo.SetActive(false);
    }
}
