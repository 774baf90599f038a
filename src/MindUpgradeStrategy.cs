/*
 * Upgrade that raises a unit's Mind by MindIncStep per level. The description labels that
 * per-level step as healing, and price and cap come from the unit's Mind fields.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class MindUpgradeStrategy : UnitUpgradeStrategyBase
{
  public MindUpgradeStrategy()
  {
  }

  public override void Calculate(Unit unit)
  {
    // Each call adds again, so Mind must hold its base first: level 2 with step 1.5 adds 3.
    unit.Mind += Level * unit.MindIncStep;
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.MindMaxLevel);
    // Below max level the per-level step is shown, rounded to two places.
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.MindMaxLevel) +
           string.Format("\n{0}: <color=green>+{1}</color>.",
             LocalizationProvider.GetLocalization(LocalizationConstants.Healing), Math.Round(unit.MindIncStep, 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the integer division by the strategy count.
    Price = (int)(StartPrice * Math.Pow(2, Level + 1) * unit.MindPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    return money >= Price && Level < unit.MindMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.MindStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.MindMaxLevel;
  }
}
