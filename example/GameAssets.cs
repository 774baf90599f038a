// The assets both scenes share, as a Unity project's prefabs would hold them: the units with their
// upgrade strategies and animator, the 99 levels and the enemy repository.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Enums;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Builds, on each construction, the unit, strategy, level and repository prefabs that both scene
/// builders read.
/// </summary>
public class GameAssets
{
    public GameObject[] PlayerUnits;
    public GameObject[] Enemies;
    public GameObject Levels;
    public GameObject UnitRepository;
    /// <summary>The battle's score maximum at each score increase level.</summary>
    public static readonly int[] MaxMoneyByLevel = { 60, 80, 100, 130, 160, 200, 250, 300, 360, 430, 500 };

    /// <summary>
    /// Unit_wait (value 6) is the start state; values 1 to 3 are the looping stay, move and attack
    /// clips. Unit_fight (5) has a bare "-&gt;", so no transition cuts it or its loop short. It
    /// fires SetFightStart at 0.1 s, MakeDamage and ShowAttackEffect at 0.5 s, and SetFightFinish
    /// at 0.6 s. Unit_die (4) fires Destroy at its 1 s end.
    /// </summary>
    public const string UnitAnimations =
        "6 Unit_wait 1 loop; 1 Unit_stay 1 loop; 2 Unit_move 1 loop; 3 Unit_attack 1 loop;" +
        "5 Unit_fight 1 loop -> SetFightStart@0.1 MakeDamage@0.5 ShowAttackEffect@0.5 SetFightFinish@0.6; 4 Unit_die 1 Destroy";

    public GameAssets()
    {
        var strategies = new Func<Type, string, UnitUpgradeStrategyBase>((type, name) => Strategy(type, name));
        var power = strategies(typeof(PowerUpgradeStrategy), "Power");
        // Dexterity is resolved at run time by assembly-qualified name, from the assembly named
        // Game, rather than with typeof.
        var dexterity = strategies(Type.GetType("DexterityUpgradeStrategy, Game"), "Dexterity");
        var mind = strategies(typeof(MindUpgradeStrategy), "Mind");
        var regeneration = strategies(typeof(RegenerationUpgradeStrategy), "Regeneration");
        var weapon = strategies(typeof(WeaponUpgradeStrategy), "Weapon");
        // Strategy derives every name from this string: "ArmorUpgrade" gives the object
        // ArmorUpgradeStrategy, the description ArmorUpgradeDescription and a sprite named
        // ArmorUpgrade.
        var armor = strategies(typeof(ArmorUpgradeStrategy), "ArmorUpgrade");
        var cooldown = strategies(typeof(CooldownUpgradeStrategy), "Cooldown");
        var queue = strategies(typeof(CreateQueueUpgradeStrategy), "CreateQueue");
        // A single particle prefab; every unit's ParticleEffect points at its one ParticleSystem.
        var effect = Engine.Prefab(Build.Obj("Effect"));
        effect.Add<UnityEngine.ParticleSystem>();
        effect.Add<ParticleSystemRenderer>();

        // After the name come the player flag, start level, price, health, power, speed and attack
        // distance. Swordsman's price 10 gives an unlock price of 400 and 3 + 60/20 = 6 score per
        // kill. Archer's Wind attack gives it deceleration 20, and the Monk, a Healer, gets mind 6
        // and regeneration 1.
        PlayerUnits = new[]
        {
            UnitPrefab(typeof(Unit), "Swordsman", true, 1, 10, 60, 8, 1.2f, 1, AttackType.CloseInFighting, effect,
                power, dexterity, armor, cooldown, queue),
            UnitPrefab(typeof(Unit), "Archer", true, 1, 15, 40, 6, 1.2f, 5, AttackType.Wind, effect, power, dexterity, weapon, cooldown),
            UnitPrefab(typeof(Healer), "Monk", true, 3, 20, 50, 2, 1f, 3, AttackType.TargetEffect, effect, mind, regeneration, queue),
            UnitPrefab(typeof(Unit), "Spearman", true, 5, 25, 90, 12, 1f, 2, AttackType.CloseInFighting, effect, power, armor, regeneration),
        };
        // Enemy i scales with its index: health 30 + 25i, power 5 + 3i, speed 1 + 0.1i. The Ogre
        // (i = 5) thus has 155 health, power 20, speed 1.5 and is worth 3 + 7 = 10 score. Price 0
        // leaves every enemy's unlock price at 0.
        Enemies = new[] { "Goblin", "Orc", "Wolf", "Skeleton", "Troll", "Ogre" }
            .Select((name, i) => UnitPrefab(typeof(Unit), name, false, 0, 0, 30 + 25 * i, 5 + 3 * i, 1f + 0.1f * i, 1, AttackType.CloseInFighting, effect,
                power, armor, dexterity))
            .ToArray();
        // Overrides UnitPrefab's efficiency of 1, from Goblin 10 up to Ogre 40.
        for (var i = 0; i < Enemies.Length; i++) Enemies[i].GetComponent<Unit>().EfficiencyKoef = 10 + 6 * i;
        // The Goblin gets no UnitLevel. From the Orc on, power level equals i and armor level is
        // (i + 1) / 2 in integer division: Orc 1/1, Wolf 2/1, Skeleton 3/2, Troll 4/2, Ogre 5/3.
        // Only the Orc is NotInFirstWave, and the lambda reads i correctly because Add runs it at
        // once.
        for (var i = 1; i < Enemies.Length; i++)
            Enemies[i].Add<UnitLevel>(l => { l.PowerUpgradeLevel = i; l.ArmorUpgradeLevel = (i + 1) / 2; l.NotInFirstWave = i == 1; });
        // These overrides are applied after UnitPrefab's defaults; the Monk keeps its defaults.
        Set(PlayerUnits[0], u => u.Armor = 10);
        Set(PlayerUnits[1], u => u.IsClosreDamageReduction = true);
        Set(PlayerUnits[3], u => { u.Armor = 20; u.Regeneration = 1; });
        Set(Enemies[0], u => u.ArmorDamageKoef = 0.5f);
        Set(Enemies[2], u => u.IsIncreasedDamageByHealth = true);
        Set(Enemies[4], u => u.Armor = 10);
        Set(Enemies[5], u => u.Armor = 20);

        Levels = Engine.Prefab(Build.Obj("Levels"));
        var stories = new Dictionary<int, string> { { 0, "Story1" }, { 1, "Story2" }, { 2, "Story3" }, { 4, "Story4" } };
        // Builds 99 levels, Level1 to Level99, parented under the Levels prefab. Story keys exist
        // only for indices 0, 1, 2 and 4, that is Level1 to Level3 and Level5, and points per
        // second climb from 46 to 144.
        Levels.Add<LevelRepository>().Levels = Enumerable.Range(0, 99).Select(i =>
        {
            var level = Build.Obj("Level" + (i + 1), Levels.transform).Add<Level>(l =>
            {
                l.StoryText = stories.TryGetValue(i, out var story) ? story : null;
                // Waves and enemies start empty for every level; only the numbers here differ
                // between them.
                l.Waves = new GameObject[0];
                l.LevelPointsInSec = 46 + i;
                l.FuncLength = 2.2f;
                l.FuncShift = 1.5f;
                l.Enemies = new GameObject[0];
                l.WavesKoefs = new[] { 1f, 1.1f, 1.25f };
            });
            return level.gameObject;
        }).ToArray();

        UnitRepository = Engine.Prefab(Build.Obj("UnitRepository"));
        UnitRepository.Add<UnitRepository>(r =>
        {
            r.Units = Enemies;
            r.UnitLevelsDistribution = new List<UnitLevelsDistributionItem>
            {
                new UnitLevelsDistributionItem { levelFrom = 0, Step = 1 },
                new UnitLevelsDistributionItem { levelFrom = 1, Step = 20 }
            };
        });
    }

    private static void Set(GameObject prefab, Action<Unit> set) => set(prefab.GetComponent<Unit>());

    private static UnitUpgradeStrategyBase Strategy(Type type, string name)
    {
        // Each strategy lives on its own prefab object named after it. The type is added by
        // reflection and cast to UnitUpgradeStrategyBase.
        var strategy = (UnitUpgradeStrategyBase)Engine.Prefab(Build.Obj(name + "Strategy")).AddComponent(type);
        strategy.Name = name;
        strategy.Description = name + "Description";
        strategy.Image = Build.Sprite(name);
        return strategy;
    }

    /// <summary>
    /// Builds one unit prefab: an animator on the UnitAnimations spec running on scaled time, and a
    /// health bar whose back sits one unit above the origin and starts Hidden. The Unit or Healer
    /// component is filled with shared defaults, and the strategies become its upgrade list.
    /// </summary>
    private static GameObject UnitPrefab(Type type, string name, bool isPlayer, int startLevel, int price, float health, float power,
        float speed, float distance, AttackType attackType, GameObject effect, params UnitUpgradeStrategyBase[] strategies)
    {
        var o = Engine.Prefab(Build.Obj(name));
        o.Add<SortingGroup>();
        o.Add<AudioSource>();
        o.Animate(Build.Controller("State", UnitAnimations), false);
        var back = Build.Obj("HealthBarBack", o.transform, 0, 1);
        back.Animate(Build.Controller("IsShow", "0 Hidden 0.2; 1 Shown 0.2"), false);
        var bar = Build.Obj("HealthBar", back.transform);
        var unit = (Unit)o.AddComponent(type);
        unit.Name = name;
        unit.DisplayName = name;
        unit.StartLevel = startLevel;
        // The unlock price is 40 times the spawn price, for example 15 gives 600 for the Archer.
        unit.UnlockPrice = price * 40;
        unit.Price = price;
        // Integer truncation applies: health 90 gives 3 + 4 = 7, and health 40 gives 3 + 2 = 5.
        unit.ScoreByKilling = 3 + (int)(health / 20);
        unit.Health = health;
        unit.AttackType = attackType;
        unit.Power = power;
        // Only Healers get mind and regeneration here, and only Wind attackers get a deceleration.
        unit.Mind = type == typeof(Healer) ? 6 : 0;
        unit.Weapon = 1;
        unit.Speed = speed;
        unit.AttackDistance = distance;
        unit.Regeneration = type == typeof(Healer) ? 1 : 0;
        unit.Deceleration = attackType == AttackType.Wind ? 20 : 0;
        unit.DecelerationDuration = 2;
        unit.CooldownTime = 4;
        unit.ClipSize = 2;
        unit.WindStartPoint = Build.Obj("WindStartPoint", o.transform, 0.5f, 0.5f);
        unit.ParticleEffect = effect.GetComponent<UnityEngine.ParticleSystem>();
        unit.HealthIncStep = unit.PowerIncStep = unit.MindIncStep = unit.RegenerationIncStep = 2;
        unit.DexterityIncStep = unit.CooldownIncStep = 0.05f;
        unit.WeaponIncStep = 0.2f;
        unit.ArmorIncStep = 3;
        unit.PowerMaxLevel = unit.DexterityMaxLevel = unit.MindMaxLevel = unit.RegenerationMaxLevel = 5;
        unit.WeaponMaxLevel = unit.ArmorMaxLevel = unit.CooldownMaxLevel = unit.CreateUnitMaxLevel = 3;
        unit.PowerStartPrice = unit.DexterityStartPrice = unit.MindStartPrice = unit.RegenerationStartPrice = 100;
        unit.WeaponStartPrice = unit.ArmorStartPrice = unit.CooldownStartPrice = unit.CreateUnitnStartPrice = 150;
        unit.PowerPriceIncKoef = unit.DexterityPriceIncKoef = unit.MindPriceIncKoef = unit.RegenerationPriceIncKoef = 1;
        unit.WeaponPriceIncKoef = unit.ArmorPriceIncKoef = unit.CooldownPriceIncKoef = unit.CreateUnitPriceIncKoef = 1;
        unit.UpgradeStrategies = strategies;
        unit.Race = Race.People;
        unit.IsPlayer = isPlayer;
        // Enemies are flagged to flip; player units are not.
        unit.NeedFlip = !isPlayer;
        unit.HealthBar = bar;
        unit.HealthBarBack = back;
        unit.ButtonImage = Build.Sprite(name);
        unit.EfficiencyKoef = 1;
        unit.ProbabilityKoef = 1;
        unit.DieAudios = Build.Sounds(name + "Die");
        unit.KickAudios = Build.Sounds(name + "Kick");
        return o;
    }
}
