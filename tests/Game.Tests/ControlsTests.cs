/*
 * Exercises the battle controls on level 0: army orders and the hold-position flag, area-effect
 * buttons and their charges, camera dragging, the pause menu, the in-fight ad and test mode. Most
 * tests enter through the Battle helper, which seeds the level inside the launch setup and then
 * starts the battle. They drive the scene with scripted input and read the results from the
 * GameScope and from the scene's buttons and animators.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ControlsTests
{
    /// <summary>
    /// Runs the optional setup after seeding level 0, so it can add more saved state, such as
    /// area-effect levels, before the battle scene reads it.
    /// </summary>
    private static GameScope Battle(System.Action setup = null)
    {
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 0); setup?.Invoke(); });
        return Play.Battle();
    }

    /// <summary>
    /// Keeps only the player entries that are Unit instances, as a new array, so tests can count or
    /// pick the sent units.
    /// </summary>
    private static Unit[] Army(GameScope gameScope) => gameScope.PlayerUnits.OfType<Unit>().ToArray();

    [Fact]
    public void OrdersSendTheArmyForwardBackOrToTheFlag()
    {
        var gameScope = Battle();
        // HoldPosition disables its own button and waits for a drag to place the flag.
        Play.Do("wait 5", "click CreateSwordsman", "click HoldPosition");
        Assert.False(Play.Find<Button>("HoldPosition").interactable);
        Play.Do("drag 640 400 700 400", "wait 6");
        var flagX = gameScope.Flag.transform.position.x;
        Assert.True(gameScope.Flag.activeSelf);
        // Dragging from screen x 640 to 700 puts the flag between world x -5.3 and -5.0.
        Assert.InRange(flagX, -5.3f, -5.0f);
        Assert.Equal(GameMode.HoldPosition, gameScope.GameMode);
        var swordsman = Army(gameScope).Single();
        // A holding unit stops one attack distance short of the flag; for example, a flag at -5.1
        // with an attack distance of 1 leaves the swordsman at -6.1.
        Assert.Equal(flagX - swordsman.AttackDistance, swordsman.GetCurrentPosition().x, 2);
        Assert.Equal(ActionType.Stay, swordsman.ActionType);

        // Retreat hides the flag, re-enables HoldPosition, disables its own button and walks the
        // unit back to the retreat point.
        Play.Do("click Retreat", "wait 3");
        Assert.False(gameScope.Flag.activeSelf);
        Assert.True(Play.Find<Button>("HoldPosition").interactable);
        Assert.False(Play.Find<Button>("Retreat").interactable);
        Assert.Equal(gameScope.GetPlayerRetreatPoint(), swordsman.GetCurrentPosition().x, 2);

        Play.Do("click Attack", "wait 2");
        Assert.Equal(GameMode.Attack, gameScope.GameMode);
        Assert.True(swordsman.GetCurrentPosition().x > gameScope.GetPlayerRetreatPoint());
        Play.NoErrors();
    }

    [Fact]
    public void AttackOrRetreatDropsAHoldPositionStillWaitingForItsFlag()
    {
        var gameScope = Battle();
        // Clicking another order between HoldPosition and the drag must cancel the wait. The drag
        // then places no flag, and the mode becomes the clicked order's name.
        foreach (var order in new[] { "Attack", "Retreat" })
        {
            Play.Do("click HoldPosition", "click " + order, "drag 640 400 700 400");
            Assert.False(gameScope.WaiteFlag);
            Assert.False(gameScope.Flag.activeSelf);
            Assert.Equal(order, gameScope.GameMode.ToString());
        }
        Play.NoErrors();
    }

    [Fact]
    public void AMonkSentWhereItWouldGoJoinsTheArmy()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        // Set after the launch and before the battle starts, so the battle opens in test mode.
        BattleScene.IsTestMode = true;
        var gameScope = Play.Battle();
        Play.Do("click CreateSwordsman", "click Retreat", "wait 5");
        Assert.Equal(gameScope.GetPlayerRetreatPoint(), Army(gameScope).Single().GetCurrentPosition().x);
        Play.Do("click CreateMonk");
        // The monk is sent once the swordsman stands at the retreat point, and the show listing
        // must report it at x -12.0.
        Assert.Contains("Monk(Clone) at -12.0", Play.Do("show"));
        Play.NoErrors();
    }

    [Fact]
    public void AnAreaEffectIsPlacedOnTheFieldAndEndsAfterItsTime()
    {
        // Deceleration is at level 1 and Discord at level 0, so only the deceleration button is
        // shown, with three charges.
        var gameScope = Battle(() => { Repository.SaveDecelerationAreaEffectLevel(1); Repository.SaveDiscordAreaEffectLevel(0); });
        Assert.False(Play.Find<DiscordAreaEffectButton>("Discord").gameObject.activeSelf);
        var button = Play.Find<DeacelerationAreaEffectButton>("Deceleration");
        Assert.Equal("3", button.AttackCountText.text);
        // The 12-second wait lets the effect charge, so clicking it starts waiting for a drop
        // position.
        Play.Do("wait 12", "click Deceleration");
        Assert.True(gameScope.WaiteFlag);
        Play.Do("drag 640 400 900 400");
        Assert.Single(gameScope.GetDeacelerationAreaEffects());
        // Dropping the effect uses one charge, taking the count from 3 to 2.
        Assert.Equal("2", button.AttackCountText.text);
        var goblin = gameScope.EnemyUnits.OfType<Unit>().First();
        // Moves the first goblin to the world x under screen x 900, where the effect was dropped,
        // so the goblin falls inside its area.
        goblin.InitCurrentPosition(new Vector2(Camera.main.ScreenToWorldPoint(new Vector3(900, 400)).x, 0));
        Assert.True(button.IsUnitInArea(goblin));
        Assert.Equal(0.7f, button.GetValue());
        // Seven more seconds outlast the effect, which is then removed from the battle.
        Play.Do("wait 7");
        Assert.Empty(gameScope.GetDeacelerationAreaEffects());
        Play.NoErrors();
    }

    [Fact]
    public void DiscordTurnsTheEnemiesInItOnEachOther()
    {
        var gameScope = Battle(() => Repository.SaveDiscordAreaEffectLevel(2));
        Play.Do("wait 12");
        var enemy = gameScope.EnemyUnits.OfType<Unit>().First();
        // Converts the enemy's world x to a screen x, taking 640 as the camera centre and 720
        // pixels per 10 world units, so the Discord drop lands on that enemy.
        var x = 640 + (enemy.GetCurrentPosition().x - Camera.main.transform.position.x) * 720 / 10;
        Play.Do("click Discord", "drag 640 400 " + (int)x + " 400", "wait 2");
        Assert.Single(gameScope.GetDiscordAreaEffects());
        // At least one enemy must now target a non-player unit, meaning the enemies caught in the
        // area fight each other.
        Assert.Contains(gameScope.EnemyUnits.OfType<Unit>(), u => u.Targets.Any(t => t is Unit target && !target.IsPlayer));
        Play.NoErrors();
    }

    [Fact]
    public void DraggingTheFieldMovesTheCameraWithinItsBounds()
    {
        Battle();
        var camera = Camera.main.transform;
        Assert.Equal(-6f, camera.position.x);
        Play.Do("drag 900 400 300 400");
        // Dragging 600 pixels to the left moves the camera right by 600 × 10 / 720 ≈ 8.33 units,
        // from -6 to about 2.33.
        Assert.Equal(-6f + 600 * 10f / 720, camera.position.x, 2);
        // Two long rightward drags push the camera past its left bound. It is clamped at XMin plus
        // half the view width, which is the orthographic size times the aspect.
        Play.Do("drag 300 400 1200 400", "drag 300 400 1200 400");
        var limit = Camera.main.GetComponent<ViewDrag>().XMin + Camera.main.orthographicSize * Camera.main.aspect;
        Assert.Equal(limit, camera.position.x, 2);
        Play.NoErrors();
    }

    [Fact]
    public void ThePauseMenuPausesOnceResumesAndLeaves()
    {
        var gameScope = Battle();
        // The second escape must not open a second pause menu. The menu stops time until Continue
        // restores GameScope.TimeScale.
        Play.Do("wait 2", "key escape", "key escape");
        Assert.Single(Engine.SceneObjects, o => o.name == "GameMenuPanel(Clone)");
        Assert.Equal(0f, Time.timeScale);
        Play.Do("click Continue", "wait 1");
        Assert.Null(Play.Find<GameMenuController>("GameMenuPanel"));
        Assert.Equal(GameScope.TimeScale, Time.timeScale);

        // Losing and regaining focus pauses the battle and opens the pause menu again.
        Play.Do("focus off", "focus on", "wait 1");
        Assert.Single(Engine.SceneObjects, o => o.name == "GameMenuPanel(Clone)");
        Assert.True(gameScope.GamePause);
        Play.Do("click Restart", "wait 2");
        // Restart builds a new GameScope in the same scene.
        Assert.NotSame(gameScope, Play.Find<GameScope>());
        Assert.Equal("GameGood", Engine.ActiveScene);

        Play.Do("click PauseButton", "click MainMenu", "wait 2");
        Assert.Equal("MainMenu", Engine.ActiveScene);
        Play.NoErrors();
    }

    [Fact]
    public void TheAdButtonShowsAfterAMinuteAndItsAdAddsScore()
    {
        var gameScope = Battle();
        var ad = Play.Find<Animator>("AdButton");
        // After 30 seconds with one pair of units sent, the ad button is still hidden. Five
        // seconds later, with a second pair sent, it is shown.
        Play.Do("wait 10", "click CreateSwordsman", "click CreateArcher", "wait 20");
        Assert.Equal("Ad_hidden", ad.CurrentStateName);
        Play.Do("wait 5", "click CreateSwordsman", "click CreateArcher");
        Assert.Equal("Ad_shown", ad.CurrentStateName);
        var score = gameScope.GetScore();
        Play.Do("click AdButton");
        Assert.Equal("Ad_hidden", ad.CurrentStateName);
        // Clicking the ad hides the button and shows a 10-point popup that is gone after 0.7
        // seconds. The score is checked with "at least" because income keeps adding to it.
        Assert.Equal("10", Play.Text("ScorePopupText"));
        Play.Do("wait 0.7");
        Assert.Null(Play.Find<ScoreIncTextEffectController>());
        Assert.True(gameScope.GetScore() >= score + 10);
        Assert.False(gameScope.IsShowAds);
        Play.NoErrors();
    }

    [Fact]
    public void TestModeOpensAtTheFirstLevelAndAddsTestEnemies()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        BattleScene.IsTestMode = true;
        var gameScope = Play.Battle();
        Play.Do("wait 1");
        // Test mode adds a button that spawns one extra enemy per click, and it makes the monk
        // button usable on a save where the monk is not unlocked.
        Assert.True(gameScope.IsTestMode);
        var enemies = gameScope.EnemyUnits.Count;
        Play.Do("click TestUnitButton");
        Assert.Equal(enemies + 1, gameScope.EnemyUnits.Count);
        Assert.True(Play.Find<Button>("CreateMonk").interactable);
        Play.NoErrors();
    }

    [Fact]
    public void AreaEffectsWaitForTheirChargeRunOutAndWeakenWhenTheyOverlap()
    {
        var gameScope = Battle(() => Repository.SaveDecelerationAreaEffectLevel(1));
        var button = Play.Find<DeacelerationAreaEffectButton>("Deceleration");
        Play.Do("click Deceleration");
        // Right after launch the effect has no charge, so clicking it does not start waiting for a
        // drop.
        Assert.False(gameScope.WaiteFlag);
        // After five seconds one effect is dropped at the screen centre. Clicking again at once
        // does not start a new wait.
        Play.Do("wait 5", "click Deceleration", "drag 640 400 640 400", "click Deceleration");
        Assert.False(gameScope.WaiteFlag);
        // 4.6 seconds later a second effect can be dropped on the same spot while the first is
        // still active, so the two overlap.
        Play.Do("wait 4.6", "click Deceleration", "drag 640 400 640 400");
        Assert.Equal(2, gameScope.GetDeacelerationAreaEffects().Count);
        var goblin = gameScope.EnemyUnits.OfType<Unit>().First();
        // At x 10 the goblin is outside both effects, which gives its normal walk speed; at x -6
        // it is inside both.
        goblin.InitCurrentPosition(new Vector2(10, 0));
        goblin.MoveMode(-12);
        var walk = goblin.GetAnimator().speed;
        goblin.InitCurrentPosition(new Vector2(-6, 0));
        goblin.MoveMode(-12);
        // The expected animator speed inside both effects is 0.7 / 2 = 0.35 of the normal walk
        // speed.
        Assert.Equal(0.7f / 2, goblin.GetAnimator().speed / walk, 3);

        Play.Do("wait 6", "click Deceleration", "drag 640 400 640 400");
        // The third drop uses the last of the three charges, leaving 0 and the button disabled.
        Assert.Equal("0", button.AttackCountText.text);
        Assert.False(Play.Find<Button>("Deceleration").interactable);
        Play.NoErrors();
    }

    [Fact]
    public void AFailedAdGivesNoScoreAndASkippedOneDoes()
    {
        var gameScope = Battle();
        var ads = Play.Find<AdsInFightManager>();
        // The handler is non-public, so it is reached through reflection and fed ad results
        // directly, without showing an ad.
        var callback = typeof(AdsInFightManager).GetMethod("AdCallbackhandler", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        callback.Invoke(ads, new object[] { UnityEngine.Advertisements.ShowResult.Failed });
        // A failed ad shows no score popup, while a skipped one still does.
        Assert.Null(Play.Find<ScoreIncTextEffectController>());
        callback.Invoke(ads, new object[] { UnityEngine.Advertisements.ShowResult.Skipped });
        Assert.NotNull(Play.Find<ScoreIncTextEffectController>());
        Play.NoErrors();
    }
}
