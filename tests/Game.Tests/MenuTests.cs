/*
 * Checks the main menu. This covers the money display and side buttons, level selection, which
 * page or panel may open at a time, settings, history and enemy info. It also covers the store and
 * its purchases, unit and common upgrades, and the cheat panel. The Launch helper opens the menu
 * with saved money, level 0 and a language before any extra setup runs. The other helpers find
 * children by name path, collect components from the scene, and compare the saved money with its
 * label. Tests that change static flags, such as the quit request or the store answer, reset them
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Store product ids. The store page is expected to hold a "&lt;id&gt;Price" label and a
    /// "Buy&lt;id&gt;" button for each one.
    /// </summary>
    private static readonly string[] Products = { "Money15000", "Money50000", "Money180000", "Money900000", "NoAds" };

    /// <summary>
    /// Maps a common upgrade's name to the repository setter for its level, so a test can put any
    /// common upgrade one step below its maximum. A strategy whose name is missing here makes the
    /// lookup throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, Action<int>> SaveCommonLevel = new Dictionary<string, Action<int>>
    {
        { "ScoreIncrease", Repository.SaveScoreIncreaseLevel },
        { "VillageHealth", Repository.SaveVillageHealthLevel },
        { "MoneyByKill", Repository.SaveMoneyByKillLevel },
        { "DecelerationAreaEffect", Repository.SaveDecelerationAreaEffectLevel },
        { "DiscordAreaEffect", Repository.SaveDiscordAreaEffectLevel },
        { "PlayerRageAreaEffect", Repository.SavePlayerRageAreaEffectLevel },
    };

    /// <summary>Opens the main menu in English on the first level with the given money.</summary>
    private static void Launch(int money = 0, Action setup = null) => Play.Launch(() =>
    {
        // The setup runs after these defaults, so it can override them; for example, a later
        // SaveCurrentLevel raises the current level.
        Repository.SaveCurrentLevel(Race.People, 0);
        Repository.SaveMoneyGood(money);
        Repository.SaveLanguage(1);
        setup?.Invoke();
    });

    /// <summary>
    /// Walks the path one name at a time from the parent's transform. For example, Part(panel,
    /// "Panel", "UnlockPanel") finds Panel under panel, then UnlockPanel under Panel.
    /// </summary>
    private static Transform Part(Component parent, params string[] path) => path.Aggregate(parent.transform, GameObjectHelper.GetChildByName);

    private static string Child(Component parent, string name) => Part(parent, name).GetComponent<Text>().text;

    /// <summary>
    /// Collects each component of type T attached to a scene object and skips objects without one.
    /// An empty list means no such panel exists in the scene.
    /// </summary>
    private static List<T> All<T>() where T : Component => Engine.SceneObjects.Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();

    /// <summary>
    /// Checks that the saved money and the on-screen label agree, so any change of money must
    /// update both.
    /// </summary>
    private static void Money(int money)
    {
        Assert.Equal(money, Repository.GetMoneyGood());
        Assert.Equal(money.ToString(), Play.Text("Money"));
    }

    [Fact]
    public void TheMoneyShowsTheSavedMoneyAndEitherSideReloadsTheMenu()
    {
        Launch(1234);
        Money(1234);
        // Each side button reloads the menu, which gives a new Menu instance. The selected side
        // stays People and the money is kept.
        foreach (var side in new[] { "SelectBad", "SelectGood" })
        {
            var menu = Play.Find<Menu>();
            Play.Do("click " + side, "wait 0.1");
            Assert.NotSame(menu, Play.Find<Menu>());
            Assert.Equal(Race.People, StaticParams.SelectedSide);
            Money(1234);
        }
        Play.NoErrors();
    }

    [Fact]
    public void TheLevelChoiceMovesBetweenTheFirstAndTheHighestOpenLevel()
    {
        Launch(setup: () =>
        {
            Repository.SaveCurrentLevel(Race.People, 3);
            // Saves levels 0 to 2 with only level 1 perfect. The point rates run 50 to 52, the
            // shifts 1.5 to 3.5 and the lengths 2.2 to 4.2, so level 1 shows a shift of 2.5 and a
            // length of 3.2.
            for (var i = 0; i < 3; i++) Repository.SaveLevel(i, i == 1, 50 + i, 1.5f + i, 2.2f + i);
        });
        // Checks the selected level, its one-based label and which of the perfect and not-perfect
        // markers is shown. For levels with saved info it also checks the points-per-second field.
        void Shows(int level, bool perfect, bool notPerfect)
        {
            Assert.Equal(level, StaticParams.SelectedLevel);
            Assert.Equal((level + 1).ToString(), Play.Text("LevelText"));
            Assert.Equal(perfect, Play.Find<Text>("LevelPerfect").gameObject.activeSelf);
            Assert.Equal(notPerfect, Play.Find<Text>("LevelNotPerfect").gameObject.activeSelf);
            if (level < 3) Assert.Equal((50 + level).ToString(), Play.Find<InputField>("LevelPointBySec").text);
        }

        // Level 3 has no saved result, so neither marker shows.
        Shows(3, false, false);
        Play.Do("click LevelDown");
        Shows(2, false, true);
        Play.Do("click LevelDown");
        Shows(1, true, false);
        Assert.Equal("2.5", Play.Find<InputField>("LevelFuncShift").text);
        Assert.Equal("3.2", Play.Find<InputField>("LevelFuncLength").text);
        Play.Do("click LevelDown");
        Shows(0, false, true);
        // At level 0 LevelDown is hidden, so the click finds no button.
        Assert.Equal("no button LevelDown on screen\n", Play.Do("click LevelDown"));
        // Four LevelUp clicks from 0 return to 3, and LevelDown is visible again.
        Play.Do("click LevelUp", "click LevelUp", "click LevelUp", "click LevelUp");
        Shows(3, false, false);
        Assert.True(Play.Find<Button>("LevelDown").gameObject.activeSelf);

        // A relaunch at StaticParams.MaxLevel shows the label "99" and hides LevelUp.
        Launch(setup: () => Repository.SaveCurrentLevel(Race.People, StaticParams.MaxLevel));
        Assert.Equal("99", Play.Text("LevelText"));
        Assert.Equal("no button LevelUp on screen\n", Play.Do("click LevelUp"));
        Play.NoErrors();
    }

    [Fact]
    public void OnePageOrPanelAtATimeAndEscapeLeavesTheUpgradePageThenQuits()
    {
        // IsQuitRequested is static, so it is reset in finally to keep a failed assertion from
        // leaving it set for other tests.
        try
        {
            Launch();
            // Clicks made while the upgrade page opens are ignored, so settings and history do not
            // open and play does not start.
            Play.Do("click Upgrades", "wait 0.4", "click Settings", "click History", "click Play", "wait 0.5");
            Assert.Equal("UpgradePage", Play.Find<Animator>("Scene").CurrentStateName);
            Assert.Empty(All<SettingsPanelController>());
            Assert.Empty(All<HistoryController>());
            Assert.False(Play.Find<LoadPanelController>().gameObject.activeSelf);

            // Escape on the upgrade page returns to the main page instead of quitting.
            Play.Do("key escape", "wait 0.4");
            Assert.Equal("MainPage", Play.Find<Animator>("Scene").CurrentStateName);
            Assert.False(Application.IsQuitRequested);
            // With settings open, the other buttons do nothing and the scene stays on the main
            // page.
            Play.Do("click Settings", "click History", "click EnemyInfo", "click MoreGames", "click Upgrades", "click Play", "wait 0.5");
            Assert.Single(All<SettingsPanelController>());
            Assert.Empty(All<HistoryController>());
            Assert.Empty(All<EnemyInfoPanel>());
            Assert.Empty(All<MoreGamesController>());
            Assert.Equal("MainPage", Play.Find<Animator>("Scene").CurrentStateName);
            Assert.False(Play.Find<LoadPanelController>().gameObject.activeSelf);

            // Once settings are closed, escape on the main page requests quit. The Quit button
            // does the same after a relaunch.
            Play.Do("click CloseSettings", "wait 0.5", "key escape");
            Assert.True(Application.IsQuitRequested);

            Application.IsQuitRequested = false;
            Launch();
            Play.Do("click Quit");
            Assert.True(Application.IsQuitRequested);
            Play.NoErrors();
        }
        finally
        {
            Application.IsQuitRequested = false;
        }
    }

    [Fact]
    public void AHiddenButtonIsNotOnScreen()
    {
        Launch();
        // A hidden button is left out of the show listing, and a click on it reports that it is
        // not on screen.
        Assert.DoesNotContain("[ContinueButton]", Play.Do("show"));
        Assert.Equal("no button ContinueButton on screen\n", Play.Do("click ContinueButton", "wait 1"));
        Play.NoErrors();
    }

    [Fact]
    public void OnlyThePageTheMenuShowsIsOnScreen()
    {
        Launch();
        // On the upgrade page, the main page's buttons cannot be clicked.
        var screen = Play.Do("click Upgrades", "show");
        Assert.Contains("[Back]", screen);
        Assert.DoesNotContain("[Play]", screen);
        Assert.Equal("no button Settings on screen\n", Play.Do("click Settings"));
        Play.NoErrors();
    }

    [Fact]
    public void SettingsShowAndSaveTheVolumesAndTheLanguageInTheMenuAndInBattle()
    {
        Launch(setup: () => { Repository.SaveFXVolume(0.3f); Repository.SaveMusicVolume(0.7f); });
        Play.Do("click Settings", "wait 0.4");
        // The sliders and the dropdown start from the volumes saved in the setup and the language
        // index saved by Launch.
        Assert.Equal(0.3f, Play.Find<Slider>("FxSlider").value);
        Assert.Equal(0.7f, Play.Find<Slider>("MusicSlider").value);
        Assert.Equal(1, Play.Find<Dropdown>("LanguageDropdown").value);

        // Setting the controls saves each value at once. The menu music source follows the music
        // volume, and language 0 relocalizes the visible text.
        Play.Do("set FxSlider 0.2", "set MusicSlider 0.5", "set LanguageDropdown 0");
        Assert.Equal(0.2f, Repository.GetFXVolume());
        Assert.Equal(0.5f, Repository.GetMusicVolume());
        Assert.Equal(0.5f, Play.Find<AudioSource>("Menu").volume);
        Assert.Equal(0, Repository.GetLanguage());
        Assert.Equal("Налаштування", Play.Text("SettingsTitle"));
        // Every active localized label must show its resource's text in the new language.
        Assert.All(All<LocalizationApplier>().Where(l => l.gameObject.activeInHierarchy),
            l => Assert.Equal(LocalizationProvider.GetLocalization(l.ResourceName), l.GetComponent<Text>().text));

        // After settings close, another panel can open.
        Play.Do("click CloseSettings", "wait 0.5", "click History");
        Assert.Empty(All<SettingsPanelController>());
        Assert.Single(All<HistoryController>());

        Launch();
        Play.Battle();
        // The pause menu in battle opens the same settings panel, which saves the music volume
        // there too and then closes.
        Play.Do("click PauseButton", "wait 0.5", "click Settings", "wait 0.4", "set MusicSlider 0.9");
        Assert.Equal(0.9f, Repository.GetMusicVolume());
        Play.Do("click CloseSettings", "wait 0.5");
        Assert.Empty(All<SettingsPanelController>());
        Play.NoErrors();
    }

    [Fact]
    public void HistoryTellsTheStoryOfEveryOpenLevelThatHasOne()
    {
        Launch(setup: () => Repository.SaveCurrentLevel(Race.People, 3));
        Play.Do("click History", "wait 0.4");
        // With current level 3 the history holds the first three stories in level order, each
        // headed by "* * *" and followed by a blank line.
        var stories = new[] { "Story1", "Story2", "Story3" }.Select(s => "* * *\n" + LocalizationProvider.GetLocalization(s) + "\n\n");
        Assert.Equal(string.Concat(stories), Play.Text("Story"));
        Assert.Equal(1f, Play.Find<Scrollbar>("Scrollbar").value);

        Play.Do("click CloseHistory", "wait 0.5", "click Settings");
        Assert.Empty(All<HistoryController>());
        Assert.Single(All<SettingsPanelController>());
        Play.NoErrors();
    }

    [Fact]
    public void EnemyInfoShowsACardPerEnemyTypeOfTheHighestOpenLevel()
    {
        // At level 40 the panel lists one card each for Goblin, Orc and Wolf, in that order,
        // without creating any Unit objects.
        Launch(setup: () => Repository.SaveCurrentLevel(Race.People, 40));
        Play.Do("click EnemyInfo", "wait 0.4");
        Assert.Empty(All<Unit>());
        var cards = All<UnitInfoModel>();
        Assert.Equal(new[] { "Goblin", "Orc", "Wolf" }, cards.Select(c => c.Name.text));
        // On each card, Params carries the localized description and Description carries the stat
        // lines, such as the orc's 57 health, 3 armor and 10 damage against unarmored units.
        Assert.Equal(LocalizationProvider.GetLocalization("OrcDescription"), cards[1].Params.text);
        Assert.StartsWith("Health: <color=maroon>57</color>\nArmor: <color=maroon>3</color>\nDamage vs unarmored: <color=maroon>10</color>", cards[1].Description.text);

        Play.Do("click CloseButton", "wait 0.5", "click History");
        Assert.Empty(All<EnemyInfoPanel>());
        Assert.Single(All<HistoryController>());
        Play.NoErrors();
    }

    [Fact]
    public void ClearingTheSaveForgetsTheUnlockedUnitsAndLevels()
    {
        // Works on the repository alone, with no launch: Clear must drop a saved unit upgrade and
        // a saved perfect level.
        Repository.SaveUpgrade(new GameAssets().PlayerUnits[2].GetComponent<Unit>());
        Repository.SaveLevel(5, true, 50, 1.5f, 2.2f);
        Repository.Clear();
        Assert.False(Repository.IsUnitUnlocked("Monk"));
        Assert.False(Repository.GetLevelInfo(5).IsPerfect);
    }

    [Fact]
    public void MoreGamesOpensItsLink()
    {
        Launch();
        Play.Do("click MoreGames", "wait 0.4");
        // Printed returns what the click wrote out, here the open-url line for the more-games
        // link.
        Assert.Equal("[open url] https://example.com/more-games", Play.Printed("click GameLink"));

        Play.Do("click CloseMoreGames", "wait 0.5", "click History");
        Assert.Empty(All<MoreGamesController>());
        Assert.Single(All<HistoryController>());
        Play.NoErrors();
    }

    [Fact]
    public void TheStoreShowsItsPricesAndAnUnpaidPurchaseLeavesTheMoney()
    {
        Launch(500);
        // The store is opened twice to check that it works again after closing. Purchases here are
        // not paid, so the money and the ads flag stay as they were.
        for (var open = 0; open < 2; open++)
        {
            Play.Do("click Store", "wait 0.4");
            Assert.All(Products, p => Assert.StartsWith("$", Play.Text(p + "Price")));
            Play.Do(Products.Select(p => "click Buy" + p).Append("click Restore").ToArray());
            Money(500);
            Assert.True(Repository.GetNeedShowAds());
            Play.Do("click CloseStore", "wait 0.5");
            // Closing the store removes its InAppManager from the scene.
            Assert.Empty(All<InAppManager>());
        }
        Play.NoErrors();
    }

    [Fact]
    public void APaidPurchaseAddsItsMoneyOrTurnsTheAdsOff()
    {
        Launch(500);
        // A store answer of true makes each purchase succeed. It is static, so it is set back to
        // false in finally.
        UnityPurchasing.StoreAnswer = p => true;
        try
        {
            Play.Do("click Store", "wait 0.4");
            var money = 500;
            foreach (var amount in new[] { 15000, 50000, 180000, 900000 })
            {
                Play.Do("click BuyMoney" + amount);
                // Each pack adds its amount to the running total: 500, then 15500, 65500, 245500
                // and finally 1145500.
                Money(money += amount);
            }
            Assert.True(Repository.GetNeedShowAds());
            // NoAds turns the ads flag off and leaves the money unchanged.
            Play.Do("click BuyNoAds");
            Assert.False(Repository.GetNeedShowAds());
            Money(money);
        }
        finally
        {
            UnityPurchasing.StoreAnswer = p => false;
        }
        Play.NoErrors();
    }

    [Fact]
    public void AUnitRowBuysItsNextLevelAndRedrawsUntilTheMaximum()
    {
        Launch(999, () =>
        {
            // Power is saved at level 3 on an initialized save before the menu reads it.
            Repository.InitGame();
            var swordsman = new GameAssets().PlayerUnits[0].GetComponent<Unit>();
            swordsman.UpgradeStrategies[0].Level = 3;
            Repository.SaveUpgrade(swordsman);
        });
        Play.Do("click Upgrades", "click UpgradeSwordsman", "wait 0.4");
        var panel = Play.Find<UpgradePanel>();
        var power = All<UpgradePanelItemModel>()[0];
        // The swordsman panel has five upgrade rows, the first being Power.
        Assert.Equal(5, All<UpgradePanelItemModel>().Count);
        Assert.Equal("Power", power.Name.text);
        Assert.StartsWith("Health: <color=green>66</color>", Child(panel, "Text"));
        // Power costs 320 at level 3 and 640 at level 4. This continues the 40 and 80 of its first
        // two levels: 40, 80, 160, 320, 640.
        Assert.Equal("320", power.Price.text);

        Play.Do("click UpgradeButton 1");
        Assert.Equal(4, Repository.GetUpgradeUnitLevel("Swordsman", "Power"));
        // 999 - 320 leaves 679, and the next purchase takes 679 - 640 = 39.
        Money(679);
        Assert.StartsWith("Health: <color=green>68</color>", Child(panel, "Text"));
        Assert.Equal("640", power.Price.text);
        Assert.StartsWith("Level 4 of 5", power.Params.text);

        Play.Do("click UpgradeButton 1");
        Assert.Equal(5, Repository.GetUpgradeUnitLevel("Swordsman", "Power"));
        Money(39);
        // At level 5 of 5 the price and the money icon are hidden and the button is disabled.
        Assert.Equal("", power.Price.text);
        Assert.False(power.MoneyIcon.gameObject.activeSelf);
        Assert.Equal("UpgradeButton is disabled\n", Play.Do("click UpgradeButton 1"));

        // Dexterity's first level costs 40, more than the 39 left, so its button opens the store
        // instead of buying.
        Play.Do("click UpgradeButton 2", "wait 0.4");
        Assert.Single(All<InAppManager>());
        Assert.Equal(0, Repository.GetUpgradeUnitLevel("Swordsman", "Dexterity"));
        Money(39);
        Play.Do("click CloseStore", "wait 0.5", "click CloseButton", "wait 0.5", "click UpgradeMonk", "wait 0.4");
        Assert.Equal("Monk", Child(Part(Play.Find<UpgradePanel>(), "Panel"), "UnitNameText"));
        Play.NoErrors();
    }

    // Nothing relocks a unit, so this is the one test that unlocks the Spearman.
    [Fact]
    public void ALockedUnitUnlocksForMoneyOnceTheOpenLevelAllows()
    {
        // Relaunches with the given money and highest open level, opens the spearman's upgrade
        // panel and returns its unlock panel.
        Transform OpenSpearman(int money, int maxLevel)
        {
            Launch(money, () => Repository.SaveCurrentLevel(Race.People, maxLevel));
            Play.Do("click Upgrades", "click UpgradeSpearman", "wait 0.4");
            return Part(Play.Find<UpgradePanel>(), "Panel", "UnlockPanel");
        }

        // With the highest open level at 3, the unlock panel shows the price 1000 and level 5, the
        // unit text is empty and the button is disabled.
        var unlock = OpenSpearman(1000, 3);
        Assert.Equal("1000", Child(unlock, "UnlockPriceText"));
        Assert.Equal("5", Child(unlock, "UnlockLevelText"));
        Assert.Equal("", Child(Play.Find<UpgradePanel>(), "Text"));
        Assert.Equal("UnlockButton is disabled\n", Play.Do("click UnlockButton"));

        // At level 4 the button works, but 999 is short of 1000, so it opens the store and leaves
        // both the unit and the money unchanged.
        OpenSpearman(999, 4);
        Play.Do("click UnlockButton", "wait 0.4");
        Assert.Single(All<InAppManager>());
        Assert.False(Repository.IsUnitUnlocked("Spearman"));
        Money(999);

        // With exactly 1000 the unlock spends it all, hides the unlock panel and shows the
        // spearman's three rows.
        unlock = OpenSpearman(1000, 4);
        Assert.NotEqual("", Child(Play.Find<UpgradePanel>(), "Text"));
        Assert.Empty(All<UpgradePanelItemModel>());
        Play.Do("click UnlockButton");
        Assert.True(Repository.IsUnitUnlocked("Spearman"));
        Money(0);
        Assert.False(unlock.gameObject.activeSelf);
        Assert.Equal(new[] { "Power", "Armor", "Regeneration" }, All<UpgradePanelItemModel>().Select(r => r.Name.text));
        Play.NoErrors();
    }

    [Theory]
    [InlineData("Swordsman", "Power", 40, 80, 5)]
    [InlineData("Swordsman", "Dexterity", 40, 80, 5)]
    [InlineData("Swordsman", "ArmorUpgrade", 60, 120, 3)]
    [InlineData("Swordsman", "Cooldown", 60, 120, 3)]
    [InlineData("Swordsman", "CreateQueue", 30, 120, 3)]
    [InlineData("Archer", "Weapon", 75, 150, 3)]
    [InlineData("Monk", "Mind", 66, 133, 5)]
    [InlineData("Monk", "Regeneration", 66, 133, 5)]
    public void AUnitUpgradeCostsMoreEachLevelUpToItsMaximum(string unitName, string strategyName, int firstPrice, int secondPrice, int maxLevel)
    {
        // Works on prefab components directly, with no menu. Init sets the level, and the price
        // follows that level.
        var unit = new GameAssets().PlayerUnits.Select(u => u.GetComponent<Unit>()).Single(u => u.Name == unitName);
        var strategy = unit.UpgradeStrategies.Single(s => s.Name == strategyName);
        strategy.Init(0, unit);
        Assert.Equal(firstPrice, strategy.Price);
        // CanUpgrade needs at least the price: one less fails and exactly the price passes.
        Assert.False(strategy.CanUpgrade(unit, firstPrice - 1));
        Assert.True(strategy.CanUpgrade(unit, firstPrice));
        strategy.Upgrade(unit);
        // Upgrade raises the level by one and moves the price to the second level's price.
        Assert.Equal((1, secondPrice), (strategy.Level, strategy.Price));

        // One level below the maximum still upgrades with unlimited money, while at the maximum
        // even int.MaxValue is refused.
        strategy.Init(maxLevel - 1, unit);
        Assert.False(strategy.IsMaxLevel(unit));
        Assert.True(strategy.CanUpgrade(unit, int.MaxValue));
        strategy.Init(maxLevel, unit);
        Assert.True(strategy.IsMaxLevel(unit));
        Assert.False(strategy.CanUpgrade(unit, int.MaxValue));
    }

    [Fact]
    public void ACommonUpgradeTakesTheMoneyAndSavesTheLevelAndTooLittleMoneyOpensTheStore()
    {
        Launch(1000);
        Play.Do("click Upgrades", "click ScoreIncrease", "wait 0.4");
        var strategy = Play.Find<ScoreIncreaseUpgradeStrategy>();
        var panel = Play.Find<UpgradeCommonPanelScript>();
        Assert.Equal("Income", Child(panel, "UpgradeName"));
        Assert.Equal(strategy.GetDescription(), Child(panel, "UpgradeDescription"));
        Assert.Equal("Level 0 of 10", Child(panel, "ParamsValue"));
        // Income starts at level 0 of 10 and costs 200.
        Assert.Equal("200", Child(panel, "Price"));

        var description = strategy.GetDescription();
        // Two purchases cost 200 and 400, leaving 1000 - 600 = 400, and the next level costs 800.
        // The description is rebuilt for the new level.
        Play.Do("click UpgradeButton", "click UpgradeButton");
        Assert.Equal(2, Repository.GetScoreIncreaseLevel());
        Money(400);
        Assert.Equal("Level 2 of 10", Child(panel, "ParamsValue"));
        Assert.Equal("800", Child(panel, "Price"));
        Assert.NotEqual(description, Child(panel, "UpgradeDescription"));
        Assert.Equal(strategy.GetDescription(), Child(panel, "UpgradeDescription"));

        // 800 is more than the 400 left, so the button opens the store and nothing is bought.
        Play.Do("click UpgradeButton", "wait 0.4");
        Assert.Single(All<InAppManager>());
        Assert.Equal(2, Repository.GetScoreIncreaseLevel());
        Money(400);
        Play.Do("click CloseStore", "wait 0.5", "click CloseButton", "wait 0.5", "click VillageHealth", "wait 0.4");
        Assert.Equal("Village health", Child(Play.Find<UpgradeCommonPanelScript>(), "UpgradeName"));
        Play.NoErrors();
    }

    [Fact]
    public void EscapeOverACommonUpgradesPanelOnlyClosesIt()
    {
        Launch();
        // Escape closes only the common panel and leaves the upgrade page open.
        Play.Do("click Upgrades", "click ScoreIncrease", "wait 0.4", "key escape", "wait 0.5");
        Assert.Empty(All<UpgradeCommonPanelScript>());
        Assert.Equal("UpgradePage", Play.Find<Animator>("Scene").CurrentStateName);
        Play.NoErrors();
    }

    [Fact]
    public void EachCommonUpgradeIsDisabledAtItsMaximumWhetherBoughtOrOpened()
    {
        var money = 1000000;
        Launch(money);
        Play.Do("click Upgrades");
        // For each common upgrade on the page, the loop saves it one level below its maximum and
        // buys the last level. It then checks twice, before and after reopening, that the panel
        // shows the maximum with a disabled button.
        foreach (var strategy in All<CommonUpgradeStrategyBase>())
        {
            // The level is saved while the menu is open, so the test relies on the panel reading
            // the level when it opens.
            SaveCommonLevel[strategy.Name](strategy.MaxLevel - 1);
            // The price is read at the level just saved, before the purchase, and is deducted from
            // the running total checked at the end.
            money -= strategy.GetUpgradePrice();
            Play.Do("click " + strategy.Name, "wait 0.4", "click UpgradeButton");
            for (var open = 0; open < 2; open++)
            {
                var panel = Play.Find<UpgradeCommonPanelScript>();
                Assert.Equal(string.Format("Level {0} of {0}", strategy.MaxLevel), Child(panel, "ParamsValue"));
                Assert.Equal("", Child(panel, "Price"));
                Assert.Equal(strategy.GetDescription(), Child(panel, "UpgradeDescription"));
                Assert.Equal("UpgradeButton is disabled\n", Play.Do("click UpgradeButton"));
                Play.Do("click CloseButton", "wait 0.5", "click " + strategy.Name, "wait 0.4");
            }
            Play.Do("click CloseButton", "wait 0.5");
        }
        Money(money);
        Play.NoErrors();
    }

    [Fact]
    public void SavedCommonUpgradesReachTheBattle()
    {
        Launch(setup: () =>
        {
            Repository.SaveScoreIncreaseLevel(3);
            Repository.SaveMoneyByKillLevel(4);
            Repository.SaveDecelerationAreaEffectLevel(1);
        });
        // Read from the menu's strategy before the battle; index 3 matches the saved Income level.
        var maxMoneyByLevel = Play.Find<ScoreIncreaseUpgradeStrategy>().MaxMoneyByLevel;
        var gameScope = Play.Battle();
        Assert.Equal(maxMoneyByLevel[3], gameScope.GetMaxMoneyValue());
        // Income level 3 shortens the score interval: 0.66 × (1 - 3 × 0.095) = 0.66 × 0.715 =
        // 0.4719.
        Assert.Equal(0.66f * (1 - 3 * 0.095f), gameScope.ScoreIncreaseTime, 4);
        // MoneyByKill level 4 gives a kill multiplier of 1.44.
        Assert.Equal(1.44f, gameScope.MoneyByKillKoef, 4);
        // Deceleration, saved at level 1, shows its button, while Discord and PlayerRage, not
        // saved here, stay hidden.
        Assert.True(Play.Find<DeacelerationAreaEffectButton>().gameObject.activeSelf);
        Assert.False(Play.Find<DiscordAreaEffectButton>().gameObject.activeSelf);
        Assert.False(Play.Find<PlayerRageAreaEffectButton>().gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void TheCheatPanelAddsMoneyAndSavesTheTypedLevelParameters()
    {
        Launch(5);
        // AddMoney adds 100000, taking the money from 5 to 100005.
        Play.Do("click AddMoney");
        Money(100005);

        // Each typed value is saved only when its own save button is clicked.
        Play.Do("set LevelPointBySec 60", "click SaveLevelPointBySec", "set LevelFuncShift 2.5", "click SaveLevelFuncShift",
            "set LevelFuncLength 3", "click SaveLevelFuncLength");
        var info = Repository.GetLevelInfo(0);
        Assert.Equal((60f, 2.5f, 3f), (info.LevelPointInSec, info.FuncShift, info.FuncLength));

        // Zeros are not saved: after saving 0 for all three fields, the previous values remain.
        Play.Do("set LevelPointBySec 0", "click SaveLevelPointBySec", "set LevelFuncShift 0", "click SaveLevelFuncShift",
            "set LevelFuncLength 0", "click SaveLevelFuncLength");
        info = Repository.GetLevelInfo(0);
        Assert.Equal((60f, 2.5f, 3f), (info.LevelPointInSec, info.FuncShift, info.FuncLength));
        Play.NoErrors();
    }
}
