/*
 * Upgrade that scales a unit's Regeneration by a percentage per level. The price curve and level
 * cap come from the unit's Regeneration fields.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class RegenerationUpgradeStrategy : UnitUpgradeStrategyBase
{
  /// <summary>
  /// Fraction of the current regeneration added per level.
  /// </summary>
  public float RegenerationKoef = 0.02f;

  public RegenerationUpgradeStrategy()
    : base()
  {
  }

  public override void Calculate(Unit unit)
  {
    // Proportional to the current value: 5 at level 3 becomes 5 + 5 * 3 * 0.02 = 5.3, and a
    // repeated call compounds.
    unit.Regeneration += unit.Regeneration * Level * RegenerationKoef;
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.RegenerationMaxLevel);
    // The preview shows RegenerationIncStep, not the RegenerationKoef used in Calculate.
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.RegenerationMaxLevel) +
           string.Format("\n{0}: <color=green>+{1}</color>.",
             LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration),
             Math.Round(unit.RegenerationIncStep, 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the integer division by the strategy count.
    Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.RegenerationPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.RegenerationMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.RegenerationStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.RegenerationMaxLevel;
  }
}
