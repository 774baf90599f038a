/*
 * Area-effect upgrade whose level lives in the repository. GetUpgradePrice doubles per level, and
 * Upgrade charges the stored money before saving the next level. GetDescription reads the
 * StaticParams.PlayerRageAreaEffectParams tables for health change, field size and effect time at
 * the current and next level, and pairs each current value with a green delta. The attack count
 * starts at the constant 1 and grows by one per level.
 */
using System;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using Assets.Scripts.UnitUpgradeStrategies;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
  [Serializable]
  public class PlayerRageAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
  {
    /// <summary>
    /// Base attack count that every level adds to.
    /// </summary>
    public const int AttackCount = 1;

    public PlayerRageAreaEffectUpgradeStrategy()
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
      // Start 30 gives 20 at level 0 and 80 at level 2; the cast truncates any fraction.
      return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
    }

    public override float GetCurrentValue()
    {
      throw new NotImplementedException();
    }

    public override int GetCurrentLevel()
    {
      return Repository.Repository.GetPlayerRageAreaEffectLevel();
    }

    public override int GetAttackCount(int? level = null)
    {
      return GetAttackCount_Statick(level);
    }

    /// <summary>
    /// The static form lets callers get the count without an instance; a null level falls back to
    /// the stored level, so level 2 gives 1 + 2 = 3.
    /// </summary>
    public static int GetAttackCount_Statick(int? level = null)
    {
      if (null == level)
      {
        return AttackCount + Repository.Repository.GetPlayerRageAreaEffectLevel();
      }
      return AttackCount + level.Value;
    }

    public override bool IsNotMaxLevel()
    {
      var level = GetCurrentLevel();
      return level < MaxLevel;
    }

    public override void Upgrade()
    {
      // The price is read before the level rises, so the charge matches the current level.
      var price = GetUpgradePrice();
      Repository.Repository.SaveMoney(StaticParams.SelectedSide, Repository.Repository.GetMoney() - price);
      Repository.Repository.SavePlayerRageAreaEffectLevel(GetCurrentLevel() + 1);
    }

    public override string GetDescription()
    {
      var level = GetCurrentLevel();

      // The table value is turned into a signed percent: 1.25 gives 25 and 0.8 gives -20.
      var healthDeltaPercent = level < 0 ? 0 : (1 - StaticParams.PlayerRageAreaEffectParams.Values[level]) * -100;
      var FieldSize = level < 0 ? 0 : StaticParams.PlayerRageAreaEffectParams.FieldSizes[level];
      // Effect time is divided by GameScope.TimeScale before display.
      var Time = level < 0 ? 0 : StaticParams.PlayerRageAreaEffectParams.EffectTime[level] / GameScope.TimeScale;
      // Level 0 shows 0 attacks even though GetAttackCount(0) would return 1.
      var attackCount = level == 0 ? 0 : GetAttackCount(level);

      // At max level only current values are formatted, so no next-level index past the table end
      // is read.
      if (GetCurrentLevel() == MaxLevel)
      {
        return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription),
          MenuHelper.GetGreenText(healthDeltaPercent, string.Empty, "%"),
          MenuHelper.GetGreenText(healthDeltaPercent, string.Empty, "%"),
          MenuHelper.GetGreenText(healthDeltaPercent, string.Empty, "%"),
          MenuHelper.GetGreenText(FieldSize),
          MenuHelper.GetGreenText(Time),
          MenuHelper.GetGreenText(attackCount));
      }

      var nextLevel = GetCurrentLevel() + 1;
      // Moving from level 2 to 3 the count goes from 3 to 4, a delta of +1.
      var nextAttackCount = GetAttackCount(nextLevel);

      // Index level + 1 requires each table to hold at least MaxLevel + 1 entries.
      var healthDeltaPercentNext = (1 - StaticParams.PlayerRageAreaEffectParams.Values[nextLevel]) * -100;
      var FieldSizeNext = StaticParams.PlayerRageAreaEffectParams.FieldSizes[nextLevel];
      FieldSize = level < 0 ? 0 : FieldSize;
      Time = level < 0 ? 0 : Time;
      var TimeNext = StaticParams.PlayerRageAreaEffectParams.EffectTime[nextLevel] / GameScope.TimeScale;

      // The health percent and its delta are passed three times, filling three slots of the
      // localized Description format.
      return string.Format(LocalizationProvider.GetLocalization(Description),
        MenuHelper.GetColorText(level < 0 ? 0 : healthDeltaPercent, string.Empty, "%"),
        MenuHelper.GetGreenText(healthDeltaPercentNext - healthDeltaPercent, "+", "%"),
        MenuHelper.GetColorText(level < 0 ? 0 : healthDeltaPercent, string.Empty, "%"),
        MenuHelper.GetGreenText(healthDeltaPercentNext - healthDeltaPercent, "+", "%"),
        MenuHelper.GetColorText(level < 0 ? 0 : healthDeltaPercent, string.Empty, "%"),
        MenuHelper.GetGreenText(healthDeltaPercentNext - healthDeltaPercent, "+", "%"),
        MenuHelper.GetColorText(FieldSize),
        MenuHelper.GetGreenText(FieldSizeNext - FieldSize, "+"),
        MenuHelper.GetColorText(Time),
        MenuHelper.GetGreenText(TimeNext - Time, "+"),
        MenuHelper.GetColorText(attackCount),
        MenuHelper.GetGreenText(nextAttackCount - attackCount, "+"));
    }

  }
}
