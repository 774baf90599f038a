/*
 * Holds per-category upgrade levels set on a component and returns the level that matches a
 * strategy's runtime type.
 */
namespace Assets.Scripts
{
    public class UnitLevel :  UnityEngine.MonoBehaviour
    {
        public int WeaponUpgradeLevel;
        public int ArmorUpgradeLevel;
        public int DexterityUpgradeLevel;
        public int MindUpgradeLevel;
        public int PowerUpgradeLevel;
        public int RegenerationUpgradeLevel;
        public bool NotInFirstWave;


        /// <summary>
        /// Checks the types in a fixed order, and the first match wins; a strategy of any other
        /// type gets level 0.
        /// </summary>
        public int GetUpgradeUnitLevel(UnitUpgradeStrategyBase strategy)
        {
            if (strategy is PowerUpgradeStrategy) return PowerUpgradeLevel;
            if (strategy is WeaponUpgradeStrategy) return WeaponUpgradeLevel;
            if (strategy is ArmorUpgradeStrategy) return ArmorUpgradeLevel;
            if (strategy is DexterityUpgradeStrategy) return DexterityUpgradeLevel;
            if (strategy is MindUpgradeStrategy) return MindUpgradeLevel;
            if (strategy is RegenerationUpgradeStrategy) return RegenerationUpgradeLevel;

            return 0;
        }
    }
}
