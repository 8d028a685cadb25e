/*
 * Plays whole matches through the host's typed commands and checks what the game shows: cube
 * movement, arrow force, kills, score rows, the end of a duel and its rating changes, the bot,
 * supply boxes, the smash cube, latency slowdown, the pause panel, cameras and remote cubes. Most
 * tests reach the level with BotMatch or HumanMatch. They then use Shoot to fire the player's
 * arrow and make it touch a named object. Timing comes only from 'wait' commands, so each
 * assertion depends on the seconds waited before it.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The match, played from the menu through the waiting room into the level, with typed commands.</summary>
public class MatchTests : GameTest
{
    /// <summary>
    /// The player's cube is the first clone of the prefab; the other cube, bot or remote, is found
    /// with the '#2' suffix that names the second object of that name.
    /// </summary>
    const string Me = "PlayerArrow(Clone)", Bot = "PlayerArrow(Clone)#2";

    /// <summary>A duel from the menu; nobody joins, so the bot comes (15 s below level 5, 45 s below 20).</summary>
    static void BotMatch(int level = 1)
    {
        Settings.myLevel = level;
        // Level 1 waits 30 s: the bot arrives at 15 s and the rest covers loading. From level 5
        // the bot comes later, so the wait is 60 s.
        Do("call GameState GameStateScript.Play duel", "wait " + (level < 5 ? 30 : 60));
    }

    /// <summary>A duel that a player elsewhere joins; the level starts without his ready call.</summary>
    static void HumanMatch()
    {
        // The join comes 4 s in, once the waiting room is reached; the 20 s after it cover the map
        // choice and loading.
        Do("call GameState GameStateScript.Play duel", "wait 4", "join", "wait 20");
    }

    static int Arrows(string name = "Arrow(Clone)")
    {
        // Counts engine objects with exactly this name, so the same helper counts arrows, boxes,
        // smash cubes or the bot's projectiles.
        return Engine.Objects.Count(o => o.name == name);
    }

    /// <summary>The player aims right, holds fire, releases it, and the new arrow touches the target.</summary>
    static Arrow Shoot(string target, string hold = "0.2")
    {
        // Fire with 1,0 aims right; the hold time sets the force, 0.2 s by default, and the
        // release is what launches.
        Do("call " + Me + " PlayerController.On_JoystickFire 1,0", "wait " + hold, "call " + Me + " PlayerController.On_JoystickFireEnd");
        // Clones of one name are numbered in order, so right after the launch the newest arrow
        // carries the current count.
        Arrow arrow = Get<Arrow>("Arrow(Clone)#" + Arrows());
        // The 'hit' command makes the arrow touch the target at once, so no flight time has to be
        // waited.
        Do("hit Arrow(Clone)#" + Arrows() + " " + target);
        return arrow;
    }

    static string Text(string name)
    {
        return Get<Text>(name).text;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // Positions reached by moving over frames are compared within 0.05 units rather than
        // exactly.
        Assert.True(Vector3.Distance(expected, actual) < 0.05f, expected + " expected, " + actual + " found");
    }

    static Vector3 At(string name)
    {
        return Commands.Find(name).transform.position;
    }

    [Fact]
    public void The_joystick_moves_jumps_and_turns_the_cube_and_a_held_fire_launches_the_arrow()
    {
        BotMatch();
        // Moving left for 1 s brings the cube to x between -14.2 and -14; a negative rotation y
        // means it faces left.
        Do("call " + Me + " PlayerController.On_JoystickMove -1,0", "wait 1");
        Assert.InRange(At(Me).x, -14.2f, -14f);
        Assert.True(Get<Transform>(Me).rotation.y < 0);
        // Pushing up is a jump: the vertical velocity is 7 at once, with no wait.
        Do("call " + Me + " PlayerController.On_JoystickMove 0,1");
        Assert.Equal(7f, Get<Rigidbody>(Me).velocity.y, 3);

        // A 1 s hold gives a force of 1500, which shows as a velocity of 30 along x for an arrow
        // aimed right.
        Do("call " + Me + " PlayerController.On_JoystickFire 1,0", "wait 1", "call " + Me + " PlayerController.On_JoystickFireEnd");
        Assert.Equal(1500f, Get<Arrow>("Arrow(Clone)").forceLaunch);
        Assert.Equal(30f, Get<Rigidbody>("Arrow(Clone)").velocity.x, 3);
    }

    [Fact]
    public void The_force_grows_with_the_load_time_to_a_cap_and_with_the_weapon_level_and_a_release_alone_shoots_nothing()
    {
        // Weapon slot 3 at level 10 is saved before the match so the player loads with it.
        ObscuredPrefs.SetInt("weapon_pos", 3);
        ObscuredPrefs.SetInt("level_3", 10);
        BotMatch();
        // A release with no earlier fire press launches no arrow.
        Do("call " + Me + " PlayerController.On_JoystickFireEnd");
        Assert.Equal(0, Arrows());
        // A 0.1 s hold gives about 885. A 3 s hold, past the cap, gives 1545 with this weapon
        // level, above the 1500 that a 1 s hold gives with the default weapon.
        Assert.InRange(Shoot("ground", "0.1").forceLaunch, 884f, 886f);
        Assert.Equal(1545f, Shoot("ground", "3").forceLaunch);
    }

    [Fact]
    public void An_arrow_kills_the_cube_it_hits_and_scores_the_shooter_and_the_cube_comes_back()
    {
        BotMatch();
        Shoot(Bot);
        // The hit cube's body hides at once and the shooter's score reads 1.
        Assert.False(Active("body#2"));
        Assert.Equal("1", Text("score_text"));
        // 2.1 s later the body is back, at (9.36, -1, 0).
        Do("wait 2.1");
        Assert.True(Active("body#2"));
        Assert.Equal(new Vector3(9.36f, -1, 0), At(Bot));
    }

    [Fact]
    public void Waiting_room_arrows_kill_nobody_a_shield_takes_one_hit_an_own_shot_costs_a_point_and_the_dead_do_nothing()
    {
        // Four seconds into a duel the player is alone in the waiting room, where his own arrow
        // leaves him alive.
        Do("call GameState GameStateScript.Play duel", "wait 4");
        Shoot(Me);
        Assert.True(Active("body"));

        // After the bot is launched and 8 s pass, the level runs; buff 0 gives the other cube its
        // shield.
        Do("call WaitingRoom WaitingRoomScript.LaunchBotPlayer", "wait 8", "call " + Bot + " PlayerController.ReceiveBuff 0");
        Assert.True(Active("shield#2"));
        // The first hit only breaks the shield: the body stays and no score is shown yet.
        Shoot(Bot);
        Assert.False(Active("shield#2"));
        Assert.True(Active("body#2"));
        Assert.Equal(string.Empty, Text("score_text"));
        Shoot(Bot);
        Assert.False(Active("body#2"));
        // A shot at himself kills the player and takes back the point from the kill before, so the
        // text reads 0.
        Shoot(Me);
        Assert.Equal("0", Text("score_text"));
        Assert.False(Active("body"));

        // While dead, moving and firing change neither the position nor the arrow count.
        Vector3 before = At(Me);
        int arrows = Arrows();
        Do("call " + Me + " PlayerController.On_JoystickMove 1,0", "call " + Me + " PlayerController.On_JoystickFire 1,0", "wait 1",
            "call " + Me + " PlayerController.On_JoystickFireEnd");
        Assert.Equal(before, At(Me));
        Assert.Equal(arrows, Arrows());
    }

    /// <summary>The player's five kills of the other cube, which win a duel.</summary>
    static void FiveKills()
    {
        for (int i = 0; i < 5; i++)
        {
            // Every kill after the first waits 2.1 s so the other cube has respawned first.
            Do(i > 0 ? "wait 2.1" : string.Empty);
            Shoot(Bot);
        }
    }

    [Fact]
    public void Five_kills_end_the_duel_the_players_stop_and_four_seconds_later_the_menu_counts_the_game()
    {
        BotMatch();
        FiveKills();
        // The fifth kill shows the finish panel, hides the move joystick and disables the bot.
        Assert.True(Active("finish"));
        Assert.False(Active("joystick_move"));
        Assert.False(Get<BotScript>(Bot).enabled);
        Vector3 before = At(Me);
        // The player can no longer move, the dead cube stays hidden, and the level is still loaded
        // 3 s later.
        Do("call " + Me + " PlayerController.On_JoystickMove 1,0", "wait 3");
        Assert.Equal(before, At(Me));
        Assert.False(Active("body#2"));
        Assert.Equal("level", Application.loadedLevelName);
        // By 4.1 s the menu is back, the network is closed, the state is reset and one played game
        // is counted.
        Do("wait 1.1");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal(GameStateScript.state.none, GameStateScript.curr_state);
        Assert.Equal(1, Settings.myPlayGame);
    }

    [Fact]
    public void The_fifth_game_opens_the_rate_prompt_at_the_menu_and_rate_opens_the_store()
    {
        // Four counted games make this match the fifth, which opens the rate prompt once the menu
        // returns after 4.1 s.
        Settings.myPlayGame = 4;
        BotMatch();
        FiveKills();
        Do("wait 4.1");
        Assert.True(Active("panel_rate"));
        Do("call panel_rate PanelRateScript.Rate");
        // Rating logs an analytics event with category Rate, action Panel and label Rate_5, then
        // opens the store link.
        Assert.True(Logged("Rate / Panel / Rate_5") && Logged("Application.OpenURL " + GameSettingsScript.google_play_link));
        Assert.False(Active("panel_rate"));
    }

    [Fact]
    public void The_rows_sort_by_score()
    {
        BotMatch();
        // The first row clone is the player's and the second is the bot's. Rows sit 40 units
        // apart, with the leader at y 0.
        Transform mine = Commands.Find("PlayerScoreUI(Clone)").transform, bots = Commands.Find("PlayerScoreUI(Clone)#2").transform;
        Assert.Equal(0, mine.localPosition.y);
        // Two points for 9 put that row above the player's row at 2-0.
        Do("call score ScoreScript.Player_score 9", "call score ScoreScript.Player_score 9");
        Assert.Equal(0, bots.localPosition.y);
        Assert.Equal(-40, mine.localPosition.y);
        // Two points for the player and one taken from the other make it 2-1, so the player's row
        // returns to the top.
        Do("call score ScoreScript.Player_score 1", "call score ScoreScript.Player_score 1", "call score ScoreScript.Player_decrease 9");
        Assert.Equal(0, mine.localPosition.y);
        Assert.Equal(-40, bots.localPosition.y);
    }

    [Fact]
    public void A_duel_ends_at_five_in_the_local_rows_defeat_and_free_for_all_only_at_ten()
    {
        BotMatch();
        // Four rounds of one point each make 4-4, and the duel is still running.
        for (int i = 0; i < 4; i++)
            Do("call score ScoreScript.Player_score 1", "call score ScoreScript.Player_score 9");
        Assert.False(ScoreScript.over);
        // The other side's fifth point ends the duel as a defeat for the player.
        Do("call score ScoreScript.Player_score 9");
        Assert.True(ScoreScript.over);
        Assert.Equal(GameStateScript.state.defeat_1vs1, GameStateScript.curr_state);
        // Points after the end are ignored, so the text stays at 4.
        Do("call score ScoreScript.Player_score 1");
        Assert.Equal("4", Text("score_text"));

        // After 4.1 s back at the menu, a second bot match is switched to free for all: nine
        // points are not enough, and the tenth wins.
        Do("wait 4.1");
        BotMatch();
        GameStateScript.curr_game = GameStateScript.game.ffa;
        for (int i = 0; i < 9; i++)
            Do("call score ScoreScript.Player_score 1");
        Assert.False(ScoreScript.over);
        Do("call score ScoreScript.Player_score 1");
        Assert.Equal(GameStateScript.state.win_ffa_1, GameStateScript.curr_state);
    }

    [Fact]
    public void A_ranked_win_gives_back_the_stake_with_the_elo_gain_against_the_rating_sent_and_extends_the_streak_and_a_defeat_ends_it()
    {
        Settings.myRating = 1600;
        Settings.myRankedWin = 2;
        // A remote player joins the ranked match with rating 1700, reports ready and places his
        // cube at (8,-4).
        Do("call GameState GameStateScript.Play ranked", "wait 4", "join", "wait 2", "send 2 WaitingRoom sendRating 1700", "send 2 WaitingRoom setReadyP2",
            "wait 7", "remote 2 8,-4");
        // The stake of 20 is taken as the match begins: 1600 - 20 = 1580.
        Assert.Equal(1580, Settings.myRating);
        FiveKills();
        Do("wait 4.1");
        Assert.Equal("menu", Application.loadedLevelName);
        // The win returns the 20 and adds 19 from the rating gap: 1580 + 20 + 19 = 1619. The
        // streak rises from 2 to 3.
        Assert.Equal(1619, Settings.myRating);
        Assert.Equal(3, Settings.myRankedWin);

        // Nobody joins the second ranked match, so the bot comes at 60 s; by 75 s the streak is
        // already 0.
        Do("call GameState GameStateScript.Play ranked", "wait 75");
        Assert.Equal(0, Settings.myRankedWin);
        for (int i = 0; i < 5; i++)
            Do("call score ScoreScript.Player_score 9");
        Do("wait 4.1");
        Assert.Equal(1599, Settings.myRating);
        Assert.Equal(0, Settings.myRankedWin);
        Assert.Equal(2, Settings.myPlayGame);
    }

    [Fact]
    public void The_bot_has_a_made_up_name_and_weapon_walks_turns_at_the_walls_jumps_obstacles_and_shoots_at_the_player()
    {
        BotMatch();
        BotScript bot = Get<BotScript>(Bot);
        // The name on the bot's card is the generated name: a capital letter, then at least four
        // lower-case letters or digits.
        Assert.Equal(BotGeneratorScript.cubeName, Text("pseudo#2"));
        Assert.Matches("^[A-Z][a-z0-9]{4,}$", BotGeneratorScript.cubeName);
        Assert.Equal(Get<Transform>(Me), bot.enemy);
        float x = At(Bot).x;
        // The bot walks left more than 1 unit in 0.5 s.
        Do("wait 0.5");
        Assert.True(At(Bot).x < x - 1);
        // The left detector touching a wall turns the bot right. The right detector touching an
        // obstacle makes it jump, and touching the right wall turns it left.
        Do("hit detector_left#2 wall_left", "wait 0.5");
        Assert.Equal(BotScript.direction.right, bot.curr_dir);
        Assert.True(Get<Transform>(Bot).rotation.y > 0);
        Do("hit detector_right#2 obstacle");
        Assert.True(Get<Rigidbody>(Bot).velocity.y > 0);
        Do("hit detector_right#2 wall_right");
        Assert.Equal(BotScript.direction.left, bot.curr_dir);

        // Within 3 s the bot fires at least one more projectile of its generated type, owned by
        // its own controller.
        int shots = Arrows(BotGeneratorScript.projectiles + "(Clone)");
        Do("wait 3");
        Arrow shot = Engine.Objects.Last(o => o.name == BotGeneratorScript.projectiles + "(Clone)").GetComponent<Arrow>();
        Assert.True(Arrows(BotGeneratorScript.projectiles + "(Clone)") > shots);
        Assert.Equal(Get<PlayerController>(Bot), shot.myPlayer);
    }

    [Fact]
    public void Once_it_leads_the_bot_aims_higher_after_one_kill_when_easy_and_three_when_medium()
    {
        // Level 1 is easy and level 15 medium; each level runs its own bot match, which is left
        // through the pause panel at the end.
        foreach (int level in new[] { 1, 15 })
        {
            BotMatch(level);
            // The bot is held still at (4,-4) so its aim can be read; aim_y starts at 3.
            Do("set " + Bot + " PlayerController.speed 0", "set " + Bot + " Transform.position 4,-4", "wait 5");
            BotScript bot = Get<BotScript>(Bot);
            Assert.Equal(3, bot.aim_y);
            int lead = level == 1 ? 1 : 3;
            // Each projectile hit on the player is one more kill for the bot. aim_y stays below 4
            // until the kill number reaches lead: for level 15 it stays low after kills 1 and 2
            // and rises after kill 3.
            for (int kill = 1; kill <= lead; kill++)
            {
                Do("hit " + BotGeneratorScript.projectiles + "(Clone) " + Me, "wait 3");
                Assert.Equal(kill < lead, bot.aim_y < 4);
            }
            Do("call panel_pause PanelPauseScript.Leave", "wait 1");
        }
    }

    [Fact]
    public void A_box_falls_an_arrow_cuts_its_parachute_and_the_cube_touching_it_takes_a_buff()
    {
        BotMatch();
        Do("wait 30");
        BoxScript box = Get<BoxScript>("Box(Clone)");
        // Thirty seconds into the level a box is present at y 9.
        Assert.Equal(9, box.transform.position.y);
        // Cutting the parachute sets the box's speed to 25 and plays cut_parachute.
        Shoot("box_trigger");
        Assert.Equal(25, box.speed);
        Assert.Equal("cut_parachute", box.GetComponent<Animator>().state);
        // The touching player gets at least one of shield, double size or fire, and the box visual
        // hides. 3.1 s later the box is destroyed, which Unity's bool conversion reports as false.
        Do("hit " + Me + " box_trigger");
        Assert.Contains("True", new[] { "shield", "doubleSize", "fire" }.Select(f => Do("get " + Me + " PlayerController." + f)));
        Assert.False(Active("box_visual"));
        Do("wait 3.1");
        Assert.False(box);
    }

    [Fact]
    public void Boxes_pop_every_12_to_30_seconds_the_smash_cube_once_a_box_lands_only_under_its_parachute_and_an_arrow_explodes_it()
    {
        BotMatch();
        // start is the moment the level loaded, so the loop samples the first 100 s of the level
        // in 0.5 s steps.
        float start = Time.time - Time.timeSinceLevelLoad, last = start;
        float smash = 0;
        while (Time.time < start + 100)
        {
            int boxes = Arrows("Box(Clone)");
            Do("wait 0.5");
            if (Arrows("Box(Clone)") > boxes)
            {
                // A box counts from the step where it is first seen, so the 11.5 to 30.6 window
                // widens 12 to 30 s by the half-second sampling.
                Assert.InRange(Time.time - last, 11.5f, 30.6f);
                last = Time.time;
            }
            if (smash == 0 && Arrows("Smash_cube(Clone)") > 0)
                smash = Time.time - start;
        }
        // The smash cube appears between 18 and 36.6 s in, and only once in 100 s.
        Assert.InRange(smash, 18, 36.6f);
        Assert.Equal(1, Arrows("Smash_cube(Clone)"));

        // A landed box hides its parachute; an arrow then leaves its speed at 40 rather than the
        // 25 of a cut.
        Do("hit Box(Clone) ground");
        Assert.Equal("hide_parachute", Get<Animator>("Box(Clone)").state);
        Shoot("box_trigger");
        Assert.Equal(40, Get<BoxScript>("Box(Clone)").speed);
        // The second box is cut while still falling and keeps cut_parachute after it lands.
        Shoot("box_trigger#2");
        Do("hit Box(Clone)#2 ground");
        Assert.Equal("cut_parachute", Get<Animator>("Box(Clone)#2").state);

        // The third box sits between the cubes: the bot 2 units away dies in the blast, the player
        // 8 units away lives, and the shooter scores.
        Do("set Box(Clone)#3 Transform.position 0,-4", "set " + Bot + " Transform.position 2,-4", "set " + Me + " Transform.position -8,-4");
        Shoot("Box(Clone)#3");
        Assert.False(Active("body#2"));
        Assert.True(Active("body"));
        Assert.Equal("1", Text("score_text"));
    }

    [Fact]
    public void A_box_that_pops_once_a_late_player_is_in_scores_his_death_for_the_shooter()
    {
        HumanMatch();
        // The late player's cube is placed at (2,-4), then the loop waits for a new box to pop.
        Do("remote 2 2,-4");
        int boxes = Arrows("Box(Clone)");
        while (Arrows("Box(Clone)") == boxes)
            Do("wait 0.5");
        string box = "Box(Clone)#" + Arrows("Box(Clone)");
        // With the box placed 2 units from that cube, the blast kills the cube and the point goes
        // to the player.
        Do("set " + box + " Transform.position 0,-4", "set " + Me + " Transform.position -8,-4");
        Shoot(box);
        Assert.False(Active("body#2"));
        Assert.Equal("1", Text("score_text"));
    }

    [Fact]
    public void A_double_size_arrow_is_twice_as_big_and_a_fire_arrow_explodes_where_it_hits_killing_the_cubes_around()
    {
        BotMatch();
        // With the bot fixed at (5,-4), buff 1 makes the next arrow scale 2, and the arrow after
        // it is back to 1.
        Do("set " + Bot + " PlayerController.speed 0", "set " + Bot + " Transform.position 5,-4", "call " + Me + " PlayerController.ReceiveBuff 1");
        Assert.Equal(new Vector3(2, 2, 2), Shoot("ground").transform.localScale);
        Assert.Equal(new Vector3(1, 1, 1), Shoot("ground").transform.localScale);

        // Buff 2 lights the arrow's Fire particles. Moved to (3,-4) and touching the ground, it
        // kills the bot 2 units away but not the player.
        Do("call " + Me + " PlayerController.ReceiveBuff 2", "call " + Me + " PlayerController.On_JoystickFire 1,0", "wait 0.2", "call " + Me + " PlayerController.On_JoystickFireEnd");
        Arrow fire = Get<Arrow>("Arrow(Clone)#" + Arrows());
        Assert.True(fire.transform.Find("Fire").GetComponent<ParticleSystem>().isPlaying);
        fire.transform.position = new Vector3(3, -4, 0);
        Do("hit Arrow(Clone)#" + Arrows() + " ground");
        Assert.False(Active("body#2"));
        Assert.True(Active("body"));
        Assert.Equal("1", Text("score_text"));
    }

    [Fact]
    public void The_smash_cube_comes_two_hits_mark_it_and_the_third_destroys_it_and_scores_the_shooter()
    {
        BotMatch();
        // Twenty-six more seconds bring the smash cube.
        Do("wait 26");
        SmashCubeScript smash = Get<SmashCubeScript>("Smash_cube(Clone)");
        // Two hits only count touches; the third destroys the cube within 0.1 s and scores.
        Shoot("Smash_cube(Clone)");
        Shoot("Smash_cube(Clone)");
        Assert.Equal(2, smash.getTouch());
        Assert.True(smash);
        Shoot("Smash_cube(Clone)");
        Do("wait 0.1");
        Assert.False(smash);
        Assert.Equal("1", Text("score_text"));
    }

    [Fact]
    public void A_ping_above_220_slows_the_match_to_half_speed_with_the_latency_icon_until_it_falls_again()
    {
        HumanMatch();
        // A ping of 300 halves the time scale and shows the icon within 0.5 s; a ping of 100
        // restores both.
        Do("ping 300", "wait 0.5");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Active("icon_latency"));
        Do("ping 100", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("icon_latency"));
    }

    [Fact]
    public void A_ping_of_220_changes_nothing_only_the_slow_client_restores_a_leaving_player_resets_and_a_bot_match_never_slows()
    {
        HumanMatch();
        // A ping of exactly 220 keeps full speed.
        Do("ping 220", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        // A GameSpeed 0.5 call slows the match even with a ping of 50, and this client's low ping
        // does not undo it.
        Do("ping 50", "call score ScoreScript.GameSpeed 0.5", "wait 1");
        Assert.Equal(0.5f, Time.timeScale);
        // The other player leaving restores speed 1. After 4.1 s the menu is back for a bot match,
        // which stays at full speed even at 300.
        Do("leave 2");
        Assert.Equal(1f, Time.timeScale);
        Do("wait 4.1", "ping 50");

        BotMatch();
        Do("ping 300", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active("icon_latency"));
    }

    [Fact]
    public void The_pause_button_opens_and_closes_the_panel_and_leave_returns_to_the_menu_offline()
    {
        BotMatch();
        // Show_panel toggles: the first call opens the pause view and close button, and the second
        // hides both.
        Do("call panel_pause PanelPauseScript.Show_panel");
        Assert.True(Active("pause_all"));
        Assert.True(Active("pause_close"));
        Do("call panel_pause PanelPauseScript.Show_panel");
        Assert.False(Active("pause_all"));
        Assert.False(Active("pause_close"));
        Do("call panel_pause PanelPauseScript.Leave");
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void The_follow_camera_follows_the_cube_the_level_camera_frames_the_players_and_a_death_shakes_it()
    {
        // Alone in the waiting room, after moving right and stopping, the camera sits at the cube
        // plus (0, 4.36, -17.5).
        Do("call GameState GameStateScript.Play duel", "wait 4", "call " + Me + " PlayerController.On_JoystickMove 1,0", "wait 1", "call " + Me + " PlayerController.On_JoystickMove 0,0", "wait 2");
        Near(At(Me) + new Vector3(0, 4.36f, -17.5f), At("Main Camera"));

        // In the level, with the bot held at (4,-4), the camera frames both cubes near
        // (-2,-2.1,0); with the bot at y 12 the camera's height is 3.7.
        Do("call WaitingRoom WaitingRoomScript.LaunchBotPlayer", "wait 8", "set " + Bot + " PlayerController.speed 0", "set " + Bot + " Transform.position 4,-4", "wait 3");
        Near(new Vector3(-2, -2.1f, 0), At("Main Camera"));
        Do("set " + Bot + " Transform.position 4,12", "wait 3");
        Assert.Equal(3.7f, At("Main Camera").y);

        // The player's death offsets the inner Camera, which is back at zero 0.2 s later.
        Shoot(Me);
        Assert.NotEqual(Vector3.zero, Get<Transform>("Camera").localPosition);
        Do("wait 0.2");
        Assert.Equal(Vector3.zero, Get<Transform>("Camera").localPosition);
    }

    [Fact]
    public void A_remote_cube_moves_smoothly_toward_the_positions_its_owner_sends()
    {
        HumanMatch();
        // The owner sends x 4, then x 6 a second later. The cube is not driven by its own
        // controller, sits between 4.5 and 5.5 right after the second position, and reaches 6 at
        // 0.2 s.
        Do("remote 2 4,-4", "wait 1", "remote 2 6,-4");
        Assert.False(Get<PlayerController>(Bot).enabled);
        Assert.InRange(At(Bot).x, 4.5f, 5.5f);
        Do("wait 0.2");
        Assert.Equal(6, At(Bot).x, 2);
    }

    [Fact]
    public void The_ping_shown_refreshes_every_half_second()
    {
        BotMatch();
        Do("ping 120");
        // The shown ping stays 50 until the next refresh; the loop waits for that refresh so the
        // next half-second period starts there.
        Assert.Equal("50", Text("ping"));
        while (Text("ping") == "50")
            Do("wait 0.02");
        // A ping of 140 set just after a refresh is not shown at 0.46 s but is shown at 0.52 s.
        Do("ping 140", "wait 0.46");
        Assert.Equal("120", Text("ping"));
        Do("wait 0.06");
        Assert.Equal("140", Text("ping"));
    }
}
