/*
 * Cooldown upgrade for one unit. Calculate shortens the unit's cooldown by a level-scaled
 * fraction, a static overload applies the same formula to bare numbers, and price and level caps
 * follow the unit's Cooldown fields.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class CooldownUpgradeStrategy : UnitUpgradeStrategyBase
{
  public CooldownUpgradeStrategy()
    : base()
  {
  }

  public override void Calculate(Unit unit)
  {
    // Each call cuts the current value again, so CooldownTime must hold its base first: 10 at
    // level 3 with step 0.05 becomes 8.5.
    unit.CooldownTime -= unit.CooldownTime * (Level * unit.CooldownIncStep);
  }

  public static float Calculate(float cooldownTime, int level, float cooldownKoef)
  {
    // Same formula without a Unit: Calculate(10, 2, 0.1) returns 8.
    return cooldownTime - cooldownTime * (level * cooldownKoef);
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.CooldownMaxLevel);
    return
      string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.CooldownMaxLevel) +
      string.Format("\nCooldown: <color=green>-{0}</color>.", Math.Round(unit.CooldownIncStep * unit.CooldownMaxTime / GameScope.TimeScale, 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the integer division by the strategy count.
    Price = (int)(StartPrice * Math.Pow(2.0, Level + 1) * unit.PowerPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.CooldownMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.CooldownStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.CooldownMaxLevel;
  }
}
