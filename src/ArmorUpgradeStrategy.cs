/*
 * Armor upgrade for one unit. Calculate adds a level-scaled armor bonus, InitInternal and the base
 * Upgrade reprice the next step, and CanUpgrade and IsMaxLevel cap progress at the unit's
 * ArmorMaxLevel.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class ArmorUpgradeStrategy : UnitUpgradeStrategyBase
{
  public ArmorUpgradeStrategy()
  {
  }

  public override void Calculate(Unit unit)
  {
    // Each call adds Level steps again, so Armor must hold its base value first; level 3 with step
    // 2 adds 6.
    unit.Armor += Level * unit.ArmorIncStep;
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.ArmorMaxLevel);

    // Below max level the text adds one line with the per-level armor gain, rounded to two places.
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.ArmorMaxLevel) + "\n" +
           string.Format("{0}: <color=green>+{1}</color>.",
             LocalizationProvider.GetLocalization(LocalizationConstants.Armor),
             Math.Round(unit.ArmorIncStep, 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the division by the strategy count, so that division is integer:
    // start 100, level 0, koef 1.5 and four strategies give 300 / 4 = 75.
    Price = (int)(StartPrice * Math.Pow(2.0, Level + 1) * unit.ArmorPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.ArmorMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.ArmorStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.ArmorMaxLevel;
  }
}
