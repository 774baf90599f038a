/*
 * Upgrade that raises a unit's ClipSize by Increase per level. An exponential price curve is set
 * from the unit's CreateUnit fields, and CreateUnitMaxLevel caps progress.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class CreateQueueUpgradeStrategy : UnitUpgradeStrategyBase
{
  /// <summary>
  /// Amount added to ClipSize per level, also shown as the gain in the description.
  /// </summary>
  public int Increase = 1;

  public CreateQueueUpgradeStrategy()
    : base()
  {
  }

  public override void Calculate(Unit unit)
  {
    // Each call adds again, so ClipSize must hold its base first: level 3 with Increase 1 adds 3.
    unit.ClipSize += Level * Increase;
  }

  internal static int Calculate(int clipSize, int level, int increase)
  {
    return clipSize + level * increase;
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.CreateUnitMaxLevel);
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.CreateUnitMaxLevel) +
           string.Format("\n{0}: <color=green>+{1}</color>.",
             LocalizationProvider.GetLocalization(LocalizationConstants.Queue), Increase);
  }

  protected override void IncreasePrice(Unit unit)
  {
    // Exponent (Level + 1) + koef * (Level - 1): koef 0.5 gives start * 2^0.5 at level 0 and start
    // * 4 at level 1, then the result is integer-divided by the strategy count.
    Price = (int)(unit.CreateUnitnStartPrice * Math.Pow(2, (Level + 1) + (unit.CreateUnitPriceIncKoef * (Level - 1)))) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.CreateUnitMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.CreateUnitnStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.CreateUnitMaxLevel;
  }
}
