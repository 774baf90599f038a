/*
 * Upgrade for the kill-money multiplier, kept as a level in the repository. InitCurrentValue
 * pushes the level-derived multiplier into GameScope.MoneyByKillKoef, price doubles per level, and
 * Upgrade charges the stored money and then saves the raised level. GetDescription shows only the
 * bonus above the base multiplier, as a percentage.
 */
using System;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
  public class MoneyByKillUpgradeStrategy : CommonUpgradeStrategyBase
  {

    public override void InitCurrentValue()
    {
      // This must run after a level change for the game to use the new multiplier.
      GameScope.MoneyByKillKoef = GetCurrentValue();
    }

    public override float GetCurrentValue()
    {
      var level = GetCurrentLevel();

      return CalcValue(StaticParams.MoneyByKillKoef, level);
    }

    private static float CalcValue(float moneyByKillKoef, int level)
    {
      // Linear growth of 0.11 per level: base 1.0 at level 2 gives 1.22.
      return moneyByKillKoef + level * 0.11f;
    }

    public override float GetNextValue()
    {
      var nextLevel = GetCurrentLevel() + 1;
      return CalcValue(StaticParams.MoneyByKillKoef, nextLevel);
    }

    public override int GetUpgradePrice()
    {
      var level = GetCurrentLevel();
      // Same doubling price as the other common upgrades: start 30 at level 1 gives 40.
      return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
    }

    public override int GetCurrentLevel()
    {
      return Repository.Repository.GetMoneyByKillLevel();
    }

    public override int GetAttackCount(int? level = null)
    {
      throw new NotImplementedException();
    }

    public override bool IsNotMaxLevel()
    {
      var level = GetCurrentLevel();
      return level < MaxLevel;
    }

    public override void Upgrade()
    {
      // The price is computed before the level is saved, so it reflects the level being bought.
      var price = GetUpgradePrice();
      Repository.Repository.SaveMoney(StaticParams.SelectedSide, Repository.Repository.GetMoney() - price);
      Repository.Repository.SaveMoneyByKillLevel(GetCurrentLevel() + 1);
    }

    public override string GetDescription()
    {
      // Subtracting the base leaves only the upgrade bonus: level 2 gives 0.22, shown as 22%.
      var currentValue = GetCurrentValue() - StaticParams.MoneyByKillKoef;
      if (GetCurrentLevel() == MaxLevel)
        return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription),
          MenuHelper.GetColorText(currentValue * 100, "+", "%"));

      // From level 2 to 3 the next bonus is 0.33, so the green delta reads +11%.
      var nextValue = GetNextValue() - StaticParams.MoneyByKillKoef;
      return string.Format(LocalizationProvider.GetLocalization(Description),
        MenuHelper.GetColorText(currentValue * 100, "", "%"),
        MenuHelper.GetGreenText((nextValue - currentValue) * 100, "+", "%"));
    }
  }
}
