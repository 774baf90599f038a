/*
 * Checks the battle rules in two ways: the first three tests call the rule code directly with a
 * hand-made Target, and the rest launch the game through Play, open a battle and drive it by
 * clicks and waits before reading units, panel texts and saved progress. Target keeps its state in
 * plain fields and never clamps health, so any cap seen in a result comes from the damage code.
 * Play.Launch takes a step that writes saved progress, Play.Battle then opens the battle and
 * returns its GameScope, and each test that uses Play ends with Play.NoErrors.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.SpriteReplacers;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleRulesTests
{
    /// <summary>
    /// ITarget whose state sits in public fields that the tests set and read; DecreaseSpeed keeps
    /// only the latest deceleration, GetRestoredHealth returns Restored as set, and it always
    /// reports being on the fight field.
    /// </summary>
    private class Target : ITarget
    {
        public float Health = 100, MaxHealth = 100, Armor, Restored, Deceleration;
        public Vector2 Position;
        /// <summary>
        /// No lower bound: health may go below zero, so the health lost that Hit reports is what
        /// the damage code itself let through.
        /// </summary>
        public void DecreaseCurrentHealth(float damage) => Health -= damage;
        public void DecreaseArmor(float damage) => Armor -= damage;
        public float GetCurrentHealth() => Health;
        public float GetMaxHealth() => MaxHealth;
        public float GetArmor() => Armor;
        public Vector2 GetCurrentPosition() => Position;
        public void DecreaseSpeed(float deceleration, float decelerationDuration) => Deceleration = deceleration;
        public void SetMaxHealth(float maxHealth) => MaxHealth = maxHealth;
        public float GetRestoredHealth() => Restored;
        public bool IsOnAfightField() => true;
    }

    /// <summary>
    /// Places the first player unit's Unit, with AttackDistance 3, the given distance to the left
    /// of the target at y 0, makes one hit through DamageHelper.MakeDamage with the constant extra
    /// arguments, and returns the health lost, negative for a heal.
    /// </summary>
    private static float Hit(Target target, float damage, float distance = 0, bool closeReduction = false)
    {
        var unit = new GameAssets().PlayerUnits[0].GetComponent<Unit>();
        unit.AttackDistance = 3;
        unit.IsClosreDamageReduction = closeReduction;
        unit.InitCurrentPosition(new Vector2(target.Position.x - distance, 0));
        var before = target.Health;
        DamageHelper.MakeDamage(target, unit, damage, 2f, 0.5f, 7f, 1f);
        return before - target.Health;
    }

    [Fact]
    public void DamageFollowsArmourKoefsDistanceAndHealthLimits()
    {
        // An unarmoured target loses 20 from a hit of 10; with 20 armour it loses 4 and the armour
        // itself drops to 19.95.
        Assert.Equal(20f, Hit(new Target(), 10));
        var armoured = new Target { Armor = 20 };
        Assert.Equal(4f, Hit(armoured, 10), 3);
        Assert.Equal(19.95f, armoured.Armor, 3);
        // Health 5 loses only 5, a cap that must come from MakeDamage since Target would go
        // negative; below zero IsAlive is false.
        Assert.Equal(5f, Hit(new Target { Health = 5 }, 10));
        Assert.False(Unit.IsAlive(new Target { Health = -5 }));
        // With close reduction and AttackDistance 3, the same hit takes 10, 15 and 20 at distances
        // 0.5, 1.5 and 2.5, that is half, three quarters and all of the full 20.
        Assert.Equal(10f, Hit(new Target(), 10, 0.5f, true));
        Assert.Equal(15f, Hit(new Target(), 10, 1.5f, true));
        Assert.Equal(20f, Hit(new Target(), 10, 2.5f, true));
        // The deceleration handed to the target is 7, matching the 7f that Hit passes to
        // MakeDamage.
        var slowed = new Target();
        Hit(slowed, 10);
        Assert.Equal(7f, slowed.Deceleration);
    }

    [Fact]
    public void HealingStopsAtTheMaximumAndWeakensOnceMuchWasRestored()
    {
        // A negative damage heals: 10 from 90 but only 2 from 98, as MaxHealth 100 caps it; with
        // Restored 150 a heal of 10 gives 13.2, with Restored 200 only 6.
        Assert.Equal(-10f, Hit(new Target { Health = 90 }, -10));
        Assert.Equal(-2f, Hit(new Target { Health = 98 }, -10));
        Assert.Equal(-13.2f, Hit(new Target { Health = 50, Restored = 150 }, -10), 3);
        Assert.Equal(-6f, Hit(new Target { Health = 50, Restored = 200 }, -10), 3);
    }

    [Fact]
    public void EnemyTypesInALevelGrowByTheDistributionSteps()
    {
        // A bare Level component: the counts below depend on the distribution list alone until
        // UseLocalUnits is turned on.
        var level = new GameObject("Level").AddComponent<Level>();
        var distribution = new List<UnitLevelsDistributionItem>
        {
            new UnitLevelsDistributionItem { levelFrom = 0, Step = 10 },
            new UnitLevelsDistributionItem { levelFrom = 30, Step = 5 }
        };
        int Count(int gameLevel) => CooldownEnemyCreateStaregy.InitUnitCountInLevel(gameLevel, level, distribution).UnitCountInLevel;
        // The counts match one unit plus one per full step in each band: level 10 gives 2, level
        // 30 gives 1 + 30/10 = 4, level 45 gives 1 + 3 + 15/5 = 7, level 50 gives 1 + 3 + 4 = 8,
        // level 9 stays at 1.
        Assert.Equal(new[] { 1, 1, 2, 4, 7, 8 }, new[] { Count(0), Count(9), Count(10), Count(30), Count(45), Count(50) });
        // The probability strategy must reach the same count as the cooldown one, and level 5
        // allows 5 of the strongest unit in the second wave.
        Assert.Equal(Count(45), Probability2EnemyCreateStaregy.InitUnitCountInLevel(45, level, distribution).UnitCountInLevel);
        Assert.Equal(5, CooldownEnemyCreateStaregy.InitUnitCountInLevel(5, level, distribution).MaxCountStrongestUnitForSecondWave);

        // With UseLocalUnits the count at level 45 becomes 3, the length of Enemies, instead of 7.
        level.UseLocalUnits = true;
        level.Enemies = new GameObject[3];
        Assert.Equal(3, Count(45));
    }

    /// <summary>Opens a battle on the first level with the unit saved at upgrade level 0, sends it and returns it.</summary>
    private static Unit Send(int unit)
    {
        // Single makes the helper fail unless the click created exactly one player unit.
        var prefab = new GameAssets().PlayerUnits[unit].GetComponent<Unit>();
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 0); Repository.SaveUpgrade(prefab); });
        var gameScope = Play.Battle();
        Play.Do("wait 12", "click Create" + prefab.Name);
        return gameScope.PlayerUnits.OfType<Unit>().Single();
    }

    /// <summary>Runs the battle frame by frame until the target's health changes and returns what it lost.</summary>
    private static float NextHit(ITarget target)
    {
        var health = target.GetCurrentHealth();
        // Steps 0.01 seconds at a time for at most 3600 steps, 36 seconds of play; if health never
        // changes the result is 0, and a heal gives a negative result.
        for (var i = 0; i < 3600 && target.GetCurrentHealth() == health; i++) Play.Do("wait 0.01");
        return health - target.GetCurrentHealth();
    }

    [Fact]
    public void TheSecondLevelKeepsItsOrcsForTheSecondWaveAndTheyComeWithTheirLevels()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 1));
        var gameScope = Play.Battle();
        Unit[] Orcs() => gameScope.EnemyUnits.OfType<Unit>().Where(u => u.Name == "Orc").ToArray();
        Play.Do("click Retreat");
        // Thirteen rounds of a swordsman, an archer and a 3-second wait cover 39 seconds, during
        // which the wave counter stays 0 and no orc appears; 9 seconds more bring wave 1 with orcs
        // whose armour is 3.
        for (var t = 0; t < 39; t += 3) Play.Do("click CreateSwordsman", "click CreateArcher", "wait 3");
        Assert.Equal("0", Play.Text("WaveNum"));
        Assert.Empty(Orcs());
        Play.Do("wait 9");
        Assert.Equal("1", Play.Text("WaveNum"));
        Assert.Equal(3f, Orcs().First().GetArmor());
        Play.NoErrors();
    }

    [Fact]
    public void ALevelWithOneWaveKoefKeepsItForTheNextWaves()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 1));
        // The GameGood scene gets a builder that, after BattleScene.Build, cuts level 1's
        // WavesKoefs to one value; reaching wave 1 after 50 seconds with no errors shows later
        // waves manage with that single koef.
        Engine.RegisterScene("GameGood", () =>
        {
            BattleScene.Build();
            Play.Find<GameScope>().Levels.GetComponent<LevelRepository>().Levels[1].GetComponent<Level>().WavesKoefs = new[] { 1f };
        });
        Play.Battle();
        Play.Do("wait 50");
        Assert.Equal("1", Play.Text("WaveNum"));
        Play.NoErrors();
    }

    [Fact]
    public void TheProbabilityStrategyPicksTheLevelsEnemiesAtLeastASecondApart()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        var gameScope = Play.Battle();
        var created = new List<ITarget>();
        var strategy = new ProbabilityEnemyCreateStaregy(new GameAssets().Enemies.ToList(), Vector3.zero, gameScope, created, 2, Play.Find<Boss>(), 10);
        // A first call with 180 seconds passed creates one enemy and the next 0.5 seconds add
        // none; then 0.02-second steps, at most 10000 of them or 200 seconds, must bring the total
        // to 30.
        strategy.CreateIfNeed(180);
        strategy.CreateIfNeed(0.5f);
        Assert.Single(created);
        for (var i = 0; i < 10000 && created.Count < 30; i++) strategy.CreateIfNeed(0.02f);
        Assert.Equal(30, created.Count);
        Assert.All(created, enemy => Assert.Contains(((Unit)enemy).Name, new[] { "Goblin", "Orc", "Wolf" }));
        Play.NoErrors();
    }

    /// <summary>The name of the sprite that a swordsman's damage sprite replacer with these steps shows first.</summary>
    private static string DamageSprite(System.Func<float, float[]> steps)
    {
        var prefab = new GameAssets().PlayerUnits[0];
        var damage = Object.Instantiate(prefab).GetComponent<Unit>().GetDamagePerSecondWithoutWeapon();
        // Two sprite collections, Swing then StrongSwing, each hold one sprite named after it, and
        // the steps are computed from the swordsman's damage per second without weapon, read from
        // an instance before the replacer is added.
        prefab.Add<AnimationDamageSpriteReplacer>(r =>
        {
            r.Object = Build.Obj("Body", prefab.transform).Add<SpriteRenderer>().gameObject;
            r.SpriteCollections = new[] { "Swing", "StrongSwing" }
                .Select(name => Build.Obj(name, prefab.transform).Add<SpriteCollection>(c => c.Sprites = new[] { Build.Sprite(name) })).ToArray();
            r.DamageSteps = steps(damage);
        });
        var replacer = Object.Instantiate(prefab).GetComponent<AnimationDamageSpriteReplacer>();
        replacer.SetNextSprite();
        return replacer.Object.GetComponent<SpriteRenderer>().sprite.name;
    }

    [Fact]
    public void TheDamageSpritesFollowTheStepsFromTheFirstOnAndPastTheLast()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        Play.Battle();
        // Steps at the damage and twice it show the first collection, Swing; steps both below the
        // damage show the last, StrongSwing.
        Assert.Equal("Swing", DamageSprite(damage => new[] { damage, damage * 2 }));
        Assert.Equal("StrongSwing", DamageSprite(damage => new[] { damage / 3, damage / 2 }));
        Play.NoErrors();
    }

    [Fact]
    public void AGoblinsBladeGlancesOffTheSwordsmansShield()
    {
        // Expected loss 5 * 0.5 * 0.9 = 2.25 from the first hit on the sent swordsman.
        Assert.Equal(5 * 0.5f * (1 - 0.1f), NextHit(Send(0)), 3);
        Play.NoErrors();
    }

    [Fact]
    public void AnArchersShotsWeakenAsTheGoblinComesClose()
    {
        Send(1);
        var goblin = Play.Find<GameScope>().EnemyUnits.OfType<Unit>().First();
        // The archer's five hits fall from 6 to 4.5 and then 3, three quarters and half of the
        // first, the same steps that close reduction gave in the first test.
        Assert.Equal(new[] { 6f, 6f, 4.5f, 4.5f, 3f }, Enumerable.Range(0, 5).Select(_ => NextHit(goblin)));
        Play.NoErrors();
    }

    [Fact]
    public void AWoundedWolfFightsHarder()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 21));
        var gameScope = Play.Battle();
        Play.Do("wait 8");
        var wolf = gameScope.EnemyUnits.OfType<Unit>().First(u => u.Name == "Wolf");
        // At full health the koef is 1; after losing half of MaxHealth it is 1.25.
        Assert.Equal(1f, wolf.GetDamageByHealthKoef());
        wolf.DecreaseCurrentHealth(wolf.GetMaxHealth() / 2);
        Assert.Equal(1.25f, wolf.GetDamageByHealthKoef());
        Play.NoErrors();
    }

    [Fact]
    public void AWoundedSpearmanRegenerates()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        BattleScene.IsTestMode = true;
        var gameScope = Play.Battle();
        Play.Do("click CreateSpearman");
        var spearman = gameScope.PlayerUnits.OfType<Unit>().Single();
        spearman.DecreaseCurrentHealth(20);
        // NextHit gives -1: the first change after the 20 damage is a regeneration of 1 health.
        Assert.Equal(-1f, NextHit(spearman), 3);
        Play.NoErrors();
    }

    private static (int kill, int perfect, int level, int total) End(GameScope gameScope, bool victory)
    {
        // KillScore is set to 100 before EndGame so the kill bonus is the same in every call; each
        // panel text must parse as an int or int.Parse throws.
        gameScope.KillScore = 100;
        gameScope.EndGame(victory);
        var panel = Play.Find<EndGamePanelController>();
        return (int.Parse(panel.KillBonusText.text), int.Parse(panel.PerfectVictoryText.text), int.Parse(panel.LevelBonusText.text), int.Parse(panel.ScoreText.text));
    }

    [Fact]
    public void WinsOnTheNewestLevelPayTheLevelBonusAndThePerfectOne()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 2));
        // On level 2, the newest, a win pays 170 + 90 + 405 = 665, all of which becomes the money,
        // opens level 3 and marks level 2 perfect.
        Assert.Equal((170, 90, 405, 665), End(Play.Battle(), true));
        Assert.Equal(665, Repository.GetMoneyGood());
        Assert.Equal(3, Repository.GetMaxLevel(Race.People));
        Assert.True(Repository.GetLevelInfo(2).IsPerfect);

        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 2));
        var gameScope = Play.Battle();
        // Losing 1 village health removes the perfect bonus: 170 + 405 = 575, and level 2 is no
        // longer perfect.
        gameScope.GetPlayerMainUnit().DecreaseCurrentHealth(1);
        Assert.Equal((170, 0, 405, 575), End(gameScope, true));
        Assert.False(Repository.GetLevelInfo(2).IsPerfect);
        Play.NoErrors();
    }

    [Fact]
    public void ReplayedLevelsPayOnlyANewPerfectAndLossesOnlyTheKills()
    {
        // Level 1 is saved as played but not perfect; two LevelDown clicks go from level 3 to
        // level 1 before the battle.
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 3); Repository.SaveLevel(1, false, 47, 1.5f, 2.2f); });
        Play.Do("click LevelDown", "click LevelDown");
        // A first perfect win there pays 170 + 60 = 230 with no level bonus and leaves the max
        // level at 3.
        Assert.Equal((170, 60, 0, 230), End(Play.Battle(), true));
        Assert.True(Repository.GetLevelInfo(1).IsPerfect);
        Assert.Equal(3, Repository.GetMaxLevel(Race.People));

        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 3));
        Play.Do("click LevelDown", "click LevelDown");
        // A second win on level 1 pays the kills alone, as does a loss on level 3, which keeps the
        // max level at 3.
        Assert.Equal((170, 0, 0, 170), End(Play.Battle(), true));

        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 3));
        Assert.Equal((170, 0, 0, 170), End(Play.Battle(), false));
        Assert.Equal(3, Repository.GetMaxLevel(Race.People));
        Play.NoErrors();
    }

    [Fact]
    public void TheHealthBarsFollowTheVillageAndTheBossAndAVillageBelowZeroLoses()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        var village = Play.Battle().GetPlayerMainUnit();
        var boss = Play.Find<Boss>();
        // A quarter off the village and half off the boss give bars of 0.75 and 0.5.
        village.DecreaseCurrentHealth(village.GetMaxHealth() / 4);
        boss.DecreaseCurrentHealth(boss.GetMaxHealth() / 2);
        Assert.Equal(0.75f, Play.Find<Image>("VillageHealthBar").fillAmount);
        Assert.Equal(0.5f, Play.Find<Image>("BossHealthBar").fillAmount);

        // Another full MaxHealth of damage leaves the village at minus a quarter of its maximum;
        // after 1 second the end panel shows the Defeat text.
        village.DecreaseCurrentHealth(village.GetMaxHealth());
        Play.Do("wait 1");
        Assert.Equal(LocalizationProvider.GetLocalization(LocalizationConstants.Defeat), Play.Find<EndGamePanelController>().Text.text);
        Play.NoErrors();
    }

    [Fact]
    public void APlayerUnitInTheRageHitsHarder()
    {
        Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 0); Repository.SavePlayerRageAreaEffectLevel(1); });
        var gameScope = Play.Battle();
        Play.Do("wait 12", "click CreateSwordsman", "wait 4");
        var swordsman = gameScope.PlayerUnits.OfType<Unit>().Single();
        var target = new Target { Health = 1000, MaxHealth = 1000, Position = swordsman.GetCurrentPosition() + new Vector2(0.5f, 0) };
        float Hit()
        {
            // Keeps the target first in the swordsman's targets so its next hit lands there;
            // NextHit then waits for that hit.
            if (!swordsman.Targets.Contains(target)) swordsman.Targets.Insert(0, target);
            return NextHit(target);
        }
        var normal = Hit();
        // Turns the swordsman's world x into a screen x: 640 is half of Screen.width 1280 and each
        // world unit from the camera counts as 72 pixels; the drag then goes from 640,400 to that
        // point.
        var x = 640 + (swordsman.GetCurrentPosition().x - Camera.main.transform.position.x) * 72;
        Play.Do("click PlayerRage", "drag 640 400 " + (int)x + " 400");
        // Inside the rage the hit must equal the normal one times the rage button's GetValue().
        Assert.Equal(normal * Play.Find<PlayerRageAreaEffectButton>().GetValue(), Hit(), 3);
        Play.NoErrors();
    }

    [Fact]
    public void AnAdShowsBeforeTheMenuAfterAWinPastTheTenthLevelUnlessTheAdsAreOff()
    {
        foreach (var adsOff in new[] { false, true })
        {
            Play.Launch(() => { Repository.SaveCurrentLevel(Race.People, 12); if (adsOff) Repository.TurnOffShowAds(); });
            End(Play.Battle(), true);
            // On level 12 closing the end panel after a win prints the ad line unless
            // TurnOffShowAds was saved, in which case it prints nothing.
            Assert.Equal(adsOff ? "" : "[ad shown]", Play.Printed("click Close"));
        }
        Play.NoErrors();
    }

    [Fact]
    public void AUnitButtonNeedsTheScoreAndACharge()
    {
        Play.Launch(() => Repository.SaveCurrentLevel(Race.People, 0));
        var gameScope = Play.Battle();
        var button = Play.Find<Button>("CreateSwordsman");
        // One second in the button is still disabled; after 31 seconds it is enabled.
        Play.Do("wait 1");
        Assert.False(button.interactable);
        Play.Do("wait 30");
        Assert.True(button.interactable);
        // Two swordsmen use up the charge although the score stays at least 10, so a third click
        // is refused with the printed message that Play.Do returns; 4 seconds later the button
        // works again.
        Play.Do("click CreateSwordsman", "click CreateSwordsman");
        Assert.False(button.interactable);
        Assert.True(gameScope.GetScore() >= 10);
        Assert.Equal("CreateSwordsman is disabled\n", Play.Do("click CreateSwordsman"));
        Play.Do("wait 4");
        Assert.True(button.interactable);
        Play.NoErrors();
    }
}
