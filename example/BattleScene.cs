// The "GameGood" scene as its Unity scene file would hold it: the battlefield (village, gate, points, camera),
// the battle's canvas with its buttons, and the prefabs the game instantiates (boss, portal, flag, panels).
// World x runs from the village (-12) to the boss's point (12); the canvas works in screen pixels.
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the battle scene that Host.Start registers under "GameGood". It creates every object
/// directly through the Build helpers rather than loading a scene file.
/// </summary>
public static class BattleScene
{
    /// <summary>Opens the battle in the game's test mode, as a scene with GameScope.IsTestMode set would.</summary>
    public static bool IsTestMode = System.Environment.GetEnvironmentVariable("GAME_TEST_MODE") == "1";

    /// <summary>
    /// Objects are created in an order that matters. The camera comes first, then the canvas and
    /// its widgets, then the GameScope component, early enough for the test button to target it.
    /// The scope's references are filled in only at the end, once every object they point at
    /// exists.
    /// </summary>
    public static void Build()
    {
        // Each build makes a fresh GameAssets, so every load of this scene gets its own unit,
        // level and repository prefabs.
        var assets = new GameAssets();
        // The camera comes first: the project's script order updates its scripts (ViewDrag) before the others'.
        var cameraObject = global::Build.Obj("Camera", null, -6, 0);
        cameraObject.tag = "MainCamera";
        cameraObject.Add<Camera>();
        // The fade image covers the whole screen and starts fully opaque black. It is handed to
        // the ScreenFader on the GameScope object below.
        var canvas = global::Build.Canvas(out var fadeImage);
        var ui = canvas.transform;
        var scoreText = global::Build.Label("ScoreText", ui, "0");
        var waveNum = global::Build.Label("WaveNum", ui);
        global::Build.Localized("WaveLabel", ui, "Wave");
        var perfectStar = global::Build.Ui("PerfectStar", ui);
        // Parameter value 0 plays Star_shown, a 0.2 s loop and the start state; value 1 plays
        // Star_hidden. The default unscaled update keeps it animating whatever the time scale, and
        // while Star_hidden plays, Host counts the star as off screen.
        perfectStar.Animate(global::Build.Controller("state", "0 Star_shown 0.2 loop; 1 Star_hidden 0.3"));
        perfectStar.Add<PerfectStarController>();
        // Host.Show prints any Image whose name ends in "Bar" as a fill percentage, so these two
        // names show as the village's and the boss's health.
        var villageBar = global::Build.Ui("VillageHealthBar", ui).Add<Image>();
        var bossBar = global::Build.Ui("BossHealthBar", ui).Add<Image>();
        // Only the boss bar carries a tag; the village bar is handed to the Village by reference
        // further down.
        bossBar.tag = "BossHealthBar";

        var gameScopeObject = global::Build.Obj("GameScope");
        gameScopeObject.tag = "GameScope";
        gameScopeObject.Add<AudioSource>(a => a.loop = true);
        gameScopeObject.Add<ScreenFader>(f => f.FadeImage = fadeImage);
        var gameScope = gameScopeObject.Add<GameScope>();

        // A 1280 by 120 strip centred at (640, 60) in canvas pixels. It holds the unit,
        // area-effect and mode buttons.
        var buttons = global::Build.Ui("ButtonsPanel", ui, 640, 60, 1280, 120);
        for (var i = 0; i < assets.PlayerUnits.Length; i++)
        {
            // One button per player unit, named "Create" plus the prefab name, for example
            // "CreateSwordsman". Build.Button gets no target here; the listener is added once the
            // CreateUnitButton exists.
            var button = global::Build.Button("Create" + assets.PlayerUnits[i].name, buttons.transform, null, null);
            // The lambda captures the loop variable i and reads the right value only because
            // Build.Add invokes it at once, storing the current index and unit (0 for Swordsman)
            // before i moves on.
            var create = button.gameObject.Add<CreateUnitButton>(c => { c.Unit = assets.PlayerUnits[i]; c.Index = i; c.Button = button; });
            button.onClick.AddPersistentListener(create, "CreateUnit");
            global::Build.Ui("Image", button.transform).Add<Image>();
            global::Build.Label("TextPrice", button.transform);
            global::Build.Label("TextCount", button.transform);
        }
        // One particle prefab at y -1 serves all three area buttons.
        var vfx = Engine.Prefab(global::Build.Obj("EffectVfx", null, 0, -1));
        vfx.Add<UnityEngine.ParticleSystem>();
        var selector = Engine.Prefab(global::Build.Obj("AreaSelector", null, 0, -1));
        // The three area-effect buttons differ only in component type and share the same effect
        // and selector prefabs.
        AreaButton<DeacelerationAreaEffectButton>("Deceleration", buttons.transform, vfx, selector);
        AreaButton<DiscordAreaEffectButton>("Discord", buttons.transform, vfx, selector);
        AreaButton<PlayerRageAreaEffectButton>("PlayerRage", buttons.transform, vfx, selector);

        var modes = buttons.Add<GameModeController>();
        modes.ButtonAttack = global::Build.Button("Attack", buttons.transform, modes, "SetGameModeAttack");
        // Attack starts non-interactable, so Host's "click Attack" answers "Attack is disabled"
        // until it is turned back on. Retreat and HoldPosition start clickable.
        modes.ButtonAttack.interactable = false;
        modes.ButtonRetreat = global::Build.Button("Retreat", buttons.transform, modes, "SetGameModeRetreat");
        modes.ButtonHoldPosition = global::Build.Button("HoldPosition", buttons.transform, modes, "SetGameModeHoldPosition");

        var pause = global::Build.Button("PauseButton", ui, null, null);
        // The pause button gets a GameMenuController of its own, holding the game menu panel
        // prefab and a settings panel separate from the one GameMenuPanel builds for the panel's
        // own controller.
        var menu = pause.gameObject.Add<GameMenuController>(m => { m.GameMenuPanel = GameMenuPanel(); m.SettingsPanel = Panels.Settings(); });
        pause.onClick.AddPersistentListener(menu, "ShowGameMenu");

        var adButton = global::Build.Button("AdButton", ui, null, null);
        // The first clause is the start state, so the ad button begins in Ad_hidden. Host treats
        // it as off screen until the parameter becomes 1.
        adButton.gameObject.Animate(global::Build.Controller("State", "0 Ad_hidden 0.2; 1 Ad_shown 0.2"));
        var ads = adButton.gameObject.Add<AdsInFightManager>(a => a.ScoreIncTextEffect = ScorePopup());
        adButton.onClick.AddPersistentListener(ads, "ShowAd");
        // The test-unit button exists only if GAME_TEST_MODE was "1" when this class was first
        // initialised. It calls CreateTestUnit on the scope.
        if (IsTestMode) global::Build.Button("TestUnitButton", ui, gameScope, "CreateTestUnit");

        var middle = global::Build.Obj("Middle", null, -4, 2);
        // Camera_idle loops at value 0. Value 1 plays the 2 s Camera_to_boss and fires
        // CreatePortal at 1 s; value 2 plays Camera_to_village and fires ShowVillageTutorial at
        // its 2 s end. Passing false puts these clips on scaled game time.
        cameraObject.Animate(global::Build.Controller("State", "0 Camera_idle 1 loop; 1 Camera_to_boss 2 CreatePortal@1; 2 Camera_to_village 2 ShowVillageTutorial"), false);
        // Dragging is bounded to x -16..20, a little wider than the village at -12 and the enemy
        // start at 16.
        cameraObject.Add<ViewDrag>(v => { v.XMin = -16; v.XMax = 20; v.ButtonsPanel = buttons; v.Middel = middle; v.Canvas = canvas.GetComponent<Canvas>(); });
        cameraObject.Add<TutorialController>();

        var village = global::Build.Obj("Village", null, -12, -1);
        village.tag = "Village";
        // The village starts with 300 health and is also the player's attack point on the scope
        // below.
        village.Add<Village>(v => { v.Health = 300; v.HealthBar = villageBar.gameObject; });
        var gate = global::Build.Obj("Gate", null, -9, -1);
        gate.Animate(global::Build.Controller("NeedOpenDoor", "0 Gate_closed 0.5; 1 Gate_open 0.5"), false);
        // These points are children of the gate at x -9, so their local offsets of -2 and 2 put
        // OpenPoint at world x -11 and ClosePoint at -7.
        gate.Add<Vorota>(v => { v.OpenPoint = global::Build.Obj("OpenPoint", gate.transform, -2); v.ClosePoint = global::Build.Obj("ClosePoint", gate.transform, 2); });

        // The start and attack points sit on y -1 like the village and gate; enemies start at 16
        // and head for 12.
        gameScope.UnitRepository = assets.UnitRepository;
        gameScope.Levels = assets.Levels;
        gameScope.PlayerStartPoint = global::Build.Obj("PlayerStartPoint", null, -12, -1);
        gameScope.EnemyStartPoint = global::Build.Obj("EnemyStartPoint", null, 16, -1);
        gameScope.PlayerAttackPoint = village;
        gameScope.EnemyAttackPoint = global::Build.Obj("EnemyAttackPoint", null, 12, -1);
        // Matches the gate's own x of -9.
        gameScope.DoorOpenPoint = global::Build.Obj("DoorOpenPoint", null, -9, -1);
        gameScope.BossPrefab = Boss();
        gameScope.Portal = Engine.Prefab(global::Build.Obj("Portal", null, 15, -1));
        // Portal_open plays first for 1 s, fires GameCanPlay at its end, then moves to
        // Portal_idle. Portal_idle loops and has no parameter entry of its own. Value 1 plays
        // Portal_close and fires DestroyGameObject after 1 s.
        gameScope.Portal.Animate(global::Build.Controller("State", "- Portal_open 1 ->Portal_idle GameCanPlay; - Portal_idle 1 loop; 1 Portal_close 1 DestroyGameObject"), false);
        gameScope.Portal.Add<PortalController>();
        gameScope.FlagPrefab = Engine.Prefab(global::Build.Obj("Flag"));
        gameScope.ScoreText = scoreText;
        gameScope.WaveNum = waveNum;
        gameScope.PerfectStar = perfectStar;
        gameScope.ButtonHoldPosition = modes.ButtonHoldPosition;
        gameScope.MaxMoneyByLevel = GameAssets.MaxMoneyByLevel;
        gameScope.EndGamePanel = EndGamePanel();
        gameScope.StoryPanel = StoryPanel();
        // Both tutorial panels come from one builder and differ only in name and tip key.
        gameScope.BossTutorialPanel = TutorialPanel("BossTutorialPanel", "Tip1");
        gameScope.VillageTutorialPanel = TutorialPanel("VillageTutorialPanel", "Tip2");
        // The scope gets the same panel prefab that the pause button's controller holds.
        gameScope.GameMenuPanelPref = menu.GameMenuPanel;
        gameScope.VictoryAudio = new AudioClip { name = "Victory" };
        gameScope.IsTestMode = IsTestMode;
    }

    /// <summary>
    /// Builds one area-effect button: the button with its image and count label. Its Background and
    /// Block images are placed beside it under the same parent rather than inside it, and the block
    /// image starts inactive.
    /// </summary>
    private static void AreaButton<T>(string name, Transform parent, GameObject vfx, GameObject selector) where T : AreaEffectButton
    {
        var button = global::Build.Button(name, parent, null, null);
        var effect = button.gameObject.Add<T>();
        button.onClick.AddPersistentListener(effect, "OnClick");
        global::Build.Ui("Image", button.transform).Add<Image>();
        effect.Button = button;
        effect.BackgroundImage = global::Build.Ui(name + "Background", parent).Add<Image>();
        effect.BlockImage = global::Build.Ui(name + "Block", parent).Add<Image>();
        effect.BlockImage.gameObject.SetActive(false);
        effect.AttackCountText = global::Build.Label(name + "Count", button.transform);
        effect.CooldownTime = 8;
        // Enumerable.Repeat yields the same ParticleSystem reference 12 times, so all twelve
        // entries point at the one shared prefab's component.
        effect.VFXs = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(vfx.GetComponent<UnityEngine.ParticleSystem>(), 12));
        effect.AreaSelector = selector;
    }

    /// <summary>
    /// The boss prefab is a root with a BossBody child; the animator and Boss component sit on the
    /// child.
    /// </summary>
    private static GameObject Boss()
    {
        var root = Engine.Prefab(global::Build.Obj("Boss"));
        var body = global::Build.Obj("BossBody", root.transform);
        var controller = global::Build.Controller("State",
            "0 Boss_call 0.6 ->Boss_called SetStayState; - Boss_called 0.1; 1 Boss_stay 1 loop; 2 Boss_move 1 loop");
        controller.States[1].Behaviours.Add(new BossStayAction());
        // Passing false keeps the boss's clips on scaled game time.
        body.Animate(controller, false);
        body.Add<Boss>(b => { b.Speed = 1.5f; b.Health = 1200; b.ScoreByKilling = 100; });
        return root;
    }

    private static GameObject ScorePopup()
    {
        var popup = Engine.Prefab(global::Build.Ui("ScorePopup", null));
        // One 0.6 s clip on unscaled time fires IncScore halfway, at 0.3 s, and DestroyThis at its
        // end.
        popup.Animate(global::Build.Controller("State", "0 Popup 0.6 IncScore@0.3 DestroyThis"));
        popup.Add<ScoreIncTextEffectController>(s => s.Text = global::Build.Label("ScorePopupText", popup.transform));
        return popup;
    }

    /// <summary>A panel that pauses the battle once shown and destroys itself after its hide clip.</summary>
    private static GameObject PausingPanel(string name, float width, float height)
    {
        // Centred at (640, 360), with the given width and height.
        var panel = Engine.Prefab(global::Build.Ui(name, null, 640, 360, width, height));
        // GamePause fires at the end of the 0.3 s Show clip. Unscaled time lets the Hide clip and
        // its DestroyThis still play while the game is paused.
        panel.Animate(global::Build.Controller("State", "0 Show 0.3 GamePause; 1 Hide 0.3 DestroyThis"));
        return panel;
    }

    private static GameObject GameMenuPanel()
    {
        var panel = PausingPanel("GameMenuPanel", 500, 400);
        var controller = panel.Add<GameMenuController>(m => m.SettingsPanel = Panels.Settings());
        // The panel's controller points back at the panel itself, while the pause button's
        // controller points at this prefab.
        controller.GameMenuPanel = panel;
        global::Build.Localized("PauseTitle", panel.transform, "Pause");
        global::Build.Button("Continue", panel.transform, controller, "HideGameMenu");
        global::Build.Button("Restart", panel.transform, controller, "RestartBattle");
        global::Build.Button("MainMenu", panel.transform, controller, "MainMenu");
        global::Build.Button("Settings", panel.transform, controller, "OpenSettings");
        return panel;
    }

    private static GameObject EndGamePanel()
    {
        var panel = PausingPanel("EndGamePanel", 600, 400);
        var controller = panel.Add<EndGamePanelController>();
        // Each value label sits beside a localized caption. The controller keeps only the value
        // texts; the captions get their text through LocalizationApplier.
        controller.Text = global::Build.Label("Result", panel.transform);
        global::Build.Localized("KillBonusLabel", panel.transform, "KillBonus");
        controller.KillBonusText = global::Build.Label("KillBonus", panel.transform);
        global::Build.Localized("PerfectBonusLabel", panel.transform, "PerfectBonus");
        controller.PerfectVictoryText = global::Build.Label("PerfectBonus", panel.transform);
        global::Build.Localized("LevelBonusLabel", panel.transform, "LevelBonus");
        controller.LevelBonusText = global::Build.Label("LevelBonus", panel.transform);
        global::Build.Localized("TotalLabel", panel.transform, "Total");
        controller.ScoreText = global::Build.Label("Total", panel.transform);
        global::Build.Button("Close", panel.transform, controller, "Close");
        global::Build.Button("Restart", panel.transform, controller, "RestartBattle");
        return panel;
    }

    private static GameObject StoryPanel()
    {
        var panel = PausingPanel("StoryPanel", 700, 500);
        // The story text label is not handed to the controller. Only the Continue button is wired
        // to it, by the method name HideGameMenu.
        global::Build.Label("Text", panel.transform);
        var controller = panel.Add<StoryPanelController>();
        global::Build.Button("Continue", panel.transform, controller, "HideGameMenu");
        return panel;
    }

    private static GameObject TutorialPanel(string name, string tip)
    {
        // Unlike the pausing panels, a tutorial panel starts in Tutorial_hidden, so Host treats it
        // as off screen until its parameter reaches 1. Value 2 plays the hide clip and destroys
        // the panel.
        var panel = Engine.Prefab(global::Build.Ui(name, null, 640, 360, 600, 200));
        panel.Animate(global::Build.Controller("State", "0 Tutorial_hidden 0.1; 1 Tutorial_shown 0.3; 2 Tutorial_hide 0.3 DestroyThis"));
        // Both the boss and the village tutorial panels use BossTutorialPanelController.
        panel.Add<BossTutorialPanelController>();
        global::Build.Localized(name + "Text", panel.transform, tip);
        return panel;
    }
}
