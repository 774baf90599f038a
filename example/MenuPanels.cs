// The prefabs of the panels the main menu opens, and the buttons of its upgrade page.
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds UI prefabs in code: each public method creates or fills one menu screen, sets component
/// fields, and binds button clicks to methods given by name. The private helpers supply the shared
/// panel frame, scroll list, product rows and upgrade rows.
/// </summary>
public static class MenuPanels
{
    /// <summary>
    /// Fills an existing page instead of returning a prefab. One unit panel and one common panel
    /// are built first and shared by every button added here, so all unit buttons point at the same
    /// UpgradePanel prefab and all six common buttons at the same common panel.
    /// </summary>
    public static void UpgradePage(Transform page, GameAssets assets)
    {
        var unitPanel = UnitUpgradePanel();
        // In C# 5 and later the foreach variable is fresh on each pass, so each initializer below
        // captures its own unit, not the last one.
        foreach (var unit in assets.PlayerUnits)
        {
            // The button is created with neither target nor method. Its click is attached only
            // once UpgradeUnitButton exists, because that component is the listener's target.
            // Example: a unit named Archer gives a button named UpgradeArcher.
            var button = Build.Button("Upgrade" + unit.name, page, null, null);
            var upgrade = button.gameObject.Add<UpgradeUnitButton>(u => { u.Unit = unit; u.UpgradePanel = unitPanel; });
            // The method is given as a string, so the compiler does not check that
            // ShowUpgradePanel exists on UpgradeUnitButton.
            button.onClick.AddPersistentListener(upgrade, "ShowUpgradePanel");
        }
        var commonPanel = CommonUpgradePanel();
        // Common returns the strategy it added, which lets this line also set MaxMoneyByLevel, a
        // field the other five strategies do not get here.
        Common<ScoreIncreaseUpgradeStrategy>(page, commonPanel, "ScoreIncrease", 300, 10).MaxMoneyByLevel = GameAssets.MaxMoneyByLevel;
        Common<VillageHealthUpgradeStrategy>(page, commonPanel, "VillageHealth", 300, 10);
        Common<MoneyByKillUpgradeStrategy>(page, commonPanel, "MoneyByKill", 300, 10);
        // The last two arguments are start price and maximum level: 300 and 10 for the first three
        // upgrades, 450 and 8 here, and 600 and 10 for the last two.
        Common<DecelerationAreaEffectUpgradeStrategy>(page, commonPanel, "DecelerationAreaEffect", 450, 8);
        Common<DiscordAreaEffectUpgradeStrategy>(page, commonPanel, "DiscordAreaEffect", 600, 10);
        Common<PlayerRageAreaEffectUpgradeStrategy>(page, commonPanel, "PlayerRageAreaEffect", 600, 10);
    }

    public static GameObject History(GameAssets assets)
    {
        var panel = Panel("HistoryPanel", "CommonUpgradePanelAnimState", "ClosePanel");
        // The controller is added before the widgets so that each widget built below can be stored
        // straight into its fields.
        var history = panel.Add<HistoryController>(h => h.LevelRepository = assets.Levels);
        Build.Localized("HistoryTitle", panel.transform, "History");
        // ScrollRect must be assigned before the next line, which parents the story label under it
        // so the text sits inside the scrolled area. The scrollbar is a sibling under the panel
        // instead.
        history.ScrollRect = Build.Ui("Scroll", panel.transform).Add<ScrollRect>();
        history.Text = Build.Label("Story", history.ScrollRect.transform);
        history.Scrollbar = Build.Ui("Scrollbar", panel.transform).Add<Scrollbar>();
        Build.Button("CloseHistory", panel.transform, history, "HidePanel");
        return panel;
    }

    public static GameObject EnemyInfo(GameAssets assets)
    {
        // The card is a separate parentless prefab handed to EnemyInfoPanel as UnitInfoPanelPref.
        // The icon and labels bound below belong to each card, not to the panel.
        var card = Engine.Prefab(Build.Ui("EnemyCard", null, 0, 0, 800, 150));
        var model = card.Add<UnitInfoModel>();
        model.Icon = Build.Ui("Icon", card.transform).Add<Image>();
        model.Name = Build.Label("Name", card.transform);
        model.Description = Build.Label("Stats", card.transform);
        model.Params = Build.Label("Description", card.transform);

        var panel = Panel("EnemyInfoPanel", "UpgradePanelState", "DestroyPanel");
        panel.Add<EnemyInfoPanel>(e =>
        {
            e.UnitInfoPanelPref = card;
            // Both repositories are fetched as components of the asset objects at the moment the
            // prefab is built.
            e.LevelRepository = assets.Levels.GetComponent<LevelRepository>();
            e.UnitRepository = assets.UnitRepository.GetComponent<UnitRepository>();
        });
        Build.Localized("EnemyInfoTitle", panel.transform, "EnemyInfo");
        Build.Button("CloseButton", panel.transform, null, null);
        // Builds Viewport and Content under an inner Panel child. No reference to them is kept
        // here.
        ScrollList(Build.Ui("Panel", panel.transform).transform);
        return panel;
    }

    public static GameObject MoreGames()
    {
        var panel = Panel("MoreGamesPanel", "UpgradePanelState", "DestroyPanel");
        var controller = panel.Add<MoreGamesController>();
        Build.Localized("MoreGamesText", panel.transform, "MoreGamesText");
        var link = Build.Button("GameLink", panel.transform, null, null);
        // The link button gets its own LinkController, with its target address set, and its click
        // calls OpenLink. The close button below targets the panel's MoreGamesController instead.
        link.onClick.AddPersistentListener(link.gameObject.Add<LinkController>(l => l.Link = "https://example.com/more-games"), "OpenLink");
        Build.Button("CloseMoreGames", panel.transform, controller, "HidePanel");
        return panel;
    }

    public static GameObject InApp()
    {
        var panel = Panel("InAppPanel", "CommonUpgradePanelAnimState", "ClosePanel");
        var store = panel.Add<InAppManager>();
        Build.Localized("StoreTitle", panel.transform, "StoreTitle");
        // Each product line adds a buy button whose click argument is the product id constant, and
        // returns the price label that the store keeps in the matching Text field.
        store.TextMoney15000 = Product(panel.transform, store, "Money15000", InAppManager.pMoney15000);
        store.TextMoney50000 = Product(panel.transform, store, "Money50000", InAppManager.pMoney50000);
        store.TextMoney180000 = Product(panel.transform, store, "Money180000", InAppManager.pMoney180000);
        store.TextMoney900000 = Product(panel.transform, store, "Money900000", InAppManager.pMoney900000);
        // Only the no-ads product gets a heading label placed before its row; the four money
        // products have none.
        Build.Localized("NoAdsLabel", panel.transform, "NoAds");
        store.TextMoneyNoAds = Product(panel.transform, store, "NoAds", InAppManager.pNoAds);
        Build.Button("Restore", panel.transform, store, "RestorePurchases");
        Build.Button("CloseStore", panel.transform, store, "CloseInAppPanel");
        return panel;
    }

    /// <summary>
    /// Each of the six panels in this class comes from this frame: a parentless prefab with the
    /// same four layout numbers, animated through the given parameter and hide event. Two pairs
    /// occur. CommonUpgradePanelAnimState with ClosePanel is used by History, InApp and the common
    /// upgrade panel. UpgradePanelState with DestroyPanel is used by EnemyInfo, MoreGames and the
    /// unit upgrade panel.
    /// </summary>
    private static GameObject Panel(string name, string parameter, string hideEvent)
    {
        var panel = Engine.Prefab(Build.Ui(name, null, 640, 360, 900, 600));
        panel.Animate(Build.Panel(parameter, hideEvent));
        return panel;
    }

    /// <summary>
    /// Creates Viewport under the parent and Content under Viewport. The Content object that
    /// Build.Ui returns is dropped.
    /// </summary>
    private static void ScrollList(Transform parent) => Build.Ui("Content", Build.Ui("Viewport", parent).transform, 0, 0, 800, 0);

    /// <summary>
    /// Example: name Money15000 gives a button BuyMoney15000 that calls BuyProductID with
    /// productId, plus a label Money15000Price, which is returned.
    /// </summary>
    private static Text Product(Transform panel, InAppManager store, string name, string productId)
    {
        Build.Button("Buy" + name, panel, store, "BuyProductID", productId);
        return Build.Label(name + "Price", panel);
    }

    private static GameObject UnitUpgradePanel()
    {
        // A single row prefab serves the unit upgrade list. Its icon, labels, money icon and
        // button are all bound to UpgradePanelItemModel fields.
        var row = Engine.Prefab(Build.Ui("UpgradeRow", null, 0, 0, 800, 100));
        var item = row.Add<UpgradePanelItemModel>();
        item.Image = Build.Ui("Icon", row.transform).Add<Image>();
        item.Name = Build.Label("Name", row.transform);
        item.Description = Build.Label("Description", row.transform);
        item.Params = Build.Label("Params", row.transform);
        item.Price = Build.Label("Price", row.transform);
        item.MoneyIcon = Build.Ui("MoneyIcon", row.transform).Add<Image>();
        item.UpgradeButton = Build.Button("UpgradeButton", row.transform, null, null);
        // The row's upgrade button gets an UpgradeStrategyButton component but no click listener
        // here.
        item.UpgradeButton.gameObject.Add<UpgradeStrategyButton>();

        var panel = Panel("UpgradePanel", "UpgradePanelState", "DestroyPanel");
        // The row prefab reaches UpgradePanel only through UpgradeParamPanelPref. The close and
        // unlock buttons built below get no target here.
        panel.Add<UpgradePanel>(p => p.UpgradeParamPanelPref = row);
        Build.Ui("Image", panel.transform).Add<Image>();
        Build.Label("Text", panel.transform);
        Build.Button("CloseButton", panel.transform, null, null);
        var body = Build.Ui("Panel", panel.transform).transform;
        Build.Label("UnitNameText", body);
        // The unlock price, unlock level and unlock button sit in their own UnlockPanel child of
        // the body, apart from the scroll list added after them.
        var unlock = Build.Ui("UnlockPanel", body).transform;
        Build.Localized("UnlockPriceLabel", unlock, "Price");
        Build.Label("UnlockPriceText", unlock);
        Build.Localized("UnlockLevelLabel", unlock, "UnlockLevelValue");
        Build.Label("UnlockLevelText", unlock);
        Build.Button("UnlockButton", unlock, null, null);
        ScrollList(body);
        return panel;
    }

    private static GameObject CommonUpgradePanel()
    {
        var panel = Panel("CommonUpgradePanel", "CommonUpgradePanelAnimState", "ClosePanel");
        // All six buttons that Common adds open this one panel through their UpgradeCommonButton.
        panel.Add<UpgradeCommonPanelScript>();
        Build.Ui("UpgradeIcon", panel.transform).Add<Image>();
        Build.Label("UpgradeName", panel.transform);
        Build.Label("UpgradeDescription", panel.transform);
        Build.Label("ParamsValue", panel.transform);
        Build.Label("Price", panel.transform);
        Build.Button("UpgradeButton", panel.transform, null, null);
        Build.Button("CloseButton", panel.transform, null, null);
        return panel;
    }

    /// <summary>
    /// Adds one common-upgrade button to the page, points it at the shared panel, and puts strategy
    /// T on the same GameObject. Keys are derived from name. Example: VillageHealth gives
    /// Description VillageHealthDescription and MaxLevelDescription
    /// VillageHealthMaxLevelDescription, both keys in LocalizationProvider, and its sprite is
    /// looked up by VillageHealth.
    /// </summary>
    private static T Common<T>(Transform page, GameObject panel, string name, int startPrice, int maxLevel) where T : CommonUpgradeStrategyBase
    {
        var button = Build.Button(name, page, null, null);
        button.gameObject.Add<UpgradeCommonButton>(b => b.UpgradePanel = panel);
        return button.gameObject.Add<T>(s =>
        {
            s.Name = name;
            s.Description = name + "Description";
            s.MaxLevelDescription = name + "MaxLevelDescription";
            s.Image = Build.Sprite(name);
            s.StartPrice = startPrice;
            s.MaxLevel = maxLevel;
        });
    }
}
