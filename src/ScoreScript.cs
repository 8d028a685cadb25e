/*
 * Keeps kill scores for up to four players in a networked match, shows one score row per player,
 * and ends the game when a row reaches the mode's target. Each client adds rows through the
 * buffered New_player RPC. Player_score and Player_decrease change a row by player id and then
 * reorder the rows on screen. Game_over stops players and bots, sets a win or defeat state for the
 * local player and loads the menu after a delay. A separate ping poll slows or restores time scale
 * for all clients, except in bot matches.
 */
using UnityEngine;
using System.Collections;

public class ScoreScript : Photon.MonoBehaviour {

    /// <summary>
    /// Rows added so far. It is the next free slot in playersScore and pos, and the bound that
    /// every loop stops at, because unused slots stay null.
    /// </summary>
    public int nbr_player = 0;
    private PlayerScoreUIScript[] playersScore;
    public Vector3[] pos;
    public GameObject playerScoreUI;
    public Animator finishAnimation;
    public GameObject joystick_move;
    public GameObject joystick_arrow;
    public GameObject[] allPlayers;
    public bool againstBot;

    public UnityEngine.UI.Text description_game;

    private GameSettingsScript settings;

    /// <summary>
    /// isSlow is set on every client when the slowed speed arrives. masterSlow is set only on the
    /// client whose own ping triggered the slowdown, so only that client restores normal speed.
    /// </summary>
    private bool isSlow = false; //PING HIGH LATENCY
    private bool masterSlow = false;

    private float startTime;

    private GoogleAnalyticsV3 googleAnalytics;

    /// <summary>
    /// Static, so it outlives the instance; Awake resets it so each new match starts open, and
    /// isOver exposes it.
    /// </summary>
    public static bool over = false;

    /// <summary>
    /// Lets Update start only one Check_ping coroutine at a time; the coroutine clears the flag and
    /// sets it back after its wait.
    /// </summary>
    bool checkP = true;

    private GameObject logo_latency;

    void Awake () {
	
		// Four slots, so New_player expects at most four players.
		playersScore = new PlayerScoreUIScript[4];

        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
        // Zeroed per match; Player_score adds to it for kills by the local player.
        settings.countKill = 0;

        if (GameObject.Find("GAv3"))
        {
            googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
        }

        logo_latency = GameObject.Find("icon_latency");
        // Found while still active, because GameObject.Find skips inactive objects, then hidden
        // until GameSpeed shows it.
        logo_latency.SetActive(false);

        over = false;
	}

    void OnEnable()
    {
        // 1vs1 and ranked share LanguageScript string 134; every other mode shows string 135.
        if(GameStateScript.curr_game == GameStateScript.game.ranked || GameStateScript.curr_game == GameStateScript.game.normal1vs1)
        {
            description_game.text = LanguageScript.get_string(134);
        }
        else
        {
            description_game.text = LanguageScript.get_string(135);
        }
    }

    //add new players in the score
	[PunRPC]
	public void New_player(string id, string pseudo){
		GameObject g = Instantiate (playerScoreUI, Vector3.zero, Quaternion.identity)as GameObject;
		g.transform.parent = gameObject.transform;
		g.transform.localScale = new Vector3(1, 1, 1);
		// The join order picks the starting slot: the third player to be added is placed at
		// pos[2].
		g.transform.localPosition = pos [nbr_player];

        PlayerScoreUIScript s = g.GetComponent<PlayerScoreUIScript>();
        // pos holds the row's current slot; Sort_score swaps it together with the row's position.
        s.pos = nbr_player;

		playersScore [nbr_player] = s;
		playersScore [nbr_player].Define_id (id);
		playersScore [nbr_player].Define_pseudo(pseudo);

        nbr_player++;
	}

    //add score at the player
	public void Player_score(string id){

        int count = 0;
        // Kills by the local player count toward the settings totals even after the match is over,
        // because this check comes before the over test.
        if (id == PhotonNetwork.player.ID + "")
        {
            settings.countKill++;
            settings.myPlayersKill++;
        }

        if (!over)
        {
            foreach (PlayerScoreUIScript s in playersScore)
            {
                if (count == nbr_player)
                {
                    break;
                }
                else
                {
                    if (s.id_player == id)
                    {
                        s.Increase_score();


                        // The target is 5 points in 1vs1 and ranked and 10 in ffa; the first row
                        // to reach it sets over and ends the game.
                        if ((s.GetScore() >= 5 && (GameStateScript.curr_game == GameStateScript.game.normal1vs1)
                            || (s.GetScore() >= 5 && GameStateScript.curr_game == GameStateScript.game.ranked)
                            || (s.GetScore() >= 10 && GameStateScript.curr_game == GameStateScript.game.ffa)))
                        {
                            over = true;
                            Game_over(false);
                        }
                    }
                }
                count += 1;
            }

            // Runs after each change unless the match was already over when the call began.
            Sort_score();
        }
	}

    public void Player_decrease(string id)
    {
        // Works like Player_score but has no end check, so a lowered score never ends the match,
        // and it leaves the settings kill totals unchanged.
        int count = 0;
        if (!over)
        {
            foreach (PlayerScoreUIScript s in playersScore)
            {
                if (count == nbr_player)
                {
                    break;
                }
                else
                {
                    if (s.id_player == id)
                    {
                        s.Decrease_score();
                    }
                }
                count += 1;
            }

            Sort_score();
        }
    }

    public bool isOver()
    {
        return over;
    }

	/// <summary>
	/// When forceWin is true the score lookup is skipped and the local player gets the current
	/// mode's win state.
	/// </summary>
	public void Game_over(bool forceWin){
        joystick_move.SetActive(false);
        joystick_arrow.SetActive(false);

        
		int count = 0;

        //animation
        finishAnimation.gameObject.SetActive(true);
        finishAnimation.Play(0);

        // Collected once here; StopBot and StopPlayers both read this array, so it must be filled
        // first.
        allPlayers = GameObject.FindGameObjectsWithTag("Player");

        StopBot();
        StopPlayers();

        // Example: a match that ends 120 s after the level loaded adds 135 s.
        settings.myGameTime += Time.timeSinceLevelLoad + 15;

        if (!forceWin)
        {
		foreach (PlayerScoreUIScript s in playersScore) {
                if (count == nbr_player)
                {
                    break;
                } else {
				    // Only the local player's row decides the result. In an ffa where another
				    // player reaches 10 while the local player has 6, the state becomes
				    // defeat_ffa. In a mode other than the three listed, curr_state is left
				    // unchanged.
				    if (s.id_player == PhotonNetwork.player.ID+""){
					    if(GameStateScript.curr_game == GameStateScript.game.normal1vs1){
						    if(s.GetScore() >= 5 || forceWin){
                                if (WaitingRoomScript.againstBot && googleAnalytics)
                                {
                                   googleAnalytics.LogEvent("Bot", "Game", "Win", 1);
                                }
							    GameStateScript.curr_state = GameStateScript.state.win_1vs1;
						    }else{
                                if (WaitingRoomScript.againstBot && googleAnalytics)
                                {
                                   googleAnalytics.LogEvent("Bot", "Game", "Defeat", 1);
                                }
							    GameStateScript.curr_state = GameStateScript.state.defeat_1vs1;
						    }
					    }

                        if (GameStateScript.curr_game == GameStateScript.game.ffa)
                        {
                            if (s.GetScore() >= 10 || forceWin)
                            {
                                GameStateScript.curr_state = GameStateScript.state.win_ffa_1;
                            }
                            else
                            {
                                GameStateScript.curr_state = GameStateScript.state.defeat_ffa;
                            }
                        }

					    if(GameStateScript.curr_game == GameStateScript.game.ranked){
						    if(s.GetScore() >= 5 || forceWin)
                            {
                                if (WaitingRoomScript.againstBot && googleAnalytics)
                                {
                                   googleAnalytics.LogEvent("Bot", "Game", "Win", 1);
                                }
							    GameStateScript.curr_state = GameStateScript.state.win_ranked;
						    }else{
                                if (WaitingRoomScript.againstBot && googleAnalytics)
                                {
                                   googleAnalytics.LogEvent("Bot", "Game", "Defeat", 1);
                                }
							    GameStateScript.curr_state = GameStateScript.state.defeat_ranked;

						    }
					    }
				    }else{
					    Debug.Log(s.id_player + " // " + this.photonView.ownerId);
				    }
				    count += 1;
			    }
		    }
        }
        else if (GameStateScript.curr_game == GameStateScript.game.normal1vs1)
        {
            GameStateScript.curr_state = GameStateScript.state.win_1vs1;
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            GameStateScript.curr_state = GameStateScript.state.win_ffa_1;
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            GameStateScript.curr_state = GameStateScript.state.win_ranked;
        }

        Debug.Log("END SCORE - " + GameStateScript.curr_state);
		// After four seconds the coroutine loads the menu scene and disconnects from Photon.
		StartCoroutine ("late_change_scene");
	}

	IEnumerator late_change_scene(){
		yield return new WaitForSeconds (4f);
        Application.LoadLevel("menu");
        PhotonNetwork.Disconnect();

	}

	/// <summary>
	/// Gives higher scores the lower pos slots by swapping local positions and pos values; the
	/// order of the array itself never changes. Each swap resets both indexes to 0, so the scan
	/// ends only after a full pass with no swap. Example: A is at pos 0 with 1 point and B is at
	/// pos 1 with 3. At i=0, j=1, B has the higher score while A holds the lower slot, so they
	/// trade places. Equal scores never swap.
	/// </summary>
	void Sort_score(){

		int i = 0;
		int j = 0;

        if (nbr_player < 2)
            return;

		while (i < nbr_player) {
			if (i != j){
				if (playersScore[j].GetScore () > playersScore[i].GetScore ()){
					if(playersScore[i].pos < playersScore[j].pos){
						Vector3 tempPos = playersScore[j].transform.localPosition;
						playersScore[j].transform.localPosition = playersScore[i].transform.localPosition;
						playersScore[i].transform.localPosition = tempPos;

                        int tempIndex = playersScore[i].pos;
                        playersScore[i].pos = playersScore[j].pos;
                        playersScore[j].pos = tempIndex;

                        i = 0;
						j = 0;
					}
				}
			}

			j++;
			if (j == nbr_player){
				j = 0;
				i ++;
			}
		}
	}

    void Start()
    {
    }

    void Update()
    {
        if (checkP)
        {
            if (!againstBot)
                StartCoroutine("Check_ping");
        }
    }

    IEnumerator Check_ping()
    {
        checkP = false;
        yield return new WaitForSeconds(0.2F);
        checkP = true;

        // When the ping is above 220 ms, a client that is not already slowed halves the speed for
        // everyone. The same client restores full speed once its ping is below 220. A ping of
        // exactly 220 changes nothing. Both RPCs are buffered, so clients that join later also
        // receive them.
        int ping = PhotonNetwork.GetPing();
        if (ping > 220 && !isSlow)
        {
            masterSlow = true;
            photonView.RPC("GameSpeed", PhotonTargets.AllBuffered, 0.5f);
        }

        if (ping < 220 && masterSlow)
        {
            masterSlow = false;
            photonView.RPC("GameSpeed", PhotonTargets.AllBuffered, 1f);
        }
    }

    [PunRPC]
    public void GameSpeed(float speed)
    {
        // A value of 0.5 shows the latency icon and applies only if the game is not already
        // slowed. Any other value hides the icon and becomes the time scale.
        if (!isSlow && speed == 0.5f)
        {
            logo_latency.SetActive(true);
            isSlow = true;
            Time.timeScale = speed;
        }
        else if (speed != 0.5f)
        {
            logo_latency.SetActive(false);
            isSlow = false;
            Time.timeScale = speed;
        }
    }

    [PunRPC]
    public void ResetSpeedGame()
    {
        // Resets both flags and the time scale locally; the latency icon keeps its current state.
        masterSlow = false;
        isSlow = false;
        Time.timeScale = 1F;
    }

    void StopPlayers()
    {
        foreach (GameObject p in allPlayers)
        {
            if (p.GetComponent<PlayerController>() && p.GetComponent<PlayerController>().enabled)
            {
                p.GetComponent<PlayerController>().Stop_player_move();
            }
        }
    }

    void StopBot()
    {
        foreach (GameObject p in allPlayers)
        {
            // A bot is stopped by disabling its BotScript component.
            if (p.GetComponent<BotScript>() && p.GetComponent<BotScript>().enabled)
            {
                p.GetComponent<BotScript>().enabled = false;
            }
        }
    }
}
