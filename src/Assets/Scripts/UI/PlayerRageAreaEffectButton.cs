/*
 * Supplies AreaEffectButton with the player rage effect's data. Field sizes, values and effect
 * times come from StaticParams arrays, the level comes from the repository, and the attack count
 * comes from the rage upgrade strategy's static method.
 */
using Assets.Scripts.Repository;

namespace Assets.Scripts.UI
{
    using UnityEngine;

    public class PlayerRageAreaEffectButton : AreaEffectButton
    {
        protected override float[] GetFieldSizes()
        {
            return StaticParams.PlayerRageAreaEffectParams.FieldSizes;
        }

        /// <summary>
        /// A saved level of 0 keeps the button locked; any level above zero unlocks it.
        /// </summary>
        protected override bool IsEffectUnlocked()
        {
            return Repository.Repository.GetPlayerRageAreaEffectLevel() > 0;
        }

        protected override void InitLevel()
        {
            Level = Repository.Repository.GetPlayerRageAreaEffectLevel();
        }

        protected override void InitAttackCount()
        {
            this._attackCount = UnitUpgradeStrategies.CommonUpgradeStrategies.PlayerRageAreaEffectUpgradeStrategy.GetAttackCount_Statick();
        }

        protected override float[] GetValues()
        {
            return StaticParams.PlayerRageAreaEffectParams.Values;
        }

        protected override int[] GetEffectTime()
        {
            return StaticParams.PlayerRageAreaEffectParams.EffectTime;
        }
    }
}
