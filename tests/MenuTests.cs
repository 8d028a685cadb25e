/*
 * Drives the menu scene through the GameTest harness. Each test sets Settings fields or saved
 * preferences, opens panels or reloads the menu with a match result, and taps script methods with
 * "call" commands. It then checks Settings, saved prefs, active objects, label texts and logged
 * lines. The helpers at the top wrap those commands: Restart relaunches the game on the prefs
 * saved so far, Menu reloads the scene with a result to settle, Open activates a panel, and Shop
 * sends ShopScript taps. Store tests first buy without calling PayNextPurchase, to show nothing is
 * credited, and then pay before each buy.
 */
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Bought in a loop in both store tests, where together they must credit 5 + 12 + 25 + 65 = 107
    /// new chests.
    /// </summary>
    static readonly string[] packs = { "Select_2_chests", "Select_5_chests", "Select_15_chests", "Select_40_chests" };

    /// <summary>
    /// Whole days since the Unix epoch in UTC, by integer division of seconds by 86400; 172800
    /// seconds gives day 2. Tests store Day - 1 or Day - 2 under "day_reward" to mean yesterday or
    /// a two-day gap.
    /// </summary>
    static int Day { get { return (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400); } }

    /// <summary>The app starts again on the preferences set so far, as a player reopening it.</summary>
    static void Restart()
    {
        // The prefs set so far are written to a fresh temp file, and Game.Start reads that file as
        // a new launch would.
        string path = Path.GetTempFileName();
        PlayerPrefs.Path = path;
        PlayerPrefs.Save();
        Game.Start(path);
        // The path is cleared before the temp file is deleted, so PlayerPrefs is left with no path
        // pointing at it.
        PlayerPrefs.Path = null;
        File.Delete(path);
        // Gives the restarted game half a second of play, so start-up checks such as the bonus
        // expiry have run before the caller asserts.
        Do("wait 0.5");
    }

    /// <summary>The menu loads again, as at a match's end, with that result to settle.</summary>
    static void Menu(GameStateScript.state result = GameStateScript.state.none)
    {
        // The result is set before the scene loads so the menu's scripts find it when they start;
        // the default none means no match result to count.
        GameStateScript.curr_state = result;
        Application.LoadLevel("menu");
        Do("wait 0.2");
    }

    static string Text(string name) { return Get<Text>(name).text; }

    static void Open(string panel) { Do("call " + panel + " GameObject.SetActive true"); }

    /// <summary>
    /// Each tap becomes "call panel_shop ShopScript.&lt;tap&gt;" in order; a tap may carry an
    /// argument after a space, as "Buy_bonus_7days 30".
    /// </summary>
    static void Shop(params string[] taps)
    {
        foreach (string tap in taps)
            Do("call panel_shop ShopScript." + tap);
    }

    [Fact]
    public void Shop_sells_one_chest_for_100_gold_and_less_gold_buys_nothing()
    {
        // 150 gold buys one 100-gold chest and leaves 50, and 50 gold is not enough for a second
        // one.
        Settings.myGold = 150;
        Open("panel_shop");
        Shop("Select_1_chest", "buy");

        Assert.Equal(1, Settings.myChest);
        Assert.Equal(50, Settings.myGold);
        Assert.True(Active("shop_bought_chest"));

        // ClosePanelBought hides the confirmation first, so its staying hidden after the second
        // buy shows that buy did nothing.
        Shop("ClosePanelBought", "Select_1_chest", "buy");
        Assert.False(Settings.myChest != 1 || Settings.myGold != 50 || Active("shop_bought_chest"));
    }

    [Fact]
    public void Paid_packs_bonus_and_arena_are_credited_only_once_paid()
    {
        // The first round asks for a chest pack, a 30-day bonus and the arena without paying; the
        // requests are logged but nothing may be credited.
        Open("panel_shop");
        Open("panel_arena");
        Shop("Select_2_chests", "buy", "Buy_bonus_7days 30");
        Do("call panel_arena PanelArenaScript.Pay_realMoney_arena", "wait 0.5");
        Assert.True(Logged("purchase of chest_2 asked") && Logged("purchase of bonus_30 asked") && Logged("purchase of arena asked"));
        Assert.Equal(0, Settings.myNewChest);
        Assert.False(CheckBonusScript.bonus || Settings.myArena || Active("shop_bought_chest"));

        foreach (string pack in packs)
        {
            // Paying the next purchase before each buy lets exactly that request succeed.
            GoogleIAB.PayNextPurchase();
            Shop(pack, "buy");
        }
        GoogleIAB.PayNextPurchase();
        Shop("Buy_bonus_7days 30");
        GoogleIAB.PayNextPurchase();
        Do("call panel_arena PanelArenaScript.Pay_realMoney_arena", "wait 0.5");

        Assert.Equal(5 + 12 + 25 + 65, Settings.myNewChest);
        Assert.True(Active("shop_bought_chest") && Logged("purchase of chest_40 asked") && Logged("Buy / Chest / 40 chests"));
        Assert.True(CheckBonusScript.bonus && Active("bonus_ui") && ObscuredPrefs.GetBool("device_bonus_30", false));
        Assert.True(Settings.myArena);
        // The chest_15 pack and the arena purchase must also be logged as consumed once credited.
        Assert.True(Logged("chest_15 consumed") && Logged("arena consumed"));
    }

    [Fact]
    public void The_amazon_build_buys_through_amazon_and_credits_a_paid_pack_once()
    {
        // These two flags switch the shop from Google Play billing to the Amazon store; the last
        // assertion checks no GoogleIAB line was logged.
        GameSettingsScript.google = false;
        GameSettingsScript.amazon = true;
        Open("panel_shop");
        Shop("Select_2_chests", "buy");
        // A short wait lets the unpaid Amazon request settle before checking that nothing was
        // credited.
        Do("wait 0.1");
        Assert.Equal(0, Settings.myNewChest);

        foreach (string pack in packs)
        {
            com.amazon.device.iap.cpt.AmazonIapV2Impl.PayNextPurchase();
            Shop(pack, "buy");
        }
        com.amazon.device.iap.cpt.AmazonIapV2Impl.PayNextPurchase();
        Shop("Buy_bonus_7days 7");
        Do("wait 0.5");

        Assert.Equal(5 + 12 + 25 + 65, Settings.myNewChest);
        Assert.True(Logged("purchase of chests_65 asked") && CheckBonusScript.bonus && ObscuredPrefs.GetBool("device_bonus_7", false));
        Assert.False(Logged("GoogleIAB"));
    }

    [Fact]
    public void The_shop_shows_each_store_price_in_its_label()
    {
        string[] products = { "chest_2", "chest_7", "chest_15", "bonus_7", "bonus_30", "arena", "chest_40" };
        GoogleIAB.Catalogue.Clear();
        // Each catalogue entry gets the price text "<product> price", so label i can be matched to
        // products[i].
        foreach (string product in products)
            GoogleIAB.Catalogue.Add(new GoogleSkuInfo { productId = product, price = product + " price" });
        Open("panel_shop");
        // On the first opening label 0 is still empty. Only after the panel is closed, half a
        // second passes and it opens again do the labels show the catalogue prices.
        Assert.Equal(string.Empty, Text("shop_chest_price_0"));

        Do("call panel_shop GameObject.SetActive false", "wait 0.5");
        Open("panel_shop");
        for (int i = 0; i < products.Length; i++)
            Assert.Equal(products[i] + " price", Text("shop_chest_price_" + i));
    }

    [Fact]
    public void A_running_bonus_shows_and_doubles_the_arena_gold()
    {
        ObscuredPrefs.SetBool("device_bonus_7", true);
        // The 7-day bonus started 6 days ago, so it is still running when the game restarts.
        ObscuredPrefs.SetDouble("device_time", DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 6 * 86400);
        Restart();

        Assert.True(CheckBonusScript.bonus && Active("bonus_ui"));
        Settings.myArena = true;
        Settings.myWinArena = 6;
        Settings.myDefeatArena = 3;
        Open("panel_arena");
        // With the bonus the label for the fifth arena gold step shows 200, while the next test
        // expects 100 once the bonus has ended.
        Assert.Equal("200", Text("arena_gold_5"));
        Assert.Equal("+200", Text("arena_reward_gold"));
        Assert.Equal("+1", Text("arena_reward_chest"));
    }

    [Fact]
    public void A_bonus_ends_at_the_start_once_its_days_are_past()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (int days in new[] { 7, 30 })
        {
            ObscuredPrefs.SetBool("device_bonus_" + days, true);
            // The start time lies one day past the bonus length: a 7-day bonus started 8 days ago,
            // a 30-day one 31 days ago. The restart must clear the flag, hide the bonus UI and
            // drop the arena gold back to 100.
            ObscuredPrefs.SetDouble("device_time", now - (days + 1) * 86400);
            Restart();
            Assert.False(CheckBonusScript.bonus || Active("bonus_ui") || ObscuredPrefs.GetBool("device_bonus_" + days, false));
            Open("panel_arena");
            Assert.Equal("100", Text("arena_gold_5"));
        }

        ObscuredPrefs.SetBool("device_bonus_30", true);
        // Eight days is past 7 but within 30, so a 30-day bonus survives the restart; each bonus
        // is measured by its own length.
        ObscuredPrefs.SetDouble("device_time", now - 8 * 86400);
        Restart();
        Assert.True(CheckBonusScript.bonus && ObscuredPrefs.GetBool("device_bonus_30", false));
    }

    [Fact]
    public void A_newer_version_on_the_server_asks_for_the_update()
    {
        // The server reporting "1.1" must show the update panel, and Update_the_game opens the
        // Google Play link.
        GameServer.Version = "1.1";
        Do("wait 0.5");
        Assert.True(Active("panel_version"));

        Do("call CheckVersion CheckVersionScript.Update_the_game");
        Assert.True(Logged("Application.OpenURL " + GameSettingsScript.google_play_link));
    }

    [Fact]
    public void The_daily_reward_continues_the_cycle_on_the_next_day()
    {
        // Both tutorial flags must be set for the daily panel to show; the next test shows it
        // stays hidden with only tutorial_fk.
        PlayerPrefs.SetInt("tutorial_fk", 1);
        PlayerPrefs.SetInt("tutorial_kub", 1);
        // The last reward was yesterday at step 2, so Collect pays 30 gold, stores today's Day and
        // advances the step to 3.
        PlayerPrefs.SetInt("day_reward", Day - 1);
        PlayerPrefs.SetInt("lastDayRewarded", 2);
        Menu();
        Assert.True(Active("daily_all"));
        Assert.Equal(new Vector3(-80, -2.5f, 0), Commands.Find("daily_select").transform.localPosition);

        Do("call panel_daily PanelDailyRewardScript.Collect");
        Assert.Equal(30, Settings.myGold);
        Assert.Equal(Day, PlayerPrefs.GetInt("day_reward"));
        Assert.Equal(3, PlayerPrefs.GetInt("lastDayRewarded"));
        Assert.False(Active("daily_all"));

        // Reloading on the same day must not show the panel again.
        Menu();
        Assert.False(Active("daily_all"));
    }

    [Fact]
    public void The_daily_cycle_waits_for_the_tutorial_ends_on_a_chest_and_a_gap_starts_it_over()
    {
        PlayerPrefs.SetInt("tutorial_fk", 1);
        // With step 6 saved but tutorial_kub unset, the daily panel stays hidden.
        PlayerPrefs.SetInt("lastDayRewarded", 6);
        Menu();
        Assert.False(Active("daily_all"));

        PlayerPrefs.SetInt("tutorial_kub", 1);
        PlayerPrefs.SetInt("day_reward", Day - 1);
        Menu();
        // Collecting at step 6 gives one chest and no gold, and the step wraps back to 0.
        Do("call panel_daily PanelDailyRewardScript.Collect");
        Assert.Equal(1, Settings.myChest);
        Assert.Equal(0, Settings.myGold);
        Assert.Equal(0, PlayerPrefs.GetInt("lastDayRewarded"));

        PlayerPrefs.SetInt("lastDayRewarded", 4);
        // A two-day gap restarts the cycle: step 4 is ignored, Collect pays 10 gold and stores
        // step 1.
        PlayerPrefs.SetInt("day_reward", Day - 2);
        Menu();
        Assert.Equal(new Vector3(-240, -2.5f, 0), Commands.Find("daily_select").transform.localPosition);
        Do("call panel_daily PanelDailyRewardScript.Collect");
        Assert.Equal(10, Settings.myGold);
        Assert.Equal(1, PlayerPrefs.GetInt("lastDayRewarded"));
    }

    [Fact]
    public void The_arena_run_counts_duel_results_and_pays_at_its_end()
    {
        Settings.myGold = 150;
        Open("panel_arena");
        // Entering costs exactly 150 gold, leaving 0, and switches the participate buttons for the
        // play button.
        Do("call panel_arena PanelArenaScript.Pay_arena");
        Assert.Equal(0, Settings.myGold);
        Assert.True(Settings.myArena && Active("arena_play_button"));
        Assert.False(Active("arena_participate") || Active("arena_participate_button"));

        // While myArena is set, each 1vs1 result adds one win or one defeat.
        Menu(GameStateScript.state.win_1vs1);
        Menu(GameStateScript.state.defeat_1vs1);
        Assert.Equal(1, Settings.myWinArena);
        Assert.Equal(1, Settings.myDefeatArena);

        // A tenth win ends the run. Opening the panel pays 300 gold and 3 chests, clears myArena
        // and resets the counter to "0/10".
        Settings.myWinArena = 9;
        Menu(GameStateScript.state.win_1vs1);
        Open("panel_arena");
        Assert.True(Active("arena_rewards"));
        Assert.Equal(300, Settings.myGold);
        Assert.Equal(3, Settings.myChest);
        Assert.False(Settings.myArena);
        Assert.Equal("0/10", Text("arena_victory"));
        Assert.True(Active("arena_participate_button"));
    }

    [Fact]
    public void The_arena_needs_150_gold_counts_only_its_duels_and_ends_at_3_defeats()
    {
        // 149 gold is one short of the 150 entry, so Pay_arena changes nothing.
        Settings.myGold = 149;
        Open("panel_arena");
        Do("call panel_arena PanelArenaScript.Pay_arena");
        Assert.Equal(149, Settings.myGold);
        Assert.False(Settings.myArena);

        Menu(GameStateScript.state.win_1vs1);
        Assert.Equal(0, Settings.myWinArena);

        Settings.myArena = true;
        // The ffa win is not counted, so two 1vs1 wins give 2.
        Menu(GameStateScript.state.win_ffa_1);
        Menu(GameStateScript.state.win_1vs1);
        Menu(GameStateScript.state.win_1vs1);
        Assert.Equal(2, Settings.myWinArena);
        // A third defeat ends the run at 2 wins, which pays 20 gold and 1 chest and resets the
        // defeat counter to "0/3".
        Settings.myDefeatArena = 2;
        Menu(GameStateScript.state.defeat_1vs1);
        Open("panel_arena");
        Assert.Equal(149 + 20, Settings.myGold);
        Assert.Equal(1, Settings.myChest);
        Assert.Equal("0/3", Text("arena_defeat"));
    }

    [Fact]
    public void The_ranked_panel_shows_the_cup_the_promotion_and_pays_rewards_once_a_day()
    {
        // The daily ranked reward is marked as given for today.
        PlayerPrefs.SetInt("day_reward", Day);
        // A rating of 1650 reaches the rock cup, which shows as a promotion and pays 5 + 10 = 15
        // gold. The rock slider follows the 3 ranked wins.
        Settings.myRating = 1650;
        Settings.myRankedWin = 3;
        Open("panel_ranked");
        Do("wait 0.1");

        Assert.Equal("cup_rock", Get<Image>("ranked_cup").sprite.name);
        Assert.Equal("contour_rock", Get<Image>("ranked_contour").sprite.name);
        Assert.True(Active("ranked_promoted") && Active("ranked_rewards_rock") && Active("ranked_reward_rock_5"));
        Assert.Equal("cup_rock", Get<Image>("ranked_promoted_cup").sprite.name);
        Assert.Equal("rock", Settings.myCup);
        Assert.Equal(5 + 10, Settings.myGold);
        Assert.False(Active("ranked_reward_rock_2") || Active("ranked_reward_rock_3"));
        Assert.Equal(3, Get<Slider>("ranked_slider_rock").value);

        // Opening the panel again the same day pays nothing more and shows no promotion popup.
        Menu();
        Open("panel_ranked");
        Do("wait 0.1", "call panel_ranked PanelRankedScript.ShowLeaderBoard");
        Assert.Equal(15, Settings.myGold);
        Assert.False(Active("ranked_promoted") || Active("ranked_reward_popup"));
        // With acceptConnectGPS unset, ShowLeaderBoard logs that the leaderboard shows nothing;
        // the next test sets it to 1 and expects no such line.
        Assert.True(Logged("Social: the leaderboard shows nothing"));
    }

    [Fact]
    public void Promotion_goes_one_cup_up_only_and_rewards_follow_the_cup_and_the_day()
    {
        // A 2300 rating from silver sets myCup to diamond, but the promotion popup shows only the
        // next cup, gold. That run pays 50 gold and 5 new chests, and the wins label reads 10 for
        // 12 wins.
        Settings.myRating = 2300;
        Settings.myCup = "silver";
        Settings.myRankedWin = 12;
        Open("panel_ranked");
        Do("wait 0.1");
        Assert.Equal("cup_gold", Get<Image>("ranked_promoted_cup").sprite.name);
        Assert.Equal("diamond", Settings.myCup);
        Assert.Equal(50, Settings.myGold);
        Assert.Equal(5, Settings.myNewChest);
        Assert.Equal("10", Text("ranked_wins"));

        Settings.myRating = 1500;
        Settings.myRankedWin = 4;
        // Setting "day_reward" to day 1 makes today's reward due again. At 1500 the cup falls to
        // wood with no promotion, 5 more gold is paid (50 to 55) and the reward count reads "5".
        PlayerPrefs.SetInt("day_reward", 1);
        PlayerPrefs.SetInt("acceptConnectGPS", 1);
        Menu();
        Open("panel_ranked");
        Do("wait 0.1", "call panel_ranked PanelRankedScript.ShowLeaderBoard");
        Assert.False(Active("ranked_promoted"));
        Assert.Equal("wood", Settings.myCup);
        Assert.Equal(55, Settings.myGold);
        Assert.Equal("5", Text("ranked_reward_count"));
        Assert.Equal(1, PlayerPrefs.GetInt("acceptConnectGPS"));
        Assert.False(Logged("leaderboard shows"));
    }

    [Fact]
    public void Later_brings_the_rate_prompt_back_at_the_10th_and_30th_game_and_rate_is_labelled_by_the_last_step()
    {
        foreach (int step in new[] { 5, 10, 30 })
        {
            // Each counted result adds one game. For step 5, myPlayGame goes from 3 to 4 on the
            // defeat with no prompt, then to 5 on the ffa win, which shows it.
            Settings.myPlayGame = step - 2;
            Menu(GameStateScript.state.defeat_1vs1);
            Assert.False(Active("panel_rate"));
            Menu(GameStateScript.state.win_ffa_1);
            Assert.True(Active("panel_rate"));
            // Later is tapped at steps 5 and 10, and Rate at 30, which logs the step in its label
            // and opens the store link once.
            Do("call panel_rate PanelRateScript." + (step < 30 ? "Later" : "Rate"));
        }
        Assert.Equal(2, Count("Rate / Panel / Later"));
        Assert.True(Logged("Rate / Panel / Rate_30"));
        Assert.Equal(1, Count("Application.OpenURL " + GameSettingsScript.google_play_link));
    }

    [Fact]
    public void No_keeps_the_rate_prompt_away_at_the_next_steps()
    {
        // The win takes the count from 4 to 5, where the prompt shows and No is tapped; after
        // that, the win reaching 10 shows no prompt.
        Settings.myPlayGame = 4;
        Do("wait 0.1");
        Menu(GameStateScript.state.win_1vs1);
        Do("call panel_rate PanelRateScript.No");
        Assert.False(Active("panel_rate"));
        Assert.True(Logged("Rate / Panel / No"));

        Settings.myPlayGame = 9;
        Menu(GameStateScript.state.win_1vs1);
        Assert.False(Active("panel_rate"));
    }

    [Fact]
    public void The_saved_cube_look_is_worn_by_the_next_cubes()
    {
        Do("call GameState GameStateScript.SavePseudo Archer");
        // FacePrevious wraps face 0 to 4, two HairNext give hair 2, CubeColorPrevious wraps colour
        // 0 to 5, and HairColorNext gives hair colour 1.
        foreach (string tap in new[] { "FacePrevious", "HairNext", "HairNext", "CubeColorPrevious", "HairColorNext", "SaveCube" })
            Do("call Cube CharacterCustomizeScript." + tap);
        Menu();

        Assert.True(Active("Cube/Faces/4") && Active("Cube/Hairs/2"));
        Assert.False(Active("Cube/Faces/0") || Active("Cube/Hairs/0"));
        Assert.Equal("cube_color_5", Get<MeshRenderer>("Cube/mainCube").material.name);
        Assert.Equal("hair_color_1", Get<MeshRenderer>("Cube/Hairs/2/hair").material.name);
        Assert.Equal("hair_color_1", Get<MeshRenderer>("Cube/Faces/4/sourcil").material.name);

        // Thirty seconds into a duel, the spawned player cube wears the saved look and the saved
        // name "Archer".
        Do("call GameState GameStateScript.Play duel", "wait 30");
        Assert.Equal("cube_color_5", Get<MeshRenderer>("PlayerArrow(Clone)/body/mainCube").material.name);
        Assert.True(Active("PlayerArrow(Clone)/body/Faces/4"));
        Assert.Equal("Archer", Text("loadingPlayer_a_name"));
        Assert.Equal("Archer", Text("PlayerScoreUI(Clone)/pseudo"));
    }

    [Fact]
    public void Cube_choices_wrap_around_both_ways()
    {
        // Six HairNext and six CubeColorNext each return to 0. FaceNext then gives face 1 and
        // HairColorPrevious wraps to hair colour 5.
        for (int i = 0; i < 6; i++)
            Do("call Cube CharacterCustomizeScript.HairNext", "call Cube CharacterCustomizeScript.CubeColorNext");
        Do("call Cube CharacterCustomizeScript.FaceNext", "call Cube CharacterCustomizeScript.HairColorPrevious");
        Assert.True(Active("Cube/Hairs/0") && Active("Cube/Faces/1"));
        Assert.Equal("cube_color_0", Get<MeshRenderer>("Cube/mainCube").material.name);
        Assert.Equal("hair_color_5", Get<MeshRenderer>("Cube/Faces/1/sourcil").material.name);
        // Two FacePrevious go from face 1 to 0 and then wrap to 4.
        Do("call Cube CharacterCustomizeScript.FacePrevious", "call Cube CharacterCustomizeScript.FacePrevious");
        Assert.True(Active("Cube/Faces/4"));
        Assert.False(Active("Cube/Faces/0") || Active("Cube/Faces/1"));
    }

    [Fact]
    public void The_chest_explanation_reads_the_texts_and_opens_by_itself_until_hidden()
    {
        Open("panel_shop");
        Do("wait 0.1");
        // On the first shop opening the chest explanation shows by itself, with its texts read in.
        Assert.True(Active("explain_all"));
        Assert.Equal("+1-10 gold\n+1-10 helmets\n+1-10 weapons", Text("explain_third"));

        // Hide must persist across a menu reload, so the explanation no longer opens by itself.
        Do("call explain_chest ExplainChestScript.Hide");
        Menu();
        Open("panel_shop");
        Do("wait 0.1");
        Assert.False(Active("explain_all"));
    }

    [Fact]
    public void Every_second_game_shows_an_ad()
    {
        // The first counted game shows no ad; the tutorial result is not counted, and the ranked
        // defeat makes game 2, which shows one ad.
        Menu(GameStateScript.state.win_1vs1);
        Assert.Equal(1, Settings.myPlayGame);
        Assert.False(Logged("an ad was shown"));

        Menu(GameStateScript.state.tutorial);
        Menu(GameStateScript.state.defeat_ranked);
        Assert.Equal(2, Settings.myPlayGame);
        Assert.Equal(1, Count("an ad was shown"));
    }

    [Fact]
    public void A_speed_hack_is_reported_and_the_game_quits()
    {
        // Three seconds at normal speed must log no cheat.
        Do("wait 3");
        Assert.False(Logged("Cheat"));

        // At double speed the detector must report an analytics event, log "Gotcha!" and ask the
        // engine to quit.
        Do("speedhack 2", "wait 3");
        Assert.True(Logged("Analytics event Cheat / Speed hack") && Logged("Gotcha!") && Engine.QuitRequested);
    }

    [Fact]
    public void The_menu_camera_eases_to_the_menu_position_by_itself()
    {
        CameraMenuScript camera = Get<CameraMenuScript>("Main Camera");
        // After one second the camera must have reached its first stored menu position.
        Do("wait 1");
        Assert.Equal(camera.VectorPosition[0], camera.transform.localPosition);
    }

    [Fact]
    public void The_falling_chest_sounds_when_it_appears_and_lands_once()
    {
        Assert.Equal(1, Count("sound chest_appear"));
        // Two ground hits give one landing sound and one particle play.
        Do("hit chest ground", "hit chest ground");
        Assert.Equal(1, Count("sound chest_land"));
        Assert.Equal(1, Get<ParticleSystem>("chest_particles").playCount);

        Commands.Find("chest").transform.position = Vector3.zero;
        // Re-enabling the chest puts it back at (0, 5, 0) and plays the appear sound again, and
        // the next hit plays the particles a second time.
        Do("call chest GameObject.SetActive false", "call chest GameObject.SetActive true", "hit chest ground");
        Assert.Equal(new Vector3(0, 5, 0), Commands.Find("chest").transform.position);
        Assert.Equal(2, Count("sound chest_appear"));
        Assert.Equal(2, Get<ParticleSystem>("chest_particles").playCount);
    }
}
