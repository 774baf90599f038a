// The "MainMenu" scene as its Unity scene file would hold it: the menu with its fader, the level choice,
// the money, the main and upgrade pages (MenuSwithcer's "Scene" animator switches them), the loading
// panel and the prefabs of the panels the menu opens.
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the main menu scene, which Host.Start loads first.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        // Each build makes its own GameAssets, separate from the battle scene's.
        var assets = new GameAssets();
        // The camera comes first: the project's script order updates its scripts (MenuSwithcer) before the others'.
        var cameraObject = global::Build.Obj("Camera", null, 0, 0);
        cameraObject.tag = "MainCamera";
        cameraObject.Add<Camera>();
        var canvas = global::Build.Canvas(out var fadeImage);
        var ui = canvas.transform;

        var scene = global::Build.Ui("Scene", ui);
        // Value 0 shows MainPage and 1 shows UpgradePage, with MainPage as the start state. The
        // child pages below carry exactly these names, which is how Host's OnScreen hides
        // whichever page the animator is not in.
        scene.Animate(global::Build.Controller("MainMenuAnimationState", "0 MainPage 0.3; 1 UpgradePage 0.3"));
        var switcher = cameraObject.Add<MenuSwithcer>(s => s.Scene = scene);

        var menuObject = global::Build.Obj("Menu");
        menuObject.tag = "Menu";
        menuObject.Add<AudioSource>(a => a.loop = true);
        menuObject.Add<ScreenFader>(f => f.FadeImage = fadeImage);
        // Only Swordsman and Archer, the first two player units, are in the unlock list.
        menuObject.Add<GameInitializer>(g => g.UnitsToUnlock.AddRange(new[] { assets.PlayerUnits[0], assets.PlayerUnits[1] }));
        var menu = menuObject.Add<Menu>();

        var money = global::Build.Label("Money", ui);
        money.tag = "Money";
        // The label is both the tagged Money object and the text its MoneyController writes to.
        money.gameObject.Add<MoneyController>(m => m.MoneyText = money);
        var upgradeScene = global::Build.Obj("UpgradeScene");
        // This object carries the GameScope tag, the same tag the battle scene's scope object
        // carries.
        upgradeScene.tag = "GameScope";
        upgradeScene.Add<UpgradeSceneController>(u => { u.MoneyText = money; u.Canvas = canvas.GetComponent<Canvas>(); });

        var main = global::Build.Ui("MainPage", scene.transform).transform;
        global::Build.Button("Play", main, menu, "StartBattle");
        global::Build.Button("Upgrades", main, switcher, "OpenUpgradeMenu");
        global::Build.Button("Settings", main, menu, "OpenSettings");
        global::Build.Button("History", main, menu, "OpenHistory");
        global::Build.Button("EnemyInfo", main, menu, "OpenEnemyInfo");
        global::Build.Button("MoreGames", main, menu, "OpenMoreGames");
        global::Build.Button("Store", main, menu, "OpenInApp");
        global::Build.Button("Quit", main, menu, "CloseApplication");
        global::Build.Button("SelectGood", main, menu, "SelectGood");
        global::Build.Button("SelectBad", main, menu, "SelectBad");
        menu.LevelDownButton = global::Build.Button("LevelDown", main, menu, "DecreaseLevel").gameObject;
        // LevelText sits between LevelDown and LevelUp and is updated by its own LevelController.
        global::Build.Label("LevelText", main).gameObject.Add<LevelController>();
        menu.LevelUpButton = global::Build.Button("LevelUp", main, menu, "IncreaseLevel").gameObject;
        menu.IsLevelPerfect = global::Build.Localized("LevelPerfect", main, "PerfectBonus").gameObject;
        menu.IsLevelNotPerfect = global::Build.Localized("LevelNotPerfect", main, "Level").gameObject;

        var cheat = global::Build.Ui("CheatPanel", main).Add<Chit>();
        // Chained assignments give the menu and the cheat panel the same three InputFields, which
        // Host can fill with "set NAME VALUE".
        menu.LevelPointBySecInput = cheat.LevelPointBySecInput = global::Build.Ui("LevelPointBySec", cheat.transform).Add<InputField>();
        menu.LevelFuncShiftInput = cheat.LevelFuncShiftInput = global::Build.Ui("LevelFuncShift", cheat.transform).Add<InputField>();
        menu.LevelFuncLengthtInput = cheat.LevelFuncLengthtInput = global::Build.Ui("LevelFuncLength", cheat.transform).Add<InputField>();
        global::Build.Button("AddMoney", cheat.transform, cheat, "AddMoney");
        global::Build.Button("SaveLevelPointBySec", cheat.transform, cheat, "SetLevelPointBySec");
        global::Build.Button("SaveLevelFuncShift", cheat.transform, cheat, "SetLevelFuncShift");
        global::Build.Button("SaveLevelFuncLength", cheat.transform, cheat, "SetLevelFuncLength");

        var upgradePage = global::Build.Ui("UpgradePage", scene.transform).transform;
        // MenuPanels fills the rest of the upgrade page from the same assets.
        global::Build.Button("Back", upgradePage, switcher, "OpenMainMenu");
        MenuPanels.UpgradePage(upgradePage, assets);

        menu.Canvas = canvas.GetComponent<Canvas>();
        menu.SettingsPanel = Panels.Settings();
        menu.HistoryPanel = MenuPanels.History(assets);
        menu.EnemyInfoPanel = MenuPanels.EnemyInfo(assets);
        menu.MoreGamesPanel = MenuPanels.MoreGames();
        // The menu and the switcher share one in-app panel prefab.
        menu.InApp = switcher.InApp = MenuPanels.InApp();

        var loading = global::Build.Ui("LoadingPanel", ui, 640, 360, 1280, 720);
        loading.Add<LoadPanelController>(l => l.HelpMessages = new[] { "Tip1", "Tip2", "Tip3" });
        global::Build.Label("Text", global::Build.Ui("Background", loading.transform).transform);
        // The loading panel starts inactive, so Host neither shows nor clicks anything inside it
        // until it is activated.
        loading.SetActive(false);
        menu.LoadingPanel = loading;
        var continueButton = global::Build.Button("ContinueButton", ui, menu, "StatFadeInAfterLoadLevel");
        // The continue button starts in Continue_hidden, so Host reports it as not on screen until
        // its parameter becomes 1.
        continueButton.gameObject.Animate(global::Build.Controller("State", "0 Continue_hidden 0.2; 1 Continue_shown 0.2"));
        menu.ContinueButton = continueButton.gameObject;
    }
}
