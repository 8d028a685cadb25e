/*
 * Drives matchmaking from the menu through the host's commands. Play starts a mode and waits;
 * 'open' and 'join' add rooms and players elsewhere; 'send' and 'leave' act for other players;
 * 'ping', 'drop', 'offline' and 'pause' change the connection or the app. The tests read the
 * room's C0 property, player ids, the loaded scene, the waiting room state, the maps shown and the
 * logs. Together these check room choice, bot timing, rating stakes, friend rooms, loading cards
 * and disconnects. SkillTests starts in the skill scene and checks where each player spawns.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using UnityEngine;
using Xunit;

public class MatchmakingTests : GameTest
{
    // Connecting and the three pings take about 3.2 s; the waiting room is joined then.
    const float Joined = 3.2f;

    static string Play(string mode, float seconds = 4)
    {
        // The default 4 s wait is enough to be inside the room.
        return Do("call GameState GameStateScript.Play " + mode, "wait " + seconds);
    }

    /// <summary>
    /// The tests expect C0 to be 1 for a duel below level 7, 5 for a duel from level 7, 2 for free
    /// for all and 3 for ranked.
    /// </summary>
    static object C0 { get { return PhotonNetwork.room.customProperties["C0"]; } }

    static string State { get { return Do("get WaitingRoom WaitingRoomScript.curr_state"); } }

    /// <summary>
    /// Maps shown are the active objects among level_1 to level_9.
    /// </summary>
    static int[] Levels { get { return Enumerable.Range(1, 9).Where(i => Active("level_" + i)).ToArray(); } }

    static Vector3 Position(string name) { return Get<Transform>(name).position; }

    static bool BotStarts(float after)
    {
        // The bot's start log must appear in the 0.6 s window around 'after': none by after - 0.3
        // and exactly one by after + 0.3. For 15 s that means none at 14.7 s and one at 15.3 s.
        int before = Count("Bot / Game / Start");
        Do("wait " + (after - 0.3f));
        Assert.Equal(before, Count("Bot / Game / Start"));
        Do("wait 0.6");
        return Count("Bot / Game / Start") == before + 1;
    }

    [Fact]
    public void A_duel_creates_a_room_and_a_player_who_joins_starts_the_match()
    {
        Play("duel");
        // A new duel room is in myLobby with C0 1 and two places; a join loads the level and
        // closes the room.
        Assert.Equal("myLobby", PhotonNetwork.room.lobby);
        Assert.Equal(1, C0);
        Assert.Equal(2, PhotonNetwork.room.maxPlayers);

        Do("join", "wait 2");
        Assert.Equal("level", Application.loadedLevelName);
        Assert.False(PhotonNetwork.room.open);

        Do("wait 20");
        // After 20 s the player is at spawn_1, one player is counted and no bot has started.
        Assert.Equal(Position("spawn_1"), Position("PlayerArrow(Clone)"));
        Assert.Equal(1, Get<ScoreScript>("score").nbr_player);
        Assert.False(Logged("Bot / Game / Start"));
    }

    [Fact]
    public void The_duel_room_follows_the_level_split_at_7()
    {
        // A two-place C0 1 room is opened elsewhere. A level 7 player skips it and creates a C0 5
        // room, so he is player 1.
        Do("open myLobby 2 1");
        Settings.myLevel = 7;
        Play("duel");
        Assert.Equal(5, C0);
        Assert.Equal(1, PhotonNetwork.player.ID);

        // After a pause a C0 5 room is opened; a level 6 player joins the earlier C0 1 room as
        // player 2.
        Do("pause", "open myLobby 2 5");
        Settings.myLevel = 6;
        Play("duel");
        Assert.Equal(1, C0);
        Assert.Equal(2, PhotonNetwork.player.ID);

        Do("pause");
        // A level 7 player now joins the open C0 5 room as player 2.
        Settings.myLevel = 7;
        Play("duel");
        Assert.Equal(5, C0);
        Assert.Equal(2, PhotonNetwork.player.ID);
    }

    [Fact]
    public void With_nobody_the_bot_comes_after_15_30_or_45_seconds_by_level()
    {
        // Pairs of level and expected delay: level 4 waits 15 s, levels 5 and 9 wait 30 s, levels
        // 10 and 25 wait 45 s. Timing starts at Joined, when the waiting room is reached.
        foreach (int[] wait in new[] { new[] { 4, 15 }, new[] { 5, 30 }, new[] { 9, 30 }, new[] { 10, 45 }, new[] { 25, 45 } })
        {
            Settings.myLevel = wait[0];
            Play("duel", Joined);
            Assert.True(BotStarts(wait[1]), "level " + wait[0]);
            Do("pause");
        }
    }

    [Fact]
    public void A_high_ping_shows_the_ping_panel_until_a_retry_measures_it_low()
    {
        // With a ping of 150 no room is made and the panel shows the value. A retry at 149 hides
        // the panel, and the duel room follows.
        Do("ping 150");
        Play("duel");
        Assert.True(Active("panel_ping"));
        Assert.Equal("ping 150", Get<UnityEngine.UI.Text>("text_ping").text);
        Assert.Null(PhotonNetwork.room);

        Do("ping 149", "call WaitingRoom WaitingRoomScript.RetryPing");
        Assert.False(Active("panel_ping"));
        Do("wait 4");
        Assert.Equal(1, C0);
    }

    [Fact]
    public void Free_for_all_starts_in_level_ffa_with_the_fourth_player_and_never_with_a_bot()
    {
        Play("ffa");
        Assert.Equal(2, C0);
        Assert.Equal(4, PhotonNetwork.room.maxPlayers);

        // Three players in a four-place room stay in the waiting scene even after 70 s. The fourth
        // loads level_ffa, with the player at spawn_1 and no bot.
        Do("join", "join", "wait 70");
        Assert.Equal("waiting", Application.loadedLevelName);

        Do("join", "wait 2");
        Assert.Equal("level_ffa", Application.loadedLevelName);
        Do("wait 20");
        Assert.Equal(Position("spawn_1"), Position("PlayerArrow(Clone)"));
        Assert.Null(Commands.Find("PlayerArrow(Clone)#2"));
        Assert.False(Logged("Bot / Game / Start"));
    }

    [Fact]
    public void Joining_a_duel_made_elsewhere_follows_the_masters_messages_and_the_full_room_takes_nobody_more()
    {
        // The duel room opened elsewhere makes the player number 2. Player 1 then sends the count,
        // readiness and map 4, after which only level_5 shows. The second card carries the
        // player's own saved name.
        Do("open myLobby 2 1", "call GameState GameStateScript.SavePseudo Archer");
        Play("duel");
        Assert.Equal(2, PhotonNetwork.player.ID);
        Do("send 1 WaitingRoom nbr_player 2", "send 1 WaitingRoom GameReady false", "wait 2", "send 1 WaitingRoom mapSelected 4", "wait 1.1");
        Assert.Equal(new[] { 5 }, Levels);
        Assert.Equal("Archer", Get<UnityEngine.UI.Text>("loadingPlayer_b_name").text);
        // A further join is refused while the room is full.
        Assert.Equal("nobody joins: the room is full", Do("join"));

        // Twenty seconds later the game state is reached, with the player at spawn_2 and no second
        // cube.
        Do("wait 20");
        Assert.Equal("game", State);
        Assert.Equal(Position("spawn_2"), Position("PlayerArrow(Clone)"));
        Assert.Null(Commands.Find("PlayerArrow(Clone)#2"));
        Assert.False(Logged("Bot / Game / Start"));
    }

    [Fact]
    public void Ranked_brings_the_bot_after_60_seconds_and_takes_20_points_as_the_match_begins()
    {
        Settings.myRating = 1700;
        Settings.myRankedWin = 3;
        Play("ranked", Joined);
        // The ranked room has C0 3 and the bot comes at 60 s, leaving the rating untouched until
        // then.
        Assert.Equal(3, C0);
        Assert.True(BotStarts(60));
        Assert.Equal(1700, Settings.myRating);

        // A second later the level is loaded and the stake is taken, 1700 to 1680. The streak of 3
        // moves into SaveRankedWin and myRankedWin resets.
        Do("wait 1");
        Assert.Equal("level", Application.loadedLevelName);
        Assert.Equal(1680, Settings.myRating);
        Assert.Equal(3, Settings.SaveRankedWin);
        Assert.Equal(0, Settings.myRankedWin);
    }

    [Fact]
    public void Friends_share_the_key_of_a_hidden_room_and_launch_a_duel_with_two()
    {
        Play("friends");
        // The friends room is named by a six-digit key and hidden from listing; the launch button
        // appears only with a second player.
        string key = Get<UnityEngine.UI.Text>("friends_key").text;
        Assert.True(Active("friends_menu"));
        Assert.Matches("^[0-9]{6}$", key);
        Assert.Equal(key, PhotonNetwork.room.name);
        Assert.False(PhotonNetwork.room.visible);
        Assert.False(Active("launch_button"));

        Do("join", "wait 1");
        Assert.True(Active("launch_button"));
        // Launching with two players loads level as a duel.
        Do("call WaitingRoom WaitingRoomScript.Launch_friends_game", "wait 2");
        Assert.Equal("level", Application.loadedLevelName);
        Assert.Equal(GameStateScript.game.duel, GameStateScript.curr_game);
    }

    [Fact]
    public void Friends_join_by_key_and_the_launch_follows_who_is_in()
    {
        // Joining by key enters the room opened elsewhere, as player 2.
        Do("open myLobby 4 0 555555", "call GameState GameStateScript.Join_friends 555555", "wait 4");
        Assert.Equal("555555", PhotonNetwork.room.name);
        Assert.Equal(2, PhotonNetwork.player.ID);

        // A key with no room creates a room named by it. The button shows with one joiner and
        // hides when he leaves.
        Do("pause", "call GameState GameStateScript.Join_friends 777777", "wait 4", "join", "wait 1");
        Assert.Equal("777777", PhotonNetwork.room.name);
        Assert.True(Active("launch_button"));
        Do("leave 2", "wait 1");
        Assert.False(Active("launch_button"));

        // Launching with three players loads level_ffa, and no exception is logged.
        Do("join", "join", "wait 1", "call WaitingRoom WaitingRoomScript.Launch_friends_game", "wait 2");
        Assert.Equal("level_ffa", Application.loadedLevelName);
        Assert.False(Logged("Exception"));
    }

    [Fact]
    public void Choosing_the_bot_plays_offline_and_the_waiting_timer_starts_no_second_match()
    {
        Play("duel");
        // Choosing the bot switches to offline mode. Sixty seconds later the level has loaded
        // once, the waiting timer started no bot, and the second card reads BOT.
        Do("call WaitingRoom WaitingRoomScript.LaunchBotPlayer");
        Assert.True(PhotonNetwork.offlineMode);

        Do("wait 60");
        Assert.Equal(1, Count("Loading scene level"));
        Assert.False(Logged("Bot / Game / Start"));
        Assert.Equal("BOT", Get<UnityEngine.UI.Text>("loadingPlayer_b_name").text);
        Assert.True(Get<BotScript>("PlayerArrow(Clone)#2").enabled);
    }

    [Fact]
    public void The_loading_screen_shows_both_players_then_the_player_and_the_bot_spawn()
    {
        // Name, face, weapon and helmet with their levels, level 3 and rating 1650 are set before
        // the duel.
        Do("call GameState GameStateScript.SavePseudo Archer");
        PlayerPrefs.SetInt("pos_faces", 2);
        foreach (string[] pref in new[] { new[] { "weapon_pos", "2" }, new[] { "level_2", "3" }, new[] { "helmet_pos", "5" }, new[] { "level_5", "2" }, new[] { "id_helmet", "12" } })
            ObscuredPrefs.SetInt(pref[0], int.Parse(pref[1]));
        ObscuredPrefs.SetString("device_wea", "Weapon_Mace");
        Settings.myLevel = 3;
        Settings.myRating = 1650;
        // The wait runs to 2.5 s after the 15 s bot arrival.
        Play("duel", Joined + 15 + 2.5f);

        // One map shows, from level_2 to level_9. The player's card shows the name, level 3 and
        // '5', along with the chosen face, helmet 12 and the mace.
        Assert.Single(Levels);
        Assert.InRange(Levels[0], 2, 9);
        string[] card = { "name", "level", "star" };
        Assert.Equal(new[] { "Archer", "3", "5" }, card.Select(t => Get<UnityEngine.UI.Text>("loadingPlayer_a_" + t).text));
        Assert.Equal(BotGeneratorScript.cubeName, Get<UnityEngine.UI.Text>("loadingPlayer_b_name").text);
        Assert.True(Active("loadingPlayer_a_cube/Faces/2"));
        Assert.True(Active("loadingPlayer_a_helmets/12"));
        Assert.True(Active("loadingPlayer_a_weapons/Weapon_Mace"));
        // A rating of 1650 gives the rock contour; the bot's card shows wood.
        Assert.Equal("contour_rock", Get<UnityEngine.UI.Image>("contour_ranked_player_1").sprite.name);
        Assert.Equal("contour_wood", Get<UnityEngine.UI.Image>("contour_ranked_player_2").sprite.name);

        // Seven seconds later the versus canvas is gone, the player is at spawn_1, the bot is
        // controlled by BotScript and two players are counted.
        Do("wait 7");
        Assert.False(Active("Canvas_versus"));
        Assert.Equal(Position("spawn_1"), Position("PlayerArrow(Clone)"));
        Assert.Equal(2, Get<ScoreScript>("score").nbr_player);
        Assert.True(Get<BotScript>("PlayerArrow(Clone)#2").enabled);
    }

    [Fact]
    public void The_master_picks_one_map_when_player_two_is_ready_or_after_twenty_polls()
    {
        Play("duel");
        Do("join", "wait 3");
        // A map of 9 followed by -1 keeps the state at loading with all nine maps shown; player
        // two's ready call settles one map within 0.6 s.
        Do("call WaitingRoom WaitingRoomScript.mapSelected 9", "call WaitingRoom WaitingRoomScript.mapSelected -1");
        Assert.Equal("loading", State);
        Assert.Equal(9, Levels.Length);
        Do("call WaitingRoom WaitingRoomScript.setReadyP2", "wait 0.6");
        Assert.Equal("game", State);
        Assert.Single(Levels);

        Do("pause");
        Play("duel");
        // Without a ready call, the state is still loading 10.4 s after the join and reaches game
        // a second later.
        Do("join", "wait 1.1", "wait 9.3");
        Assert.Equal("loading", State);
        Do("wait 1");
        Assert.Equal("game", State);
        Assert.Single(Levels);
    }

    [Fact]
    public void Each_card_takes_its_contour_from_the_rating()
    {
        Play("duel", Joined + 15 + 2.5f);
        PhotonView view = Get<PhotonView>("WaitingRoom");
        // Ratings at each contour's edge: 1599 wood, 1600 rock, 1700 bronze, 1999 silver, 2000
        // gold, 2200 diamond. Each is sent as the last argument of the loading call for player 2.
        foreach (object[] c in new[] { new object[] { 1599, "wood" }, new object[] { 1600, "rock" }, new object[] { 1700, "bronze" }, new object[] { 1999, "silver" }, new object[] { 2000, "gold" }, new object[] { 2200, "diamond" } })
        {
            view.RPC("ShowStuffLoading", PhotonTargets.All, 2, "Rival", 4, 1, 0, 0, 0, 0, -1, -1, "bow", c[0]);
            Assert.Equal("contour_" + c[1], Get<UnityEngine.UI.Image>("contour_ranked_player_2").sprite.name);
        }
        Assert.Equal("Rival", Get<UnityEngine.UI.Text>("loadingPlayer_b_name").text);
    }

    [Fact]
    public void A_player_who_leaves_during_loading_hands_the_win_once_the_level_shows()
    {
        Play("duel");
        // The other player leaves 3 s after joining. No end score is logged while loading; the win
        // is logged once the level shows, 8 s later.
        Do("join", "wait 3", "leave 2", "wait 9");
        Assert.False(Logged("END SCORE"));
        Assert.Equal("level", Application.loadedLevelName);

        Do("wait 8");
        Assert.True(Logged("END SCORE - win_1vs1"));
    }

    [Fact]
    public void In_free_for_all_the_count_drops_and_the_last_one_left_wins_at_once()
    {
        Play("ffa");
        // Four players reach the game. Two leaving drop the count to 2 with the match still
        // running, and the third leaving wins it at once.
        Do("join", "join", "join", "wait 25");
        Assert.Equal("game", State);

        Do("leave 2", "leave 3");
        Assert.Equal("2", Do("get WaitingRoom WaitingRoomScript.count_player"));
        Assert.False(Get<ScoreScript>("score").isOver());
        Do("leave 4");
        Assert.Equal(GameStateScript.state.win_ffa_1, GameStateScript.curr_state);
    }

    [Fact]
    public void A_player_who_fills_a_free_for_all_room_loads_the_level_once_on_the_masters_call()
    {
        // The player fills a four-place room opened elsewhere. The count message alone loads
        // nothing; the master's GameReady loads level_ffa exactly once.
        Do("open myLobby 4 2");
        Play("ffa");
        Do("join", "join", "send 1 WaitingRoom nbr_player 4", "wait 2");
        Assert.Equal("waiting", Application.loadedLevelName);
        Do("send 1 WaitingRoom GameReady false", "wait 3");
        Assert.Equal(1, Count("Loading scene level_ffa"));
    }

    [Fact]
    public void A_dropped_connection_shows_panel_deco_and_an_unreachable_server_the_connection_panel()
    {
        Play("duel");
        // A drop 4 s after Play shows the connection issue panel, while a drop in the level shows
        // panel_deco.
        Do("drop");
        Assert.True(Active("panel_connection_issue"));

        Do("pause");
        Play("duel", Joined + 18);
        Assert.False(Active("panel_deco"));
        Do("drop");
        Assert.True(Active("panel_deco"));

        // Offline, Play shows the connection panel and makes no room.
        Do("pause", "offline");
        Play("duel");
        Assert.True(Active("panel_connection_issue"));
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void The_tutorial_spawns_the_cube_offline_and_all_stars_end_it_in_the_menu()
    {
        // The daily panel is hidden before the tutorial, which runs offline in a local room with
        // the cube spawned.
        Do("wait 1");
        Assert.False(Active("daily_all"));
        Play("tutorial", 1);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.NotNull(PhotonNetwork.room);
        Assert.NotNull(Commands.Find("PlayerArrow(Clone)"));

        // Touching star_1 twice and then star_2 does not finish the tutorial.
        Do("hit star_1 PlayerArrow(Clone)", "hit star_1 PlayerArrow(Clone)", "hit star_2 PlayerArrow(Clone)");
        Assert.Equal("tutorial", Application.loadedLevelName);
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial_fk", 0));

        // star_3 finishes it: the menu returns, tutorial_fk and tutorial_kub are set to 1, and the
        // daily panel shows.
        Do("hit star_3 PlayerArrow(Clone)", "wait 1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_fk", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_kub", 0));
        Assert.True(Active("daily_all"));
    }

    [Fact]
    public void The_app_sent_to_the_background_saves_leaves_and_returns_to_the_menu()
    {
        // PlayerPrefs is pointed at a temporary file so the save made on pause can be read back.
        string file = Path.GetTempFileName();
        PlayerPrefs.Path = file;
        Play("duel");
        Settings.myLevel = 4;
        // Pause in the waiting room returns to the menu offline, with myLevel written to the file.
        Do("pause");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.False(PhotonNetwork.connected);
        Assert.Contains("myLevel", File.ReadAllText(file));

        Play("duel", Joined + 18);
        Assert.Equal("level", Application.loadedLevelName);
        // Pause in the level also returns to the menu and leaves no WaitingRoom, yet a later Play
        // still gets a room.
        Do("pause");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Null(Commands.Find("WaitingRoom"));
        Play("duel");
        Assert.NotNull(PhotonNetwork.room);
        File.Delete(file);
    }
}

public class SkillTests : GameTest
{
    /// <summary>
    /// These tests start in the skill scene instead of the menu.
    /// </summary>
    public SkillTests() : base("skill") { }

    [Fact]
    public void The_skill_scene_puts_the_master_on_the_left()
    {
        Do("wait 1");
        // As master, the player spawns on the left at (-6.8, -4.5, 0).
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(new Vector3(-6.8f, -4.5f, 0), Get<Transform>("PlayerArrow(Clone)").position);
    }

    [Fact]
    public void The_skill_scene_puts_a_player_who_joins_on_the_right()
    {
        // With a two-place room opened elsewhere, the player joins as 2 and spawns on the right at
        // (6.8, -4.5, 0).
        Do("open \"\" 2 0", "wait 1");
        Assert.Equal(2, PhotonNetwork.player.ID);
        Assert.Equal(new Vector3(6.8f, -4.5f, 0), Get<Transform>("PlayerArrow(Clone)").position);
    }
}
