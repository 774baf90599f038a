/*
 * Upgrade that speeds up a unit's fight animation. A multiplier of 1 plus Level steps goes to
 * SetFightAnimationSpeed, and the description previews the attack-speed gain from one more level.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;

class DexterityUpgradeStrategy : UnitUpgradeStrategyBase
{
  public DexterityUpgradeStrategy()
    : base()
  {
  }

  public override void Calculate(Unit unit)
  {
    unit.SetFightAnimationSpeed(GetDexterityCurrentLevel(unit));
  }

  private float GetDexterityCurrentLevel(Unit unit)
  {
    // Level 2 with step 0.1 gives a multiplier of 1.2.
    return 1 + Level * unit.DexterityIncStep;
  }

  private float GetDexterityNextLevel(Unit unit)
  {
    return 1 + (Level + 1) * unit.DexterityIncStep;
  }

  public override string GetPatamsValue(Unit unit)
  {
    if (IsMaxLevel(unit))
      return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
        unit.DexterityMaxLevel);
    // The gain is GetAttackSpeed at the next-level multiplier minus the current GetAttackSpeed,
    // rounded to two places.
    return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level,
             unit.DexterityMaxLevel) +
           string.Format("\n{0}: <color=green>+{1}</color>.",
             LocalizationProvider.GetLocalization(LocalizationConstants.Hit_min),
             Math.Round(unit.GetAttackSpeed(GetDexterityNextLevel(unit)) - unit.GetAttackSpeed(), 2));
  }

  protected override void IncreasePrice(Unit unit)
  {
    // The int cast comes before the integer division by the strategy count.
    Price = (int)(StartPrice * Math.Pow(2.0, Level + 1) * unit.DexterityPriceIncKoef) / unit.UpgradeStrategies.Length;
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    // Both the funds and the level cap must allow the upgrade.
    return money >= Price && Level < unit.DexterityMaxLevel;
  }

  protected override void InitInternal(Unit unit)
  {
    StartPrice = unit.DexterityStartPrice;
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    return Level >= unit.DexterityMaxLevel;
  }
}
