// The host's part of Unity's editor: the scenes and prefabs, built in code with the object names
// the scripts look up and the inspector fields they use, filled with blank objects.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Scenes are built by functions registered with Engine.AddScene; prefabs by functions that
    /// fill a GameObject they are given. Every builder wires inspector references directly,
    /// creating each referenced object first.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The projectile of the player, and of each weapon BotGeneratorScript gives the bot.</summary>
        static readonly string[] projectiles =
        {
            "Arrow", "LegendaryWeapon_Trident", "LegendaryWeapon_Hammer", "LegendaryWeapons_Cannonball", "Bullet_Laser", "Weapon_bone",
            "Broom", "Cleaner_toilet", "Cleaver", "Mace", "Needle", "Bullet_pistolet", "Egyptian_lance"
        };

        /// <summary>
        /// Names of the children under every loading card's weapons holder, each created inactive.
        /// Both this array and projectiles hold thirteen entries.
        /// </summary>
        static readonly string[] weapons =
        {
            "bow", "LegendaryWeapon_Trident", "LegendaryWeapon_Hammer", "LegendaryWeapon_Gun", "Weapon_Gun", "Weapon_Bones", "Weapon_Broom",
            "Weapon_SuctionCup", "Weapon_Knife", "Weapon_Mace", "Weapon_Needle", "Weapon_Blunderbuss", "Weapon_Lance"
        };

        /// <summary>
        /// Added to Resources as sprites under these names.
        /// </summary>
        static readonly string[] sprites =
        {
            "cup_wood", "cup_rock", "cup_bronze", "cup_silver", "cup_gold", "cup_diamond", "contour_wood", "contour_rock", "contour_bronze",
            "contour_silver", "contour_gold", "contour_diamond", "gold_stack", "chest_inapp_icon", "icon_diamondChest"
        };

        /// <summary>The build's scenes with their indices, the prefabs and placeholders of Resources, and the store's products.</summary>
        public static void Register()
        {
            // Each scene gets a name and a build index from 1 to 6. level and level_ffa share the
            // same builder.
            Engine.AddScene("menu", 1, Menu);
            Engine.AddScene("level", 2, Level);
            Engine.AddScene("level_ffa", 3, Level);
            Engine.AddScene("waiting", 4, Waiting);
            Engine.AddScene("tutorial", 5, Tutorial);
            Engine.AddScene("skill", 6, Skill);

            // Prefabs are registered here, before Game.Start loads any scene, so Level's
            // Resources.Load of PlayerScoreUI can find it.
            Engine.Prefab("PlayerScoreUI", ScoreRow);
            Engine.Prefab("PlayerArrow", PlayerArrow);
            // Every projectile name gets the same Projectile layout; only the name differs.
            foreach (string name in projectiles)
                Engine.Prefab(name, Projectile);
            Engine.Prefab("Box", Box);
            Engine.Prefab("Smash_cube", SmashCube);
            foreach (string name in sprites)
                Resources.Add(new Sprite(name));

            // Each entry is split at its single space into id and price; for example "chest_2
            // $0.99" gives productId chest_2 and price $0.99.
            GoogleIAB.Catalogue = new[] { "chest_2 $0.99", "chest_7 $1.99", "chest_15 $3.99", "chest_40 $8.99", "bonus_7 $0.99", "bonus_30 $2.99", "arena $0.99" }
                .Select(p => new GoogleSkuInfo { productId = p.Split(' ')[0], price = p.Split(' ')[1] }).ToList();
        }

        static GameObject Go(string name, GameObject parent = null, bool active = true)
        {
            // The parent test uses Unity's bool conversion, so a null or destroyed parent puts the
            // object at the root.
            GameObject go = new GameObject(name, parent ? parent.transform : null);
            // Inactive objects start inactive here, as objects that are inactive in a saved scene
            // would.
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Only x and y are set, z becomes 0, and the same object is returned so calls can be
        /// chained after Go.
        /// </summary>
        static GameObject At(this GameObject go, float x, float y)
        {
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        static Text Text(string name, GameObject parent) { return Go(name, parent).AddComponent<Text>(); }

        /// <summary>
        /// make receives 0 to count-1. For example, Many(5, ...) builds five items for indices 0 to
        /// 4.
        /// </summary>
        static T[] Many<T>(int count, Func<int, T> make) { return Enumerable.Range(0, count).Select(make).ToArray(); }

        /// <summary>
        /// Every scene builder calls this, so each scene has its own GameSettings and GAv3 objects.
        /// Only Menu and Arena use the returned analytics component.
        /// </summary>
        static GoogleAnalyticsV3 Common()
        {
            Go("GameSettings").AddComponent<GameSettingsScript>();
            return Go("GAv3").AddComponent<GoogleAnalyticsV3>();
        }

        /// <summary>
        /// The box collider makes the object solid. Layer defaults to 0, while each ground passes
        /// 10.
        /// </summary>
        static GameObject Solid(string name, float x, float y, int layer = 0)
        {
            GameObject go = Go(name).At(x, y);
            go.layer = layer;
            go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>A cube that CharacterCustomizeScript dresses: mainCube, Faces/0 to 4 with a sourcil, Hairs/0 to 5 with a hair.</summary>
        static CharacterCustomizeScript Cube(GameObject go)
        {
            // Only face 0 and hair 0 start active. Each face and hair gets one child renderer, and
            // there are six cube colours and six hair colours.
            CharacterCustomizeScript look = go.AddComponent<CharacterCustomizeScript>();
            Go("mainCube", go).AddComponent<MeshRenderer>();
            GameObject faces = Go("Faces", go), hairs = Go("Hairs", go);
            look.faces = Many(5, i => Go(i + string.Empty, faces, i == 0));
            look.hair = Many(6, i => Go(i + string.Empty, hairs, i == 0));
            foreach (GameObject face in look.faces)
                Go("sourcil", face).AddComponent<MeshRenderer>();
            foreach (GameObject hair in look.hair)
                Go("hair", hair).AddComponent<MeshRenderer>();
            look.cubeColor = Many(6, i => new Material("cube_color_" + i));
            look.hairColor = Many(6, i => new Material("hair_color_" + i));
            return look;
        }

        /// <summary>
        /// Order matters for wiring: the shop is built before the arena, which keeps a reference to
        /// it, and the listener holds both.
        /// </summary>
        static void Menu()
        {
            GoogleAnalyticsV3 analytics = Common();
            Go("Admob").AddComponent<AdsScript>();
            AdmobManagerScript admob = Go("AdmobManager").AddComponent<AdmobManagerScript>();
            GameStateScript gameState = Go("GameState").AddComponent<GameStateScript>();
            gameState.admobManager = admob;
            GameObject bonus = Go("CheckBonus");
            bonus.AddComponent<CheckBonusScript>().bonus_ui = Go("bonus_ui", bonus, false);
            Go("AmazonInApp").AddComponent<AmazonInAppScript>();
            GoogleIABEventListener iab = Go("GoogleIABEventListener").AddComponent<GoogleIABEventListener>();
            Go("StoreKitScript").AddComponent<StoreKitScript>();
            Go("StoreKitEventListener").AddComponent<Prime31.StoreKitEventListener>();
            Go("CheatDetector").AddComponent<CheatDetectorScript>();
            // The version panel is a root object, not a child of CheckVersion, and starts
            // inactive.
            Go("CheckVersion").AddComponent<CheckVersionScript>().panel_version = Go("panel_version", null, false);
            MenuSoundsScript sounds = Go("MenuSounds").AddComponent<MenuSoundsScript>();
            sounds.sounds = Many(5, i => new AudioClip("menu_sound_" + i));

            // Shop and Arena return their scripts so these can be handed to the objects that refer
            // to them.
            iab.shopScript = Shop();
            iab.panelArena = Arena(sounds, iab.shopScript, analytics);
            Daily();
            Ranked();
            gameState.panel_rate = Go("panel_rate", null, false);
            // The rate panel is created inactive and gets its script after GameState already holds
            // it.
            gameState.panel_rate.AddComponent<PanelRateScript>();

            Cube(Go("Cube"));
            CameraMenuScript menuCamera = Go("Main Camera").AddComponent<CameraMenuScript>();
            // Five camera stops, one every 10 units along x: (0,1,-10), (10,1,-10), up to
            // (40,1,-10).
            menuCamera.VectorPosition = Many(5, i => new Vector3(i * 10, 1, -10));
            menuCamera.curr_position = CameraMenuScript.position.menu;

            // The chest starts at y 5 with a collider and rigidbody, above the ground placed at y
            // -5 below.
            GameObject chest = Go("chest").At(0, 5);
            chest.AddComponent<BoxCollider>();
            chest.AddComponent<Rigidbody>();
            chest.AddComponent<ChestRespawnScript>().sounds = new[] { new AudioClip("chest_appear"), new AudioClip("chest_land") };
            Go("chest_particles", chest).AddComponent<ParticleSystem>();
            Solid("ground", 0, -5, 10);
        }

        static ShopScript Shop()
        {
            GameObject panel = Go("panel_shop", null, false);
            ShopScript shop = panel.AddComponent<ShopScript>();
            shop.highlight = Go("highlight", panel).transform;
            // Five buttons 100 units apart along x, at 0, 100, 200, 300 and 400.
            shop.all_button = Many(5, i => Go("shop_button_" + i, panel).At(i * 100, 0).transform);
            shop.all_chests = Many(5, i => Go("shop_chests_" + i, panel, false));
            shop.buy_image = Go("shop_buy", panel).AddComponent<Image>();
            shop.go_bought_chest = Go("shop_bought_chest", panel, false);
            // Two button colours: grey first, then green.
            shop.buy_color = new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0, 1, 0) };
            shop.sound_caisse = new AudioClip("sound_caisse");
            shop.chest_name = Many(5, i => Text("shop_chest_name_" + i, panel));
            // Seven price labels against five name labels; the catalogue in Register also lists
            // seven products.
            shop.chest_price = Many(7, i => Text("shop_chest_price_" + i, panel));
            shop.panel_bonus = Go("shop_panel_bonus", panel, false);

            // The explanation panel sits inside the shop panel, and its script is handed back to
            // the shop.
            GameObject explain = Go("explain_chest", panel);
            ExplainChestScript explainChest = explain.AddComponent<ExplainChestScript>();
            explainChest.first_description = Text("explain_first", explain);
            explainChest.second_description = Text("explain_second", explain);
            explainChest.third_description = Text("explain_third", explain);
            explainChest.legendary_description = Many(3, i => Text("explain_legendary_" + i, explain));
            explainChest.all = Go("explain_all", explain, false);
            shop.explainChestScript = explainChest;
            return shop;
        }

        static PanelArenaScript Arena(MenuSoundsScript sounds, ShopScript shop, GoogleAnalyticsV3 analytics)
        {
            // The arena panel starts inactive; its play and participate objects start active
            // inside it.
            GameObject panel = Go("panel_arena", null, false);
            PanelArenaScript arena = panel.AddComponent<PanelArenaScript>();
            arena.menuSounds = sounds;
            arena.rewards_go = Go("arena_rewards", panel, false);
            arena.participate_go = Go("arena_participate", panel);
            arena.play_button_go = Go("arena_play_button", panel);
            arena.participate_button_go = Go("arena_participate_button", panel);
            arena.ui_victory = Text("arena_victory", panel);
            arena.ui_defeat = Text("arena_defeat", panel);
            arena.finish_arena = Go("arena_finish", panel).AddComponent<ParticleSystem>();
            // Six gold labels, numbered 0 to 5.
            arena.all_gold = Many(6, i => Text("arena_gold_" + i, panel));
            arena.ui_gold = Text("arena_reward_gold", panel);
            arena.ui_chest = Text("arena_reward_chest", panel);
            arena.price_arena = Text("arena_price", panel);
            arena.googleAnalytics = analytics;
            arena.shopScript = shop;
            return arena;
        }

        static void Daily()
        {
            // The daily panel is active, but its contents sit under daily_all, which starts
            // inactive.
            GameObject panel = Go("panel_daily");
            PanelDailyRewardScript daily = panel.AddComponent<PanelDailyRewardScript>();
            daily.all = Go("daily_all", panel, false);
            // Labels are numbered from 1, daily_day_1 to daily_day_7, though i runs from 0.
            daily.day_text = Many(7, i => Text("daily_day_" + (i + 1), daily.all));
            daily.select = Go("daily_select", daily.all).transform;
        }

        static void Ranked()
        {
            GameObject panel = Go("panel_ranked", null, false);
            PanelRankedScript ranked = panel.AddComponent<PanelRankedScript>();
            // Six cup tiers. Their order gives the index used by every per-tier array below.
            string[] cups = { "wood", "rock", "bronze", "silver", "gold", "diamond" };
            ranked.colorButton = new[] { new Color(1, 1, 1), new Color(1, 0.8f, 0) };
            ranked.backgroundCup = Many(6, i => Go("ranked_background_" + cups[i], panel).AddComponent<Image>());
            // allRewards must exist before allRewardsUI, because that lambda parents each reward
            // under allRewards[i / 4].
            ranked.allRewards = Many(6, i => Go("ranked_rewards_" + cups[i], panel, false));
            ranked.allSlider = Many(6, i => Go("ranked_slider_" + cups[i], panel).AddComponent<Slider>());
            // Twenty-four objects, four per tier. For example, i=9 gives tier cups[2] "bronze" and
            // count {2,3,5,10}[1] = 3, so "ranked_reward_bronze_3" under bronze's rewards.
            ranked.allRewardsUI = Many(24, i => Go("ranked_reward_" + cups[i / 4] + "_" + new[] { 2, 3, 5, 10 }[i % 4], ranked.allRewards[i / 4]));
            ranked.ratingUI = Text("ranked_rating", panel);
            ranked.promotedGo = Go("ranked_promoted", panel, false);
            // The promoted cup image lives under the promoted panel, so it is hidden with it.
            ranked.cup_image = Go("ranked_promoted_cup", ranked.promotedGo).AddComponent<Image>();
            ranked.myCup = Go("ranked_cup", panel).AddComponent<Image>();
            ranked.myContour = Go("ranked_contour", panel).AddComponent<Image>();
            ranked.UIWins = Text("ranked_wins", panel);
            ranked.rewardsGo = Go("ranked_reward_popup", panel, false);
            ranked.UINbrReward = Text("ranked_reward_count", ranked.rewardsGo);
            ranked.UIImageReward = Go("ranked_reward_image", ranked.rewardsGo).AddComponent<Image>();
        }

        static void FollowCamera()
        {
            // Waiting and Tutorial use this follow camera at (0,4); Level builds its own camera.
            Go("Main Camera").At(0, 4).AddComponent<CameraFollowScript>();
        }

        static WaitingRoomScript WaitingRoom()
        {
            GameObject room = Go("WaitingRoom");
            // The room object gets a PhotonView before its script.
            room.AddComponent<PhotonView>();
            WaitingRoomScript waiting = room.AddComponent<WaitingRoomScript>();
            waiting.sound_newplayer = new AudioClip("sound_newplayer");
            return waiting;
        }

        static void Waiting()
        {
            Common();
            GameObject canvas = Go("Canvas");
            WaitingCanvasScript waitingCanvas = canvas.AddComponent<WaitingCanvasScript>();
            waitingCanvas.friends_menu = Go("friends_menu", canvas, false);
            waitingCanvas.text_key = Text("friends_key", waitingCanvas.friends_menu);
            waitingCanvas.launch_button = Go("launch_button", canvas, false);

            WaitingRoomScript waiting = WaitingRoom();
            // The ping and connection panels are children of the canvas, not the room object, and
            // start inactive.
            waiting.panel_ping = Go("panel_ping", canvas, false);
            waiting.text_ping = Text("text_ping", waiting.panel_ping);
            waiting.panel_connection_issue = Go("panel_connection_issue", canvas, false);
            FollowCamera();
        }

        static void Tutorial()
        {
            Common();
            // The tutorial reuses the waiting room object, without the canvas panels that Waiting
            // adds.
            WaitingRoom();
            GameObject tutorialGo = Go("Tutorial");
            TutorialScript tutorial = tutorialGo.AddComponent<TutorialScript>();
            tutorial.stars = Many(3, i =>
            {
                // Stars are numbered from 1, placed at x -6, 0 and 6, all at y 2.
                GameObject star = Go("star_" + (i + 1), tutorialGo).At(-6 + i * 6, 2);
                // Trigger colliders let a player pass through a star.
                star.AddComponent<BoxCollider>().isTrigger = true;
                StarsScript s = star.AddComponent<StarsScript>();
                // Each star keeps a reference back to the tutorial script, whose stars array is
                // this result.
                s.tutorialScript = tutorial;
                s.modele = Go("star_" + (i + 1) + "_model", star);
                s.particles = Go("star_" + (i + 1) + "_particles", star).AddComponent<ParticleSystem>();
                s.clip = new AudioClip("star_sound");
                return s;
            });
            Solid("ground", 0, -5, 10);
            FollowCamera();
        }

        static void Skill()
        {
            Common();
            GameObject matchmaker = Go("SkillMatchmaker");
            // Both scripts share the one SkillMatchmaker object.
            matchmaker.AddComponent<SkillMatchmaker>();
            matchmaker.AddComponent<CalculEloScript>();
        }

        /// <summary>The match, one layout for level and level_ffa.</summary>
        static void Level()
        {
            Common();
            GameObject scoreGo = Go("score");
            scoreGo.AddComponent<PhotonView>();
            ScoreScript score = scoreGo.AddComponent<ScoreScript>();
            // Four score rows 40 units apart going down: y 0, -40, -80 and -120.
            score.pos = Many(4, i => new Vector3(0, -40 * i, 0));
            // Works only because Register added the PlayerScoreUI prefab before any scene loads.
            score.playerScoreUI = Resources.Load<GameObject>("PlayerScoreUI");
            score.finishAnimation = Go("finish", scoreGo, false).AddComponent<Animator>();
            score.description_game = Text("description_game", scoreGo);
            GameObject joysticks = Go("EasyTouchControlsCanvas");
            score.joystick_move = Go("joystick_move", joysticks);
            score.joystick_arrow = Go("joystick_arrow", joysticks);

            Go("icon_latency");
            BoxGeneratorScript boxes = Go("Box Generator").AddComponent<BoxGeneratorScript>();
            // Both generators are added disabled, so neither runs until something enables it.
            boxes.enabled = false;
            Go("BOT_Generator").AddComponent<BotGeneratorScript>().enabled = false;
            Go("panel_deco");
            // Nine empty root objects, level_1 to level_9.
            for (int i = 1; i <= 9; i++)
                Go("level_" + i);
            // One {x, y} pair per spawn point; spawn_1 is at (-8,-4) and spawn_4 at (4,2).
            float[][] spawns = { new[] { -8f, -4 }, new[] { 8f, -4 }, new[] { -4f, 2 }, new[] { 4f, 2 } };
            for (int i = 0; i < 4; i++)
                Go("spawn_" + (i + 1)).At(spawns[i][0], spawns[i][1]);

            GameObject versus = Go("Canvas_versus"), ffa = Go("Canvas_ffa");
            // Two cards for versus and four for free-for-all, each on its own canvas.
            foreach (string card in new[] { "a", "b" })
                LoadingCard("loadingPlayer_" + card, versus);
            foreach (string card in new[] { "a", "b", "c", "d" })
                LoadingCard("loadingPlayer_ffa_" + card, ffa);
            Go("wait_loading");
            for (int i = 1; i <= 4; i++)
                Go("contour_ranked_player_" + i).AddComponent<Image>();

            // Side walls at x -12 and 12 bound the match; the obstacle sits at (3,-4) just above
            // the ground.
            Solid("ground", 0, -5, 10);
            Solid("wall_left", -12, 0);
            Solid("wall_right", 12, 0);
            Solid("obstacle", 3, -4);

            GameObject cam = Go("Main Camera").At(0, 1);
            // Four empty slots for players' transforms, one per spawn point.
            cam.AddComponent<SmoothCameraScript>().all_players = new Transform[4];
            // The Camera component sits on a child. Both shake scripts on that child are handed
            // the same camera.
            GameObject lens = Go("Camera", cam);
            Camera camera = lens.AddComponent<Camera>();
            lens.AddComponent<CameraShakeScript>().myCamera = camera;
            lens.AddComponent<ScreenShakeScript>().myCamera = camera;

            GameObject pause = Go("panel_pause");
            PanelPauseScript pausePanel = pause.AddComponent<PanelPauseScript>();
            pausePanel.button_close = Go("pause_close", pause, false);
            pausePanel.all = Go("pause_all", pause, false);

            GameObject ping = Go("ping");
            // Text and ShowPing share one object.
            ping.AddComponent<Text>();
            ping.AddComponent<ShowPing>();
        }

        static void LoadingCard(string name, GameObject canvas)
        {
            GameObject card = Go(name, canvas);
            PlayerSkinLoadingScript loading = card.AddComponent<PlayerSkinLoadingScript>();
            loading.text_name = Text(name + "_name", card);
            loading.text_level = Text(name + "_level", card);
            loading.text_star = Text(name + "_star", card);
            loading.cube = Cube(Go(name + "_cube", card));
            loading.helmets = Go(name + "_helmets", card).transform;
            loading.torses = Go(name + "_torses", card).transform;
            loading.weapons = Go(name + "_weapons", card).transform;
            // Helmets and torses each get nine inactive children, named 11 to 19.
            for (int id = 11; id < 20; id++)
            {
                Go(id + string.Empty, loading.helmets.gameObject, false);
                Go(id + string.Empty, loading.torses.gameObject, false);
            }
            // Weapons get one inactive child per entry in weapons, named as in that array.
            foreach (string weapon in weapons)
                Go(weapon, loading.weapons.gameObject, false);
        }

        /// <summary>
        /// The row's two labels are named pseudo and score_text.
        /// </summary>
        static void ScoreRow(GameObject go)
        {
            PlayerScoreUIScript row = go.AddComponent<PlayerScoreUIScript>();
            row.text_pseudo = Text("pseudo", go);
            row.text_score = Text("score_text", go);
        }

        static void PlayerArrow(GameObject go)
        {
            // The "Player" tag is how Commands' Remote finds a player's cube. Layer 12 is set as
            // given.
            go.tag = "Player";
            go.layer = 12;
            go.AddComponent<PhotonView>();
            PlayerController player = go.AddComponent<PlayerController>();
            // Both the player and bot controllers start disabled, so the prefab alone moves
            // neither way.
            player.enabled = false;
            BotScript bot = go.AddComponent<BotScript>();
            bot.enabled = false;
            ExtraLerp lerp = go.AddComponent<ExtraLerp>();
            lerp.syncPosition = true;
            lerp.syncRotation = true;
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();

            player.body = Go("body", go);
            // The body is dressed as a cube, and its customizer keeps a reference back to the
            // controller.
            Cube(player.body).playerController = player;
            player.shield_go = Go("shield", go, false);
            player.marker = Go("marker", go, false);
            bot.botDetector = Many(2, i =>
            {
                // Two inactive trigger detectors, one unit to the left and right, each referring
                // back to the bot script.
                GameObject detector = Go(i == 0 ? "detector_left" : "detector_right", go, false).At(i == 0 ? -1 : 1, 0);
                detector.AddComponent<BoxCollider>().isTrigger = true;
                BotDetectorScript script = detector.AddComponent<BotDetectorScript>();
                script.botScript = bot;
                return script;
            });
        }

        static void Projectile(GameObject go)
        {
            // Every projectile prefab gets this "Arrow" tag and the same child objects.
            go.tag = "Arrow";
            go.AddComponent<PhotonView>();
            Arrow arrow = go.AddComponent<Arrow>();
            // Gravity is off on the projectile's rigidbody.
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<BoxCollider>();
            arrow.animator = go.AddComponent<Animator>();
            arrow.allSounds = new[] { new AudioClip("arrow_shot") };
            arrow.impactSounds = new[] { new AudioClip("arrow_impact") };
            arrow.explodeSounds = new AudioClip("arrow_explode");
            arrow.centerOfMass = Go("center", go).transform;
            arrow.blood = Go("blood", go).AddComponent<ParticleSystem>();
            arrow.impactParticles = Go("impact", go).AddComponent<ParticleSystem>();
            arrow.flyingParticles = Go("flying", go).AddComponent<ParticleSystem>();
            Go("Fire", go).AddComponent<ParticleSystem>();
            Go("explode", go).AddComponent<ParticleSystem>();
            Go("mesh", go).AddComponent<MeshRenderer>();
        }

        static void Box(GameObject go)
        {
            go.tag = "Box";
            go.AddComponent<PhotonView>();
            BoxScript box = go.AddComponent<BoxScript>();
            // Speed is set to 40 as given.
            box.speed = 40;
            go.AddComponent<Rigidbody>();
            go.AddComponent<Animator>();
            go.AddComponent<BoxCollider>();
            // The root collider is solid, while the child box_trigger is a trigger, so the box can
            // both land and be touched.
            Go("box_trigger", go).AddComponent<BoxCollider>().isTrigger = true;
            // Two visuals: parachute first, then box_visual.
            box.visu = new[] { Go("parachute", go), Go("box_visual", go) };
            box.pickUpParticles = Go("pickup_particles", go).AddComponent<ParticleSystem>();
            box.explodeParticles = Go("explode_particles", go).AddComponent<ParticleSystem>();
            box.clip_explode = new AudioClip("box_explode");
        }

        static void SmashCube(GameObject go)
        {
            // Tagged "Smash", with its particles on a child object.
            go.tag = "Smash";
            go.AddComponent<PhotonView>();
            go.AddComponent<SmashCubeScript>().particles_touch = Go("touch_particles", go).AddComponent<ParticleSystem>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<BoxCollider>();
        }
    }
}
