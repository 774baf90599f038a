/*
 * Increases a unit's weapon value by its level and handles the price, cap and text for that
 * upgrade, all using the unit's weapon settings. Initialising sets the first price, which is then
 * derived from the level. Buying needs enough money and a level below the cap.
 */
using System;
using Assets.Scripts.UI;

/// <summary>
/// Представляет стратегию по улучшению урона
/// </summary>
[Serializable]
public class WeaponUpgradeStrategy : UnitUpgradeStrategyBase
{
    /// <summary>
    /// Создает экземпляр <see cref="WeaponUpgradeStrategy"/>
    /// </summary>
    public WeaponUpgradeStrategy()
    {
    }

    /// <summary>
    /// Повышает урон указанному юниту
    /// </summary>
    /// <param name="unit">юнит</param>
    public override void Calculate(Unit unit)
    {
        // Adds all Level steps in one call, e.g. weapon 10, step 2, level 3 gives 16.
        unit.Weapon = unit.Weapon + Level*(unit.WeaponIncStep);
    }

    ///<see cref="UnitUpgradeStrategyBase.GetPatamsValue"/>
    public override string GetPatamsValue(Unit unit)
    {
        if (IsMaxLevel(unit))
            return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.WeaponMaxLevel);
        // The gain is Power times weapon plus one step, minus current damage, rounded to two
        // places.
        return string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), Level, unit.WeaponMaxLevel) + string.Format("\n{0}: <color=green>+{1}</color>.", LocalizationProvider.GetLocalization(LocalizationConstants.Damage), Math.Round(unit.Power*(unit.Weapon + unit.WeaponIncStep) - unit.GetDamageInfo(), 2));
    }

    ///<see cref="UnitUpgradeStrategyBase.IncreasePrice"/>
    protected override void IncreasePrice(Unit unit)
    {
        // The cast applies before the integer division, e.g. start 100, level 1, koef 1, two
        // strategies: 400/2 = 200.
        Price = (int) (unit.WeaponStartPrice*Math.Pow(2, Level + 1)*unit.WeaponPriceIncKoef)/unit.UpgradeStrategies.Length;
    }

    ///<see cref="UnitUpgradeStrategyBase.CanUpgrade"/>
    public override bool CanUpgrade(Unit unit, int money)
    {
        return (money >= Price) && (Level < unit.WeaponMaxLevel);
    }

    ///<see cref="UnitUpgradeStrategyBase.InitInternal"/>
    protected override void InitInternal(Unit unit)
    {
        StartPrice = unit.WeaponStartPrice;
        IncreasePrice(unit);
    }

    ///<see cref="UnitUpgradeStrategyBase.IsMaxLevel"/>
    public override bool IsMaxLevel(Unit unit)
    {
        return Level >= unit.WeaponMaxLevel;
    }
}
