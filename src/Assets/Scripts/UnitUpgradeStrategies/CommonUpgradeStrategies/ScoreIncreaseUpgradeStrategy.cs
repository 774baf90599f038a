/*
 * Upgrade for the passive score timer, kept as a level in the repository. InitCurrentValue pushes
 * the level-scaled interval into GameScope.ScoreIncreaseTime, the inspector array MaxMoneyByLevel
 * gives a money cap per level, and MoneyByAds gives an ad reward per level. Price doubles per
 * level, and Upgrade charges the stored money before saving the next level. GetDescription
 * converts the interval into ticks per minute.
 */
using System;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using UnityEngine;

namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
  [Serializable]
  public class ScoreIncreaseUpgradeStrategy : CommonUpgradeStrategyBase
  {
    /// <summary>
    /// Indexed by level, and by level + 1 below max, so it needs at least MaxLevel + 1 entries.
    /// </summary>
    public int[] MaxMoneyByLevel;

    /// <summary>
    /// Eleven entries, so GetScoreByAds works only for levels 0 through 10.
    /// </summary>
    [HideInInspector] public int[] MoneyByAds = { 10, 20, 30, 45, 60, 80, 120, 180, 280, 400, 600 };

    public ScoreIncreaseUpgradeStrategy()
    {
    }

    public override void InitCurrentValue()
    {
      GameScope.ScoreIncreaseTime = GetCurrentValue();
    }

    public override float GetCurrentValue()
    {
      var level = GetCurrentLevel();

      return GetScoreIncreaseTime(StaticParams.ScoreIncreaseTime, level);
    }

    public int GetScoreByAds()
    {
      var level = GetCurrentLevel();
      return MoneyByAds[level];
    }

    private static float GetScoreIncreaseTime(float scoreIncreaseTime, int level)
    {
      // Each level cuts 9.5% of the base interval: base 10 at level 2 gives 10 - 1.9 = 8.1.
      return scoreIncreaseTime - scoreIncreaseTime * level * 0.095f;
    }

    public override float GetNextValue()
    {
      var nextLevel = GetCurrentLevel() + 1;
      return GetScoreIncreaseTime(StaticParams.ScoreIncreaseTime, nextLevel);
    }

    public override int GetUpgradePrice()
    {
      var level = GetCurrentLevel();
      return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
    }

    public override int GetCurrentLevel()
    {
      return Repository.Repository.GetScoreIncreaseLevel();
    }

    public override bool IsNotMaxLevel()
    {
      var level = GetCurrentLevel();
      return level < MaxLevel;
    }

    public override void Upgrade()
    {
      var price = GetUpgradePrice();
      Repository.Repository.SaveMoney(StaticParams.SelectedSide, Repository.Repository.GetMoney() - price);
      Repository.Repository.SaveScoreIncreaseLevel(GetCurrentLevel() + 1);
    }

    public int GetMaxMoneyValue(int[] maxMoneyByLevel)
    {
      // Indexes the given array with the stored level, not with the MaxMoneyByLevel field.
      return maxMoneyByLevel[GetCurrentLevel()];
    }

    private int GetMaxMoneyValue(int[] maxMoneyByLevel, int level)
    {
      return maxMoneyByLevel[level];
    }

    public override string GetDescription()
    {
      var level = GetCurrentLevel();

      var maxMoneyValue = GetMaxMoneyValue(MaxMoneyByLevel, level);
      var currentValue = GetCurrentValue();
      // The interval becomes a rate: TimeScale 1 and 8.1 give about 7.4 per minute.
      var currentMinute = GameScope.TimeScale / currentValue * 60;
      if (GetCurrentLevel() == MaxLevel)
      {
        return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription), MenuHelper.GetColorText(currentMinute),
          MenuHelper.GetGreenText(maxMoneyValue));
      }

      // The next cap and the next interval feed the two green deltas.
      var nextMaxMoneyValue = GetMaxMoneyValue(MaxMoneyByLevel, level + 1);
      var nextValue = GetNextValue();
      var nextMinute = GameScope.TimeScale / nextValue * 60;

      return string.Format(LocalizationProvider.GetLocalization(Description),
        MenuHelper.GetColorText(currentMinute),
        MenuHelper.GetGreenText(nextMinute - currentMinute, "+"),
        MenuHelper.GetColorText(maxMoneyValue),
        MenuHelper.GetGreenText(nextMaxMoneyValue - maxMoneyValue, "+"));
    }

    public override int GetAttackCount(int? level = null)
    {
      throw new NotImplementedException();
    }

  }
}
