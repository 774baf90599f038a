/*
 * Area-effect button for deceleration: it gives AreaEffectButton the field sizes, values and
 * effect times from StaticParams.DeacelerationAreaEffectParams, and takes its level from the
 * stored deceleration level.
 */
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UI
{
	public class DeacelerationAreaEffectButton : AreaEffectButton
	{
		public DeacelerationAreaEffectButton() { }

		protected override float[] GetFieldSizes()
		{
			return StaticParams.DeacelerationAreaEffectParams.FieldSizes;
		}

		/// <summary>
		/// A stored level of 0 means the effect is still locked.
		/// </summary>
		protected override bool IsEffectUnlocked()
		{
			return Repository.Repository.GetDecelerationAreaEffectLevel() > 0;
		}

		protected override void InitLevel()
		{
			Level = Repository.Repository.GetDecelerationAreaEffectLevel();
		}

		protected override void InitAttackCount()
		{
			_attackCount = DecelerationAreaEffectUpgradeStrategy.GetAttackCount_Statick();
		}

		protected override float[] GetValues()
		{
			return StaticParams.DeacelerationAreaEffectParams.Values;
		}

		protected override int[] GetEffectTime()
		{
			return StaticParams.DeacelerationAreaEffectParams.EffectTime;
		}
	}
}
