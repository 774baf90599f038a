/*
 * Area-effect button for discord: it gives AreaEffectButton the field sizes, values and effect
 * times from StaticParams.DiscordAreaEffectParams, and takes its level from the stored discord
 * level.
 */
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;

namespace Assets.Scripts.UI
{
	public class DiscordAreaEffectButton : AreaEffectButton
	{
		public DiscordAreaEffectButton() { }

		protected override float[] GetFieldSizes()
		{
			return StaticParams.DiscordAreaEffectParams.FieldSizes;
		}

		/// <summary>
		/// A stored level of 0 means the effect is still locked.
		/// </summary>
		protected override bool IsEffectUnlocked()
		{
			return Repository.Repository.GetDiscordAreaEffectLevel() > 0;
		}

		protected override void InitLevel()
		{
			Level = Repository.Repository.GetDiscordAreaEffectLevel();
		}

		protected override void InitAttackCount()
		{
			_attackCount = DiscordAreaEffectUpgradeStrategy.GetAttackCount_Statick();
		}

		protected override float[] GetValues()
		{
			return StaticParams.DiscordAreaEffectParams.Values;
		}

		protected override int[] GetEffectTime()
		{
			return StaticParams.DiscordAreaEffectParams.EffectTime;
		}
	}
}
