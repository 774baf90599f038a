/*
 * Upgrade that raises a unit's Power and, through SetMaxHealth, its maximum health by per-level
 * steps. The description previews both gains, and price and cap come from the unit's Power fields.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class PowerUpgradeStrategy : UnitUpgradeStrategyBase
{
  public PowerUpgradeStrategy()
  {
  }

  public override void Calculate(Unit unit)
  {
    unit.Power += Level * unit.PowerIncStep;
    // Max health is set from the current Health plus Level * HealthIncStep: 100 with level 2 and
    // step 10 gives 120.
    unit.SetMaxHealth(unit.Health + (Level * unit.HealthIncStep));
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.PowerMaxLevel);
    // The damage gain is the next Power times Weapon, negated for Healer units, minus
    // GetDamageInfo(), rounded to two places.
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.PowerMaxLevel) +
           string.Format("\n{0}: <color=green>+{1}</color>. {2}: <color=green>+{3}</color>",
             LocalizationProvider.GetLocalization(LocalizationConstants.Health),
             unit.HealthIncStep,
             LocalizationProvider.GetLocalization(LocalizationConstants.Damage),
             Math.Round((unit.Power + unit.PowerIncStep) * unit.Weapon * (unit is Healer ? -1 : 1) - unit.GetDamageInfo(), 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the integer division by the strategy count.
    Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.PowerPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.PowerMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.PowerStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.PowerMaxLevel;
  }
}
