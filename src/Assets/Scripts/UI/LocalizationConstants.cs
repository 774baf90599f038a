/*
 * Key names passed to LocalizationProvider.GetLocalization for fixed UI strings. Each value equals
 * its field name, so the localization data must hold entries under exactly these keys.
 */
namespace Assets.Scripts.UI
{
	public class LocalizationConstants
	{
		/// <summary>
		/// Victory and Defeat are used as titles on the end-of-battle panel.
		/// </summary>
		public static string Victory = "Victory";
		public static string Defeat = "Defeat";

		public static string Health = "Health";
		public static string Armor = "Armor";
		public static string Healing = "Healing";

		public static string Damage = "Damage";
		public static string DamageArmor = "DamageArmor";
		public static string DamageMeat = "DamageMeat";

		public static string Hit_min = "Hit_min";
		public static string Regeneration = "Regeneration";
		public static string Price = "Price";
		public static string LevelOf = "LevelOf";
		public static string Queue = "Queue";
		public static string Level = "Level";

		public static string UnlockLevelValue = "UnlockLevelValue";
		public static string MoveSpeed = "MoveSpeed";
	}
}
