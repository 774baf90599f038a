/*
 * A shared upgrade for the deceleration area effect whose level is stored through Repository
 * rather than per unit. Its price doubles with each level, and its attack count grows by one per
 * level. GetDescription reads per-level arrays from StaticParams.DeacelerationAreaEffectParams to
 * show current values and the gain from the next level.
 */
using System;
using Assets.Scripts.UI;
using Assets.Scripts.Repository;

namespace Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies
{
    [System.Serializable]
    public class DecelerationAreaEffectUpgradeStrategy : CommonUpgradeStrategyBase
    {
        public const int AttackCount = 2;

        public override void InitCurrentValue()
        {

        }

        public override float GetNextValue()
        {
            // This strategy has no single numeric value, so the value accessors throw
            // NotSupportedException and callers must use GetDescription instead.
            throw new NotSupportedException();
        }

        public override int GetUpgradePrice()
        {
            int level = GetCurrentLevel();
            // Price is StartPrice * 2^(level + 1) / 3, truncated; with StartPrice 30, level 0
            // costs 20 and level 1 costs 40.
            return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
        }



        public override float GetCurrentValue()
        {
            throw new NotSupportedException();
        }

        public override int GetCurrentLevel()
        {
            return Repository.Repository.GetDecelerationAreaEffectLevel();
        }

        public override int GetAttackCount(int? level = null)
        {
            return GetAttackCount_Statick(level);
        }

        /// <summary>
        /// Base count 2 plus the level; without a level, the stored level is used, so level 1 gives
        /// 3.
        /// </summary>
        public static int GetAttackCount_Statick(int? level = null)
        {
            if (!level.HasValue)
            {
                return AttackCount + Repository.Repository.GetDecelerationAreaEffectLevel();
            }

            return AttackCount + level.Value;

        }

        public override bool IsNotMaxLevel()
        {
            var level = GetCurrentLevel();
            return level < MaxLevel;
        }

        /// <summary>
        /// Deducts the price and raises the stored level by one; it checks neither money nor
        /// MaxLevel itself, and IsEnoughMoney and IsNotMaxLevel are available for that.
        /// </summary>
        public override void Upgrade()
        {
            var upPrice = GetUpgradePrice();
            Repository.Repository.SaveMoney(StaticParams.SelectedSide, Repository.Repository.GetMoney() - upPrice);
            Repository.Repository.SaveDecelerationAreaEffectLevel(GetCurrentLevel() + 1);
        }

        public override string GetDescription()
        {
            var level = GetCurrentLevel();

            // A level below zero shows zeros. Otherwise the slowdown percentage is (1 -
            // Values[level]) * 100, so 0.7 shows as 30%.
            float value = level < 0 ? 0 : (1 - StaticParams.DeacelerationAreaEffectParams.Values[level]) * 100;
            float field = level < 0 ? 0 : StaticParams.DeacelerationAreaEffectParams.FieldSizes[level];
            float time = level < 0 ? 0 : StaticParams.DeacelerationAreaEffectParams.EffectTime[level] / GameScope.TimeScale;

            // Level 0 shows an attack count of 0, so the next-level gain there reads +3
            // (GetAttackCount(1) = 3).
            int attackCountCurrent = level == 0 ? 0 : GetAttackCount(level);

            if (level == MaxLevel)
            {
                return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription),
                                     MenuHelper.GetGreenText(value, string.Empty, "%"),
                                     MenuHelper.GetGreenText(field, string.Empty, string.Empty),
                                     MenuHelper.GetGreenText(time, string.Empty, string.Empty),
                                     MenuHelper.GetGreenText(attackCountCurrent, string.Empty, string.Empty));

            }

            // The arrays must have an entry at level + 1 for every level below MaxLevel.
            int next = level + 1;
            int attackCountNext = GetAttackCount(next);
            float valueNext = (1 - StaticParams.DeacelerationAreaEffectParams.Values[next]) * 100;
            float fieldNext = StaticParams.DeacelerationAreaEffectParams.FieldSizes[next];
            float timeNext = StaticParams.DeacelerationAreaEffectParams.EffectTime[next] / GameScope.TimeScale;

            field = level < 0 ? 0 : field;
            time = level < 0 ? 0 : time;

            return string.Format(LocalizationProvider.GetLocalization(Description),
                                 MenuHelper.GetColorText(value, value == 0 ? string.Empty : "-", "%", "teal"),
                                 MenuHelper.GetGreenText(valueNext - value, "-", "%"),
                                 MenuHelper.GetColorText(field, string.Empty, string.Empty, "teal"),
                                 MenuHelper.GetGreenText(fieldNext - field, "+", string.Empty),
                                 MenuHelper.GetColorText(time, string.Empty, string.Empty, "teal"),
                                 MenuHelper.GetGreenText(timeNext - time, "+", string.Empty),
                                 MenuHelper.GetColorText(attackCountCurrent, string.Empty, string.Empty, "teal"),
                                 MenuHelper.GetGreenText(attackCountNext - attackCountCurrent, "+", string.Empty));

        }
    }
}
