/*
 * Health upgrade that leaves the unit and the price untouched. Calculate and IncreasePrice do
 * nothing, so Price stays at whatever value it already holds.
 */
using System;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public class HealthUpgradeStrategy : UnitUpgradeStrategyBase
{
  public HealthUpgradeStrategy()
    : base()
  {
  }

  public override void Calculate(Unit unit)
  {
  }

  public override string GetPatamsValue(Unit unit)
  {
    // Shows only the bare level number.
    return string.Format("{0}", Level);
  }

  protected override void IncreasePrice(Unit unit)
  {
  }

  public override bool CanUpgrade(Unit unit, int money)
  {
    // Only the funds are compared; no level cap is checked.
    return money >= Price;
  }

  protected override void InitInternal(Unit unit)
  {
    IncreasePrice(unit);
  }

  public override bool IsMaxLevel(Unit unit)
  {
    throw new NotImplementedException();
  }
}
