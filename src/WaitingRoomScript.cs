/*
 * Takes one client from connecting to the Photon network, through matchmaking, to the start of a
 * match, and then sets up the match scene. Start connects, or makes an offline room for the
 * tutorial. OnJoinedLobby checks the ping, and JoinRoom picks a room by game mode;
 * OnPhotonRandomJoinFailed creates a matching room when none is found. When the room is full, the
 * friends host launches, or the bot timer runs out, GameReady runs on every client through an RPC
 * and load_level loads the match scene. OnLevelWasLoaded then has non-master clients report ready,
 * and the master's CheckReady picks a map through mapSelected, which shows loading cards and
 * spawns the player. The object survives scene loads, so the static flags, count_player and the
 * ready flags carry state across these steps.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections;
using System;
using UnityEngine.UI;

public class WaitingRoomScript : Photon.MonoBehaviour
{

    /// <summary>
    /// The three-sample average in AveragePingChecker must be strictly below this before a room is
    /// joined; otherwise the ping panel is shown.
    /// </summary>
    public int max_ping = 150;
    /// <summary>
    /// Seconds LaunchBot waits before starting a bot match. LaunchBot overwrites it from the
    /// player's level, so the value set here is replaced whenever the timer runs.
    /// </summary>
    public int timeWaitBOT = 90;

    /// <summary>
    /// The state is waiting until the match scene loads, loading from OnLevelWasLoaded until a map
    /// is chosen, and game once mapSelected runs. OnPhotonPlayerDisconnected uses it to choose
    /// between forceWin and an immediate game over.
    /// </summary>
    public enum state
    {
        waiting,
        loading,
        game
    }

    public GameObject playerArrow;

    public state curr_state;

    /// <summary>
    /// The room size as this client knows it, starting at 1 for the local player. Only the master
    /// raises it, and only in ffa and friends; nbr_player copies the master's value to all clients,
    /// and each disconnect lowers it by one.
    /// </summary>
    int count_player = 1;

    public GameObject panel_ping;
    public GameObject panel_connection_issue;
    public Text text_ping;

    //sound
    public AudioClip sound_newplayer;

    /// <summary>
    /// Static so that it survives the scene load into the match. OnLevelWasLoaded, CheckReady,
    /// Wait_load_stuff, wait_loading_level and Add_player all read it.
    /// </summary>
    public static bool againstBot = false;
    /// <summary>
    /// Set only by LaunchBotPlayer, when the player picks the bot, as opposed to the timer in
    /// LaunchBot.
    /// </summary>
    public static bool volonteerBot;
    /// <summary>
    /// When set, OnJoinedLobby joins a room without the ping check.
    /// </summary>
    public bool area51;

    private ScoreScript score;
    /// <summary>
    /// Keeps a single instance across scene loads. OnLevelWasLoaded clears it at build index 1 so
    /// that a later instance can take over.
    /// </summary>
    private static bool exist;
    private GoogleAnalyticsV3 googleAnalytics;
    private GameObject canvasVersus;
    private GameObject canvasFfa;
    private GameObject waitLoading;
    private PlayerSkinLoadingScript player_a;
    private PlayerSkinLoadingScript player_b;
    private PlayerSkinLoadingScript player_c;
    private PlayerSkinLoadingScript player_d;
    private GameObject joystick;
    private Transform[] respawns;

    private GameObject[] levels;
    private bool ready_p1;
    /// <summary>
    /// ready_p2 to ready_p4 are set through buffered RPCs by clients 2 to 4 once their match scene
    /// has loaded. The master's CheckReady waits on them.
    /// </summary>
    private bool ready_p2;
    private bool ready_p3;
    private bool ready_p4;
    /// <summary>
    /// Guards CheckReady so that mapSelected is sent only once, even when several CheckReady chains
    /// run at the same time.
    /// </summary>
    private bool startGame;
    private BoxGeneratorScript boxGenerator;
    /// <summary>
    /// Counts CheckReady rounds, which are 0.5 s apart. At 20 rounds the map is chosen even if not
    /// every client has reported ready.
    /// </summary>
    private int count_wait;
    /// <summary>
    /// Set when a player leaves during loading and only one remains. wait_loading_level then ends
    /// the match as a win.
    /// </summary>
    private bool forceWin;
    private GameSettingsScript settings;
    private int ping;
    private WaitingCanvasScript waitingCanvas;

    //ranked
    private Image ui_ranked_player_1;
    private Image ui_ranked_player_2;
    private Image ui_ranked_player_3;
    private Image ui_ranked_player_4;
    //

    private GameObject panel_deco;
    private BotGeneratorScript botGenerator;

    void Awake()
    {
        // A second copy destroys itself. The lines after the else still run in that copy, so the
        // static flags are reset either way.
        if (!exist)
        {
            exist = true;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);

        // These flags are static and outlive scenes, so a value left over from an earlier match
        // must be cleared here.
        againstBot = false;
        volonteerBot = false;

        if (GameObject.Find("GAv3"))
            googleAnalytics = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();

        curr_state = state.waiting;

        settings = GameObject.Find("GameSettings").GetComponent<GameSettingsScript>();
    }

    void Start()
    {
        // The game version string is passed when connecting, so the server keeps clients with
        // different versions apart.
        if (GameStateScript.curr_state != GameStateScript.state.tutorial)
        {
            PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
            PhotonNetwork.sendRate = 30;
            PhotonNetwork.sendRateOnSerialize = 30;
            PhotonNetwork.ConnectUsingSettings(string.Empty + GameSettingsScript.game_version);
        }
        if (GameStateScript.curr_state == GameStateScript.state.tutorial)
        {
            // In offline mode, CreateRoom enters a local room at once, so OnJoinedRoom follows.
            // That method spawns the player and skips the bot timer for the tutorial.
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom(null);
            PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        }

    }

    void OnEnable()
    {

    }

    void OnJoinedLobby()
    {
        Debug.Log("JoinLobby");
        // The ping test is skipped when area51 is set, and the room is joined directly.
        if (!area51)
            CheckPing();
        else
            JoinRoom();
    }


    void CheckPing()
    {
        StartCoroutine(AveragePingChecker(false));
    }

    public void RetryPing()
    {
        // Hides the panel and samples the ping again. Passing true stops a second high-ping
        // analytics event from being logged.
        panel_ping.SetActive(false);
        StartCoroutine(AveragePingChecker(true));
    }


    IEnumerator AveragePingChecker(bool retry)
    {
        // Three samples, one second apart, are averaged with integer division. For example, 140,
        // 160 and 170 give 470 / 3 = 156; that is not below 150, so the 150-175 bucket is logged
        // and the panel reads "ping 156".
        yield return new WaitForSeconds(1f);
        int ping1 = PhotonNetwork.GetPing();
        Debug.Log(ping1);
        yield return new WaitForSeconds(1f);
        int ping2 = PhotonNetwork.GetPing();
        Debug.Log(ping2);
        yield return new WaitForSeconds(1f);
        int ping3 = PhotonNetwork.GetPing();
        Debug.Log(ping3);
        ping = (ping1 + ping2 + ping3) / 3;
        if (ping < max_ping)
        {
            if (googleAnalytics)
                googleAnalytics.LogEvent("Connexion Issue", "low ping", "<150", 1);
            JoinRoom();
        }
        else
        {
            // The high-ping buckets are logged only on the first attempt, but the low-ping event
            // is logged on every successful attempt.
            if (!retry && googleAnalytics)
            {
                if (ping < 175)
                    googleAnalytics.LogEvent("Connexion Issue", "high ping", "150-175", 1);
                else if (ping < 200)
                    googleAnalytics.LogEvent("Connexion Issue", "high ping", "175-200", 1);
                else if (ping < 225)
                    googleAnalytics.LogEvent("Connexion Issue", "high ping", "200-225", 1);
                else
                    googleAnalytics.LogEvent("Connexion Issue", "high ping", "225++", 1);
            }
            text_ping.text = ("ping " + ping);
            panel_ping.SetActive(true);
        }

    }


    /// <summary>
    /// Waits for the key request, then uses the returned text both as the code shown to friends and
    /// as the room name. The room is hidden, so players can only enter it by that name. A failed
    /// request or an empty reply shows the connection panel instead.
    /// </summary>
    IEnumerator GameName(WWW w)
    {
        yield return w;

   
        // Both a null error and a non-empty body are required, because the text becomes the room
        // name.
        if (w.error == null && w.text != string.Empty)
        {
            RoomOptions roomOptions = new RoomOptions() { isVisible = false, maxPlayers = 4 };

            waitingCanvas = GameObject.Find("Canvas").GetComponent<WaitingCanvasScript>();
            waitingCanvas.Show_friends_menu(w.text);

            PhotonNetwork.JoinOrCreateRoom(w.text, roomOptions, TypedLobby.Default);
        }
        else
            panel_connection_issue.SetActive(true);

    }

    void JoinRoom()
    {
        // In friends mode an empty game_key means this player is hosting and needs a new key from
        // the web service; otherwise the typed key is joined as the room name.
        if (GameStateScript.curr_game == GameStateScript.game.friends)
        {
            RoomOptions roomOptions = new RoomOptions() { isVisible = false };
            waitingCanvas = GameObject.Find("Canvas").GetComponent<WaitingCanvasScript>();
            if ((GameStateScript.game_key == string.Empty))
            {
                WWW file = new WWW("http://games.example/get_key.php");
            
      
                    if (googleAnalytics)
                        googleAnalytics.LogEvent("Game mode", "Create", "friends", 1);
                    StartCoroutine(GameName(file));
                    
  
            }
            else
            {
                PhotonNetwork.JoinOrCreateRoom(GameStateScript.game_key, roomOptions, TypedLobby.Default);
            }
        }
        else if (GameStateScript.curr_game == GameStateScript.game.duel)
        {
            // The ranked modes share one SQL lobby and are kept apart by the C0 property. Duel
            // below level 7 uses 1, duel at level 7 or above uses 5, ffa uses 2 and ranked uses 3.
            // These values must match the ones OnPhotonRandomJoinFailed puts on new rooms, or
            // players will never find each other's rooms.
            if (settings.myLevel < 7)
            {
                Debug.Log("lobby duel less 7");

                TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); //lobby custom
                string sqlLobbyFilter = "C0 = 1";
                PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, myLobby, sqlLobbyFilter);
            }
            else
            {
                Debug.Log("lobby duel less 7");

                TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); //lobby custom
                string sqlLobbyFilter = "C0 = 5";
                PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, myLobby, sqlLobbyFilter);
            }
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            Debug.Log("lobby ffa");

            string sqlLobbyFilter = "C0 = 2";
            TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); // lobby
            sqlLobbyFilter = "C0 = 2";
            PhotonNetwork.JoinRandomRoom(null, 4, MatchmakingMode.FillRoom, myLobby, sqlLobbyFilter);
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            Debug.Log("lobby arena less 5");

            TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); //lobby
            string sqlLobbyFilter = "C0 = 3";
            PhotonNetwork.JoinRandomRoom(null, 2, MatchmakingMode.FillRoom, myLobby, sqlLobbyFilter);

        }
    }

    /// <summary>
    /// Reached when JoinRandomRoom finds no room that matches. A room is created with the same C0
    /// value and player cap, so later searches in that mode can find it. A null name lets the
    /// server assign one.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        if (GameStateScript.curr_game == GameStateScript.game.duel)
        {
            if (googleAnalytics)
                googleAnalytics.LogEvent("Game mode", "Create", "Duel", 1);
     
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.isOpen = true;
            roomOptions.isVisible = true;
            roomOptions.maxPlayers = 2;

            if (settings.myLevel < 7)
            {
                roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", 1 } };
                // Listing C0 here exposes it to the lobby, which the SQL filter in JoinRoom needs
                // in order to match on it.
                roomOptions.customRoomPropertiesForLobby = new string[] { "C0" };
            }
            else
            {
                roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", 5 } };
                roomOptions.customRoomPropertiesForLobby = new string[] { "C0" };
            }

            TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); // lobby
            PhotonNetwork.CreateRoom(null, roomOptions, myLobby);

        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            if (googleAnalytics)
                googleAnalytics.LogEvent("Game mode", "Create", "Smash", 1);
            
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.isOpen = true;
            roomOptions.isVisible = true;
            roomOptions.maxPlayers = 4;
            roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", 2 } };
            roomOptions.customRoomPropertiesForLobby = new string[] { "C0" };

            TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); // lobby
            PhotonNetwork.CreateRoom(null, roomOptions, myLobby);
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            if (googleAnalytics)
                googleAnalytics.LogEvent("Game mode", "Create", "Ranked", 1);
    
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.isOpen = true;
            roomOptions.isVisible = true;
            roomOptions.maxPlayers = 2;
            roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "C0", 3 } };
            roomOptions.customRoomPropertiesForLobby = new string[] { "C0" };

      
            TypedLobby myLobby = new TypedLobby("myLobby", LobbyType.SqlLobby); // lobby
            PhotonNetwork.CreateRoom(null, roomOptions, myLobby);
        }
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log(codeAndMsg[0] + " // " + codeAndMsg[1]);
    }

    void OnJoinedRoom()
    {
        // In the waiting room the player is spawned at the default position, because no spawn
        // points exist yet.
        Add_player(true);
        // Only duel and ranked start the bot timer. It is started by name so that
        // StopCoroutine("LaunchBot") in GameReady and LaunchBotPlayer can stop it.
        if (GameStateScript.curr_game != GameStateScript.game.tutorial && GameStateScript.curr_game != GameStateScript.game.friends && GameStateScript.curr_game != GameStateScript.game.ffa)
            StartCoroutine("LaunchBot");
    }


    IEnumerator LaunchBot()
    {
        // For example, level 3 waits 15 s, level 8 waits 30 s and level 12 waits 45 s. Ranked
        // always waits 60 s, whatever the level.
        if (settings.myLevel < 5)
            timeWaitBOT = 15;
        else if (settings.myLevel < 10)
            timeWaitBOT = 30;
        else if (settings.myLevel < 20)
            timeWaitBOT = 45;
        else
            timeWaitBOT = 45;

        if (GameStateScript.curr_game == GameStateScript.game.ranked)
            timeWaitBOT = 60;

        yield return new WaitForSeconds(timeWaitBOT);
        // If the player is still alone, the room is closed and the match starts against the bot.
        // The buffered GameReady reaches only this client.
        if (count_player == 1)
        {
            if (googleAnalytics)
                googleAnalytics.LogEvent("Bot", "Game", "Start", 1);
            againstBot = true;
            Close_destroy();
            photonView.RPC("GameReady", PhotonTargets.AllBuffered, false);
        }
        else
        {
            Debug.LogError("NAAAAAAA alerte alerte ALERTE WARNING");
        }
    }

    public void LaunchBotPlayer()
    {
        // Forcing duel makes load_level pick the "level" scene and sends CheckReady down the duel
        // branch, where againstBot skips the wait for player 2.
        GameStateScript.curr_game = GameStateScript.game.duel;
        StopCoroutine("LaunchBot");
        if (googleAnalytics)
            googleAnalytics.LogEvent("Bot", "Game", "Offline", 1);
        volonteerBot = true;
        againstBot = true;
        if (PhotonNetwork.connected)
            PhotonNetwork.Disconnect();
        // Offline mode is entered only after the disconnect. The offline CreateRoom then gives a
        // local room, so the buffered GameReady RPC runs on this client alone.
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom(null);
        PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
        photonView.RPC("GameReady", PhotonTargets.AllBuffered, false);
        panel_ping.SetActive(false);
        panel_connection_issue.SetActive(false);
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        count_player--;

        // In friends mode the host's launch button is hidden again once no one else is left.
        if (GameStateScript.curr_game == GameStateScript.game.friends && count_player <= 1)
        {
            waitingCanvas.HideLaunchButton();
        }

        // The score object exists only in the match scene. Every use of it in this method comes
        // after a curr_state == game test, so it is never touched in the waiting room.
        if (curr_state == state.game && score.isOver())
            return;

        // The master removes the networked objects the leaver owned, so that they do not stay in
        // the scene.
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.DestroyPlayerObjects(otherPlayer.ID);

        if (PhotonNetwork.isMasterClient && curr_state == state.game && !score.isOver())
        {
            score.photonView.RPC("ResetSpeedGame", PhotonTargets.AllBuffered);

        }

        // While the match is still loading, a lone player is not given the win here. The flag is
        // read later, in wait_loading_level.
        if (curr_state == state.loading && count_player <= 1)
        {
            Debug.Log("forceWin " + true);
            forceWin = true;
        }
        if (curr_state == state.game && count_player <= 1)
            score.Game_over(true);



        // The master rebroadcasts the new count. During loading it also restarts CheckReady, so
        // the ready check runs again with fewer players.
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("nbr_player", PhotonTargets.AllBuffered, count_player);

            if (curr_state == state.loading)
            {
                boxGenerator.enabled = true;
                StartCoroutine(CheckReady());
            }
        }
        Debug.Log("player left " + otherPlayer.ID);

    }

    void OnPhotonPlayerConnected()
    {
        AudioSource.PlayClipAtPoint(sound_newplayer, Vector3.zero, 0.8f);

        // Each existing client in the room gets this callback, but the joiner does not. In duel
        // and ranked the second arrival fills the room, so the room is closed and GameReady is
        // buffered, which lets the newcomer receive it too.
        if (GameStateScript.curr_game == GameStateScript.game.duel || GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            Close_destroy();
            photonView.RPC("GameReady", PhotonTargets.AllBuffered, false);
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa || GameStateScript.curr_game == GameStateScript.game.friends)
        {
            Debug.Log("count player " + count_player);

            // In ffa and friends only the master counts arrivals. The count goes out via the
            // server and is buffered, so the new player receives it as well.
            if (PhotonNetwork.isMasterClient)
            {

                count_player++;
                photonView.RPC("nbr_player", PhotonTargets.AllBufferedViaServer, count_player);
                if (GameStateScript.curr_game == GameStateScript.game.friends && count_player >= 1)
                {
                    waitingCanvas.ShowLaunchButton();
                }

            }
        }
    }

    /// <summary>
    /// Passing true makes GameReady switch the mode by room size: 2 players become duel, and 3 or 4
    /// become ffa.
    /// </summary>
    public void Launch_friends_game()
    {
        photonView.RPC("GameReady", PhotonTargets.AllBuffered, true);
    }

    /// <summary>
    /// In ffa the match starts when the fourth player is in. Only the master closes the room and
    /// calls GameReady for every client.
    /// </summary>
    [PunRPC]
    void nbr_player(int nbr_player)
    {
        count_player = nbr_player;
        // The test uses the live player list rather than the count just received.
        if (PhotonNetwork.playerList.Length == 4 && GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            if (PhotonNetwork.isMasterClient)
            {
                Close_destroy();

                photonView.RPC("GameReady", PhotonTargets.AllBuffered, false);
            }
        }
    }

    /// <summary>
    /// Closing the room stops new players from joining. DestroyAll removes the networked objects,
    /// including the players spawned in the waiting room.
    /// </summary>
    void Close_destroy()
    {
        PhotonNetwork.room.open = false;
        PhotonNetwork.DestroyAll();
    }

    [PunRPC]
    void GameReady(bool friends)
    {
        // The analytics event records the mode before any friends conversion below.
        if (googleAnalytics)
            googleAnalytics.LogEvent("Game mode", "Launch", string.Empty + GameStateScript.curr_game, 1);
        // Stops the bot timer, so that a match started by other players is not replaced by a bot
        // match.
        StopCoroutine("LaunchBot");

        if (friends)
        {
            Debug.Log(" count_player " + count_player);
            // With a count of 1 the mode stays friends, and load_level then loads "level".
            if (count_player == 2)
            {
                GameStateScript.curr_game = GameStateScript.game.duel;
            }
            else if (count_player > 2)
            {
                GameStateScript.curr_game = GameStateScript.game.ffa;
            }
        }
        StartCoroutine("load_level");
    }

    IEnumerator load_level()
    {
        // After one second, ffa loads "level_ffa" and every other mode loads "level".
        yield return new WaitForSeconds(1f);

            if (GameStateScript.curr_game == GameStateScript.game.ffa)
                Application.LoadLevel("level_ffa");
            else
                Application.LoadLevel("level");
    }

    void OnLevelWasLoaded(int level)
    {
        // At build index 1 the object leaves the lobby if still connected, clears exist and
        // destroys itself. Build indices 2 and 3 set up the match.
        if (level == 1)
        {
            if (PhotonNetwork.connected)
                PhotonNetwork.LeaveLobby();
            exist = false;
            Destroy(gameObject);
        }
        if (level == 2 || level == 3)
        {
            score = GameObject.Find("score").GetComponent<ScoreScript>();
            boxGenerator = GameObject.Find("Box Generator").GetComponent<BoxGeneratorScript>();
            joystick = GameObject.Find("EasyTouchControlsCanvas").gameObject;
            // The joystick stays hidden until wait_loading_level spawns the player.
            joystick.SetActive(false);

            botGenerator = GameObject.Find("BOT_Generator").GetComponent<BotGeneratorScript>();

            panel_deco = GameObject.Find("panel_deco").gameObject;
            panel_deco.SetActive(false);

            if (againstBot)
                score.againstBot = true;

            curr_state = state.loading;
            // Non-master clients 2 to 4 report ready with buffered RPCs. Only the master runs
            // CheckReady and picks the map.
            if (!PhotonNetwork.isMasterClient)
            {
                if (PhotonNetwork.player.ID == 2)
                    photonView.RPC("setReadyP2", PhotonTargets.AllBuffered);
                if (PhotonNetwork.player.ID == 3)
                    photonView.RPC("setReadyP3", PhotonTargets.AllBuffered);
                if (PhotonNetwork.player.ID == 4)
                    photonView.RPC("setReadyP4", PhotonTargets.AllBuffered);
            }
            else
            {
                
                    boxGenerator.enabled = true;
                    StartCoroutine(CheckReady());
                
            }

            //rating
            if (GameStateScript.curr_game == GameStateScript.game.ranked)
            {
                // The own rating goes to the opponent and is buffered. The ranked win count is
                // saved and reset, and 20 is taken off the rating before the match is played.
                photonView.RPC("sendRating", PhotonTargets.OthersBuffered, settings.myRating);
                settings.SaveRankedWin = settings.myRankedWin;
                settings.myRankedWin = 0;
                settings.myRating -= 20;
            }
        }
    }

    [PunRPC]
    public void sendRating(int rating)
    {
        // Stores the opponent's rating as sent by the other client.
        settings.myLastEnemy = rating;
    }

    [PunRPC]
    public void setReadyP2()
    {
        ready_p2 = true;
        Debug.Log("ready_p2" + ready_p2);
    }

    [PunRPC]
    public void setReadyP3()
    {
        ready_p3 = true;
        Debug.Log("ready_p3 " + ready_p3);
    }

    [PunRPC]
    public void setReadyP4()
    {
        ready_p4 = true;
        Debug.Log("ready_p4" + ready_p4);
    }

    /// <summary>
    /// Runs on the master, one round every 0.5 s; each round schedules the next with a new
    /// coroutine. Operator precedence makes the ffa test (master &amp;&amp; all three ready) ||
    /// count_wait &gt;= 20. For example, if player 2 never reports in duel, the map is picked in
    /// round 20, about 10 s in.
    /// </summary>
    IEnumerator CheckReady()
    {
        if (GameStateScript.curr_game == GameStateScript.game.duel || GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            Debug.Log("count_wait " + count_wait);
            if ((PhotonNetwork.isMasterClient && ready_p2) || count_wait >= 20 || againstBot)
            {
                if (!startGame)
                {
                    startGame = true;
                    // Random.Range with ints excludes the upper bound, so the map index is 0 to 8.
                    // Bot matches use 1 to 8 and never pick map 0.
                    int random_map = UnityEngine.Random.Range(0, 9);
                    StopCoroutine("CheckReady");

                    if (againstBot)
                        random_map = UnityEngine.Random.Range(1, 9);

                    photonView.RPC("mapSelected", PhotonTargets.AllBuffered, random_map);
                }
            }
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            if (PhotonNetwork.isMasterClient && ready_p2 && ready_p3 && ready_p4 || count_wait >= 20)
            {
                if (!startGame)
                {
                    startGame = true;
                    int random_map = UnityEngine.Random.Range(0, 9);
                    photonView.RPC("mapSelected", PhotonTargets.AllBuffered, random_map);
                }
            }
        }
        yield return new WaitForSeconds(0.5f);
        // A chain ends only once the required ready flags and startGame are all set. In bot
        // matches it ends after the first round.
        if (GameStateScript.curr_game == GameStateScript.game.duel || GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            if (!ready_p2 || !startGame)
            {
                if (!againstBot)
                {
                    count_wait++;
                    StartCoroutine(CheckReady());
                }

            }
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            if (!ready_p2 || !ready_p3 || !ready_p4 || !startGame)
            {
                count_wait++;
                StartCoroutine("CheckReady");
            }
        }

    }

    [PunRPC]
    public void mapSelected(int map)
    {
        Debug.Log("level " + map + "  // " + Application.loadedLevelName);
        // An index outside 0 to 8 is ignored, and the state stays loading.
        if (map < 0 || map >= 9)
            return;
        curr_state = state.game;
        // GameObject.Find finds only active objects, so all nine level roots and the four spawn
        // points must be active in the scene when this runs.
        levels = new GameObject[9];
        levels[0] = GameObject.Find("level_1").gameObject;
        levels[1] = GameObject.Find("level_2").gameObject;
        levels[2] = GameObject.Find("level_3").gameObject;
        levels[3] = GameObject.Find("level_4").gameObject;
        levels[4] = GameObject.Find("level_5").gameObject;
        levels[5] = GameObject.Find("level_6").gameObject;
        levels[6] = GameObject.Find("level_7").gameObject;
        levels[7] = GameObject.Find("level_8").gameObject;
        levels[8] = GameObject.Find("level_9").gameObject;

        foreach (GameObject go in levels)
            go.SetActive(false);

        // Only the chosen level stays active. For example, a map value of 4 shows level_5.
        levels[map].SetActive(true);

        respawns = new Transform[4];
        respawns[0] = GameObject.Find("spawn_1").transform;
        respawns[1] = GameObject.Find("spawn_2").transform;
        respawns[2] = GameObject.Find("spawn_3").transform;
        respawns[3] = GameObject.Find("spawn_4").transform;

        StartCoroutine(Wait_load_stuff());
        StartCoroutine(wait_loading_level());
    }

    /// <summary>
    /// The loading UI is found at once. The loadouts are broadcast one second later, and
    /// ShowStuffLoading acts only while a loading canvas is active.
    /// </summary>
    IEnumerator Wait_load_stuff()
    {
        Find_all_go();

        yield return new WaitForSeconds(1f);

        DefineStuffLoading();
        if (againstBot)
            DefineBotStuffLoading();
    }


    void Find_all_go()
    {
        canvasVersus = GameObject.Find("Canvas_versus").gameObject;
        canvasFfa = GameObject.Find("Canvas_ffa").gameObject;
        waitLoading = GameObject.Find("wait_loading").gameObject;

        // Duel and ranked use two cards and hide the ffa canvas. Ffa uses four and hides the
        // versus canvas. player_c and player_d are set only in ffa, which is the only mode with
        // player IDs 3 and 4.
        if (GameStateScript.curr_game == GameStateScript.game.duel || GameStateScript.curr_game == GameStateScript.game.ranked)
        {
            player_a = GameObject.Find("loadingPlayer_a").GetComponent<PlayerSkinLoadingScript>();
            player_b = GameObject.Find("loadingPlayer_b").GetComponent<PlayerSkinLoadingScript>();

            //ranked
            ui_ranked_player_1 = GameObject.Find("contour_ranked_player_1").GetComponent<Image>();
            ui_ranked_player_2 = GameObject.Find("contour_ranked_player_2").GetComponent<Image>();
            //

            canvasFfa.SetActive(false);
        }
        else if (GameStateScript.curr_game == GameStateScript.game.ffa)
        {
            player_a = GameObject.Find("loadingPlayer_ffa_a").GetComponent<PlayerSkinLoadingScript>();
            player_b = GameObject.Find("loadingPlayer_ffa_b").GetComponent<PlayerSkinLoadingScript>();
            player_c = GameObject.Find("loadingPlayer_ffa_c").GetComponent<PlayerSkinLoadingScript>();
            player_d = GameObject.Find("loadingPlayer_ffa_d").GetComponent<PlayerSkinLoadingScript>();

            //ranked
            ui_ranked_player_1 = GameObject.Find("contour_ranked_player_1").GetComponent<Image>();
            ui_ranked_player_2 = GameObject.Find("contour_ranked_player_2").GetComponent<Image>();
            ui_ranked_player_3 = GameObject.Find("contour_ranked_player_3").GetComponent<Image>();
            ui_ranked_player_4 = GameObject.Find("contour_ranked_player_4").GetComponent<Image>();
            //
            canvasVersus.SetActive(false);
        }

        waitLoading.SetActive(false);
    }

    void DefineStuffLoading()
    {
        int weapon_pos = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("weapon_pos", -1);
        int helmet_pos = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("helmet_pos", -1);
        int torse_pos = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("torse_pos", -1);
        
        // The star level is the sum of the upgrade levels of the equipped weapon, helmet and
        // torso. An empty slot reads the key "level_-1", which defaults to 0. For example, a
        // weapon at level 3, a helmet at 2 and no torso give 5.
        int level_weapon = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level_" + weapon_pos, 0);
        int level_helmet = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level_" + helmet_pos, 0);
        int level_torse = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("level_" + torse_pos, 0);
        int star_level = level_weapon + level_helmet + level_torse;
        
        // The argument order must match the parameters of ShowStuffLoading exactly, because RPC
        // arguments are matched by position.
        photonView.RPC("ShowStuffLoading", PhotonTargets.AllBuffered,
			PhotonNetwork.player.ID,
			PlayerPrefs.GetString("pseudo", string.Empty),
			settings.myLevel,
			star_level,
			PlayerPrefs.GetInt("pos_faces", 0),
			PlayerPrefs.GetInt("pos_hair_n", 0),
			PlayerPrefs.GetInt("pos_cube_color", 0),
			PlayerPrefs.GetInt("pos_hair_color", 0),
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("id_helmet", -1),
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("id_faceStuff", -1),
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("device_wea", "bow"),
			settings.myRating);
    }

    void DefineBotStuffLoading()
    {
        photonView.RPC("ShowStuffLoading", PhotonTargets.AllBufferedViaServer, 2, BotGeneratorScript.cubeName, BotGeneratorScript.level, BotGeneratorScript.star_level, BotGeneratorScript.face, BotGeneratorScript.hair, BotGeneratorScript.cube_color, BotGeneratorScript.hair_color, BotGeneratorScript.helmet, BotGeneratorScript.torse, BotGeneratorScript.weapon, 1550);
    }

    [PunRPC]
    void ShowStuffLoading(int player, string name, int level, int starLevel, int f, int h, int cc, int hc, int helmets, int torse, string weapon, int rating)
    {
        Debug.Log("player " + player + "  name " + name + "  level " + level + "  starlevel " + starLevel + " f" + f + "  h" + h + " cc" + cc + "  hc" + hc + " helmets" + helmets + "  torse" + torse + " weapon" + weapon);

        // Loadouts that arrive once both loading canvases are hidden are dropped. The player ID
        // picks which card and rank border to fill.
        if (canvasFfa.activeInHierarchy || canvasVersus.activeInHierarchy)
        {
            if (player == 1)
            {
                ui_ranked_player_1.sprite = Resources.Load<Sprite>(Rating_to_contour(rating));
                player_a.Define_stats(name, level, starLevel);
                player_a.Define_stuff(f, h, cc, hc, helmets, torse, weapon);
            }
            if (player == 2)
            {
                ui_ranked_player_2.sprite = Resources.Load<Sprite>(Rating_to_contour(rating));
                player_b.Define_stats(name, level, starLevel);
                player_b.Define_stuff(f, h, cc, hc, helmets, torse, weapon);
            }
            if (player == 3)
            {
                ui_ranked_player_3.sprite = Resources.Load<Sprite>(Rating_to_contour(rating));
                player_c.Define_stats(name, level, starLevel);
                player_c.Define_stuff(f, h, cc, hc, helmets, torse, weapon);
            }
            if (player == 4)
            {
                ui_ranked_player_4.sprite = Resources.Load<Sprite>(Rating_to_contour(rating));
                player_d.Define_stats(name, level, starLevel);
                player_d.Define_stuff(f, h, cc, hc, helmets, torse, weapon);
            }
        }
    }

    /// <summary>
    /// For example, 1550 gives wood, exactly 1600 gives rock, 1750 gives bronze, 2000 gives gold
    /// and 2200 or more gives diamond.
    /// </summary>
    string Rating_to_contour(int rating)
    {
        if (rating < 1600)
            return "contour_wood";
        else if (rating < 1700)
            return "contour_rock";
        else if (rating < 1800)
            return "contour_bronze";
        else if (rating < 2000)
            return "contour_silver";
        else if (rating < 2200)
            return "contour_gold";
        else
            return "contour_diamond";
    }
    IEnumerator wait_loading_level()
    {
        // After six seconds the loading screen makes way for the match. The test is on the
        // reference, which stays set in ffa even though that canvas was deactivated.
        yield return new WaitForSeconds(6f);
        if (canvasVersus)
        {
            joystick.SetActive(true);
            canvasVersus.SetActive(false);
            canvasFfa.SetActive(false);
            Add_player(false);
        }

        yield return new WaitForSeconds(0.1f);

        if (!againstBot) {
            // A real match that lost its opponent during loading, or that has only one player,
            // ends at once as a win.
            if (forceWin || PhotonNetwork.playerList.Length <= 1)
            {
                score.Game_over(true);
            }
        }

        yield return new WaitForSeconds(.5f);
        // The bot starts half a second after the match checks.
        if (againstBot)
            botGenerator.enabled = true;

    }

    void Add_player(bool offline)
    {
        Vector3 spawnPosition = new Vector3(0, 2, 0);
        Vector3 rotation = new Vector3(0, 90, 0);
        // In the match, the master takes spawn 1 and clients 2 to 4 take spawns 2 to 4. With
        // offline set, the waiting-room position (0, 2, 0) is kept.
        if (!offline)
        {
            if (PhotonNetwork.isMasterClient)
            {
                spawnPosition = respawns[0].position;
                rotation = new Vector3(0, 90, 0);
            }
            else
            {
                if (PhotonNetwork.player.ID == 2)
                {
                    spawnPosition = respawns[1].position;
                    rotation = new Vector3(0, 90, 0);
                }
                if (PhotonNetwork.player.ID == 3)
                {
                    spawnPosition = respawns[2].position;
                    rotation = new Vector3(0, 90, 0);
                }
                if (PhotonNetwork.player.ID == 4)
                {
                    spawnPosition = respawns[3].position;
                    rotation = new Vector3(0, 90, 0);
                }
            }
        }
        // Creating the player through the network makes it appear on every client. The buffered
        // RPCs replay in order for clients that arrive later, so player 1's "right" follows the
        // initial "left".
        GameObject player = PhotonNetwork.Instantiate("PlayerArrow", spawnPosition, Quaternion.Euler(rotation), 0);
        player.GetComponent<PlayerController>().enabled = true;
        player.GetComponent<PhotonView>().RPC("changeColor", PhotonTargets.AllBuffered);
        player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");

        if (PhotonNetwork.player.ID == 1)
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "right");
        }
        else if (PhotonNetwork.player.ID == 2)
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
        }
        else if (PhotonNetwork.player.ID == 3)
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
        }
        else if (PhotonNetwork.player.ID == 4)
        {
            player.GetComponent<PhotonView>().RPC("RotateBody", PhotonTargets.AllBuffered, "left");
        }
        // The score board exists only in the match, so the waiting-room spawn skips it. In bot
        // matches the player always registers as "1".
        if (!offline && !againstBot)
            score.GetComponent<PhotonView>().RPC("New_player", PhotonTargets.AllBuffered, PhotonNetwork.player.ID + string.Empty, PlayerPrefs.GetString("pseudo", string.Empty));
        else if (!offline && againstBot)
            score.GetComponent<PhotonView>().RPC("New_player", PhotonTargets.AllBuffered, 1 + string.Empty, PlayerPrefs.GetString("pseudo", string.Empty));
    }

    void OnApplicationPause(bool pause)
    {
        // On pause the prefs are saved, the network connection is dropped and the "menu" scene is
        // loaded.
        if (pause)
        {
            PlayerPrefs.Save();
            PhotonNetwork.Disconnect();
            Application.LoadLevel("menu");
        }
    }

    void OnConnectionFail()
    {
        Debug.Log("OnConnectionFail");
        // panel_deco exists only after the match scene has loaded, so before that the waiting-room
        // panel is shown instead.
        if (panel_deco)
            panel_deco.SetActive(true);
        else
            panel_connection_issue.SetActive(true);
    }

    void OnFailedToConnectToPhoton()
    {
        Debug.Log("OnFailedToConnectToPhoton");
        // The first connection attempt failed, so the connection panel is shown.
        panel_connection_issue.SetActive(true);
    }
    void OnConnectedToMaster()
    {
        Debug.Log("Connected to master");
    }
    void OnConnectedToPhoton()
    {
        Debug.Log("OnConnectedToPhoton");
    }
}
