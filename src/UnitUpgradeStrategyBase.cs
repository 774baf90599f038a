/*
 * Base for per-unit upgrades. It holds the level, and its Upgrade and Init fix the order in which
 * the level changes and the subclass reprices.
 */
using System;
using Assets.Scripts.UnitUpgradeStrategies;

[Serializable]
public abstract class UnitUpgradeStrategyBase : UpgradeStrategyBase
{
  public int Level;

  public abstract void Calculate(Unit unit);
  public abstract string GetPatamsValue(Unit unit);

  protected abstract void IncreasePrice(Unit unit);

  public void Upgrade(Unit unit)
  {
    // The level is raised before repricing, because IncreasePrice reads Level to price the
    // following step.
    Level++;
    IncreasePrice(unit);
  }

  public abstract bool CanUpgrade(Unit unit, int money);

  public void Init(int level, Unit unit)
  {
    // The level is set before InitInternal, which sets StartPrice and the price from that level.
    Level = level;
    InitInternal(unit);
  }

  protected abstract void InitInternal(Unit unit);

  public abstract bool IsMaxLevel(Unit unit);

}
