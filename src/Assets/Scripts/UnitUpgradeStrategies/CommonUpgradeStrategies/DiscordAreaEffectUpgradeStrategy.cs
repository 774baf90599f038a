/*
 * Area-effect upgrade whose level lives in the repository rather than on a unit. Level reads and
 * writes go through Repository, price doubles per level, and GetDescription builds its text from
 * the StaticParams.DiscordAreaEffectParams tables indexed by the current and the next level. The
 * attack count equals the level itself, and the constant AttackCount is not added to it. Upgrade
 * charges the stored money and then saves the raised level.
 */
using System;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{

  [Serializable]
  public class DiscordAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
  {
    public const int AttackCount = 0;

    public DiscordAreaEffectUpgradeStrategy()
    {
    }

    public override void InitCurrentValue()
    {
    }

    public override float GetNextValue()
    {
      throw new NotImplementedException();
    }

    public override int GetUpgradePrice()
    {
      var level = GetCurrentLevel();
      // Math.Pow yields a double, so the division by 3 is fractional and the cast truncates: start
      // 30 gives 20 at level 0 and 40 at level 1.
      return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
    }

    public override float GetCurrentValue()
    {
      throw new NotImplementedException();
    }

    public override int GetCurrentLevel()
    {
      return Repository.Repository.GetDiscordAreaEffectLevel();
    }

    public override int GetAttackCount(int? level = null)
    {
      return GetAttackCount_Statick(level);
    }

    /// <summary>
    /// A null level means the stored level is read; otherwise the given level is returned
    /// unchanged, so level 4 gives 4.
    /// </summary>
    public static int GetAttackCount_Statick(int? level = null)
    {
      if (null == level)
      {
        return Repository.Repository.GetDiscordAreaEffectLevel();
      }
      return level.Value;
    }

    public override bool IsNotMaxLevel()
    {
      var level = GetCurrentLevel();
      // Levels from 0 up to MaxLevel - 1 may still be raised.
      return level < MaxLevel;
    }

    public override void Upgrade()
    {
      // The price is taken before the level is saved, so the charge matches the current level.
      var price = GetUpgradePrice();
      Repository.Repository.SaveMoney(StaticParams.SelectedSide, Repository.Repository.GetMoney() - price);
      Repository.Repository.SaveDiscordAreaEffectLevel(GetCurrentLevel() + 1);
    }

    public override string GetDescription()
    {
      var level = GetCurrentLevel();

      // At level 0 the attack count is shown as 0; at level 3 it is 3.
      var attackCount = level == 0 ? 0 : GetAttackCount(level);

      // At max level only the current values are shown, because the next-level table entries would
      // lie past the end.
      if (GetCurrentLevel() == MaxLevel)
      {
        return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription),
          MenuHelper.GetColorText(StaticParams.DiscordAreaEffectParams.FieldSizes[level]),
          MenuHelper.GetColorText(StaticParams.DiscordAreaEffectParams.EffectTime[level] / GameScope.TimeScale),
          MenuHelper.GetColorText(attackCount));
      }

      var nextLevel = GetCurrentLevel() + 1;
      var nextAttackCount = GetAttackCount(nextLevel);

      // The level < 0 guards show zeros for a negative stored level; the effect time is divided by
      // GameScope.TimeScale before display.
      var FieldSize = level < 0 ? 0 : StaticParams.DiscordAreaEffectParams.FieldSizes[level];
      var Time = level < 0 ? 0 : StaticParams.DiscordAreaEffectParams.EffectTime[level] / GameScope.TimeScale;

      // Reading index level + 1 requires each table to hold at least MaxLevel + 1 entries.
      var FieldSizeNext = StaticParams.DiscordAreaEffectParams.FieldSizes[nextLevel];
      var TimeNext = StaticParams.DiscordAreaEffectParams.EffectTime[nextLevel] / GameScope.TimeScale;

      return string.Format(LocalizationProvider.GetLocalization(Description),
        MenuHelper.GetColorText(FieldSize),
        MenuHelper.GetGreenText(FieldSizeNext - FieldSize, "+"),
        MenuHelper.GetColorText(Time),
        MenuHelper.GetGreenText(TimeNext - Time, "+"),
        MenuHelper.GetColorText(attackCount),
        MenuHelper.GetGreenText(nextAttackCount - attackCount, "+"));
    }
  }
}
