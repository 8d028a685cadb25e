using UnityEngine;

/// <summary>
/// What is played and how the last match ended. Play and Join_friends start a match from the menu;
/// when the menu starts again, the result that ScoreScript left is settled once.
/// </summary>
public class GameStateScript : MonoBehaviour
{
    // normal1vs1 is the duel under the name ScoreScript checks.
    public enum game { duel, ffa, ranked, friends, tutorial, normal1vs1 = duel }

    public enum state { none, tutorial, win_1vs1, defeat_1vs1, win_ffa_1, defeat_ffa, win_ranked, defeat_ranked }

    public static game curr_game;
    public static state curr_state;

    // Empty: a friends' room is created; else the key of the room to join.
    public static string game_key = string.Empty;

    public AdmobManagerScript admobManager;
    public GameObject panel_rate;

    private GameSettingsScript settings;

    void Awake()
    {
        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
    }

    void Start()
    {
        if (curr_state != state.none && curr_state != state.tutorial)
        {
            Settle(curr_state);
            curr_state = state.none;
        }
    }

    /// <summary>
    /// Every result counts a game; the 5th, 10th and 30th open the rate prompt until Rate or No sets
    /// no_rate. A ranked win gives back the 20 points WaitingRoomScript took when
    /// the match began, plus the Elo gain against the last enemy's rating; a defeat leaves them taken.
    /// </summary>
    void Settle(state result)
    {
        admobManager.ShowAds();

        int games = settings.getNbrGames();
        if (PlayerPrefs.GetInt("no_rate", 0) == 0 && (games == 5 || games == 10 || games == 30))
        {
            PlayerPrefs.SetInt("Propos_rate" + games, 1);
            panel_rate.SetActive(true);
        }

        if (settings.myArena)
        {
            if (result == state.win_1vs1)
                settings.myWinArena += 1;
            if (result == state.defeat_1vs1)
                settings.myDefeatArena += 1;
        }

        if (result == state.win_ranked)
        {
            settings.myRankedWin = settings.SaveRankedWin + 1;

            float rating = settings.myRating + 20;
            settings.myRating = (int)(rating + CalculEloScript.K_value(rating) * (1f - CalculEloScript.Estimation(rating, settings.myLastEnemy)));
        }
    }

    public void Play(string mode)
    {
        curr_game = (game)System.Enum.Parse(typeof(game), mode);
        game_key = string.Empty;

        if (curr_game == game.tutorial)
        {
            curr_state = state.tutorial;
            Application.LoadLevel("tutorial");
        }
        else
        {
            curr_state = state.none;
            Application.LoadLevel("waiting");
        }
    }

    /// <summary>The name typed in the menu, as its input field passes it at the end of the edit.</summary>
    public void SavePseudo(string pseudo)
    {
        PlayerPrefs.SetString("pseudo", pseudo);
    }

    public void Join_friends(string key)
    {
        game_key = key;
        curr_game = game.friends;
        curr_state = state.none;
        Application.LoadLevel("waiting");
    }
}
