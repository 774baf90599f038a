/*
 * Drives the game through the Play harness from launch into battle and checks the results through
 * the repository and the scene. It covers the first start, the one-time tutorial, scoring and
 * sending units, kills, and the victory and defeat panels. Each test launches afresh and seeds the
 * saved state it needs in the launch setup. It then issues scripted clicks, taps, drags and waits,
 * and ends by asserting that no errors were logged.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    [Fact]
    public void FirstLaunchUnlocksTheStartersAndOpensTheFirstBattleByItself()
    {
        // A first start must initialise the save, unlock both starter units and clear the
        // first-start flag before the loading panel appears with a tip and a continue button.
        Play.Launch(firstStart: true);

        Assert.True(Repository.IsGameInitialized());
        Assert.True(Repository.IsUnitUnlocked("Swordsman"));
        Assert.True(Repository.IsUnitUnlocked("Archer"));
        Assert.False(Repository.GetIsFirstStart());
        Assert.True(Play.Find<LoadPanelController>().gameObject.activeSelf);
        // The tip is picked from three, so only membership among their localized texts is checked.
        Assert.Contains(Play.Text("Text"), new[] { "Tip1", "Tip2", "Tip3" }.Select(LocalizationProvider.GetLocalization));
        Assert.Equal("Continue_shown", Play.Find<Animator>("ContinueButton").CurrentStateName);

        Play.Do("click ContinueButton", "wait 1");
        Assert.Equal("GameGood", Engine.ActiveScene);
        Play.NoErrors();
    }

    [Fact]
    public void TheFirstBattlePlaysTheTutorialOnce()
    {
        Play.Launch(firstStart: true);
        Play.Do("click ContinueButton", "wait 4");
        Assert.NotNull(Play.Find<BossTutorialPanelController>("BossTutorialPanel"));
        // While the boss tutorial panel is open the battle is held. The first tap swaps it for the
        // village panel, and the second tap finishes the tutorial and releases play.
        Assert.False(Play.Find<GameScope>().IsGameCanPlay);

        Play.Do("tap 640 400", "wait 4");
        Assert.Null(Play.Find<BossTutorialPanelController>("BossTutorialPanel"));
        Assert.NotNull(Play.Find<BossTutorialPanelController>("VillageTutorialPanel"));

        Play.Do("tap 640 400", "wait 1");
        Assert.True(Repository.GetIsTutorialComplete());
        Assert.True(Play.Find<GameScope>().IsGameCanPlay);

        // Leaving to the menu and starting a new battle checks that the tutorial is not shown
        // again once its completion is saved.
        Play.Do("key escape", "click MainMenu", "wait 2");
        var gameScope = Play.Battle();
        Play.Do("wait 3");
        Assert.Null(Play.Find<BossTutorialPanelController>());
        Assert.NotNull(Play.Find<Boss>());
        Assert.True(gameScope.IsGameCanPlay);
        Play.NoErrors();
    }

    [Fact]
    public void AfterTheTutorialsLastTapHoldPositionPlacesTheFlag()
    {
        Play.Launch(firstStart: true);
        // The waits cover the load, both tutorial panels and the time after the last tap.
        // HoldPosition is therefore clicked only once play is allowed, and the drag then places
        // the flag.
        Play.Do("click ContinueButton", "wait 20", "tap 640 400", "wait 5", "tap 640 400", "wait 3", "click HoldPosition", "drag 640 400 700 400");
        Assert.True(Play.Find<GameScope>().Flag.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void PlayBuildsTheScoreSendsWavesAndLetsThePlayerSendUnits()
    {
        // Seeding level 0 without a first start skips the tutorial, so income starts at once.
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        var gameScope = Play.Battle();
        Play.Do("wait 4");
        var score = gameScope.GetScore();
        Assert.True(score > 0);
        // The score label shows the whole-number part of the score; for example, a score of 12.8
        // is shown as "12".
        Assert.Equal(((int)score).ToString(), Play.Text("ScoreText"));
        Assert.Equal("0", Play.Text("WaveNum"));
        Assert.Contains(gameScope.EnemyUnits, e => e is Unit);

        // The monk is not unlocked on this save, so its button is disabled and its price and count
        // labels are empty.
        Assert.False(Play.Find<Button>("CreateMonk").interactable);
        var monk = Play.Find<Button>("CreateMonk").transform;
        Assert.Equal("", GameObjectHelper.GetChildByName(monk, "TextPrice").GetComponent<Text>().text);
        Assert.Equal("", GameObjectHelper.GetChildByName(monk, "TextCount").GetComponent<Text>().text);
        Play.Do("click CreateSwordsman");
        // A swordsman costs 10 score. The third argument compares the two scores to zero decimal
        // places.
        Assert.Equal(score - 10, gameScope.GetScore(), 0);
        Assert.Contains(gameScope.PlayerUnits, u => u is Unit unit && unit.Name == "Swordsman");

        // After a minute of income with nothing else bought, the score sits at the level's cap.
        Play.Do("wait 60");
        Assert.Equal(gameScope.GetMaxMoneyValue(), gameScope.GetScore());
        Play.NoErrors();
    }

    [Fact]
    public void UnitsPassTheGateFightAndKillsEarnScore()
    {
        // MoneyByKill level 4 gives the 1.44 kill multiplier used in the expected kill score
        // below.
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 0); Repository.SaveMoneyByKillLevel(4); });
        var gameScope = Play.Battle();
        Play.Do("wait 8", "click CreateSwordsman", "wait 1");
        Assert.Contains("Gate <Gate_open>", Play.Do("show"));
        // Polls once a second for up to 60 seconds until the first kill is scored, so a slow fight
        // does not fail early.
        for (var t = 0; t < 60 && gameScope.KillScore == 0; t++) Play.Do("wait 1");
        Assert.Contains("Gate <Gate_closed>", Play.Do("show"));
        Assert.Equal(new GameAssets().Enemies[0].GetComponent<Unit>().ScoreByKilling * 1.44f, gameScope.KillScore, 3);
        Play.NoErrors();
    }

    [Fact]
    public void AWonBattleOnTheNewestLevelOpensTheNextAndShowsItsStory()
    {
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 0); Repository.SaveMoneyGood(100); });
        var gameScope = Play.Battle();
        Play.SendArmyUntilTheEnd();

        var panel = Play.Find<EndGamePanelController>();
        Assert.Equal(LocalizationProvider.GetLocalization(LocalizationConstants.Victory), panel.Text.text);
        var total = int.Parse(panel.ScoreText.text);
        // The victory total is the sum of the kill, perfect-victory and level bonuses, and it is
        // added to the 100 money seeded at launch.
        Assert.Equal(int.Parse(panel.KillBonusText.text) + int.Parse(panel.PerfectVictoryText.text) + int.Parse(panel.LevelBonusText.text), total);
        Assert.Equal(135, int.Parse(panel.LevelBonusText.text));
        Assert.Equal(100 + total, Repository.GetMoneyGood());
        // Winning on the newest level raises the highest open level from 0 to 1.
        Assert.Equal(1, Repository.GetMaxLevel(Race.People));
        // The level is saved as perfect exactly when the player's main unit ends the battle at
        // full health.
        Assert.Equal(gameScope.GetPlayerMainUnit().GetCurrentHealth() == gameScope.GetPlayerMainUnit().GetMaxHealth(), Repository.GetLevelInfo(0).IsPerfect);

        Play.Do("click Close", "wait 1");
        // Closing the victory panel of a newly opened level shows that level's story before the
        // menu returns.
        Assert.StartsWith(LocalizationProvider.GetLocalization("Story1").Substring(0, 10), Play.Text("Text"));
        Play.Do("click Continue", "wait 3");
        Assert.Equal("MainMenu", Engine.ActiveScene);
        Play.NoErrors();
    }

    [Fact]
    public void ALostBattleShowsTheDefeatAndGoesBackToTheMenuOrRestarts()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 1));
        var gameScope = Play.Battle();
        // No units are sent, so within 200 seconds the main unit is destroyed and the defeat panel
        // opens.
        Play.Do("wait 200");

        var panel = Play.Find<EndGamePanelController>();
        Assert.Equal(LocalizationProvider.GetLocalization(LocalizationConstants.Defeat), panel.Text.text);
        Assert.Equal(0f, gameScope.GetPlayerMainUnit().GetCurrentHealth());
        // A defeat opens no new level, so the highest open level stays at 1.
        Assert.Equal(1, Repository.GetMaxLevel(Race.People));
        Assert.Equal("Star_hidden", Play.Find<Animator>("PerfectStar").CurrentStateName);

        // Restart reloads the battle scene without the end panel. A second defeat's Close then
        // leads back to the menu.
        Play.Do("click Restart", "wait 1");
        Assert.Equal("GameGood", Engine.ActiveScene);
        Assert.Null(Play.Find<EndGamePanelController>());
        Play.Do("wait 200", "click Close", "wait 3");
        Assert.Equal("MainMenu", Engine.ActiveScene);
        Play.NoErrors();
    }
}
