/*
 * Upgrade for the village's health, kept as a level in the repository. The value grows by 30% per
 * level from StaticParams.VillageStartHealth, and InitCurrentValue applies it to the player's main
 * unit. Price doubles per level, and Upgrade charges the stored money before saving the next
 * level.
 */
using System;
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;

public class VillageHealthUpgradeStrategy : CommonUpgradeStrategyBase
{

  public VillageHealthUpgradeStrategy()
  {
  }

  public override void InitCurrentValue()
  {
    // This must run after a level change for the main unit to get the new maximum.
    GameScope.GetPlayerMainUnit().SetMaxHealth(GetCurrentValue());
  }

  public override float GetCurrentValue()
  {
    var level = GetCurrentLevel();

    return GetVillageHealth(StaticParams.VillageStartHealth, level);
  }

  private static float GetVillageHealth(float health, int level)
  {
    // Compounds 1.3 per level: 100 at level 2 gives 169; level 0 or below leaves the start value
    // unchanged.
    for (var counter = 1; counter <= level; counter++)
    {
      health *= 1.3f;
    }
    return health;
  }

  public override float GetNextValue()
  {
    var nextLevel = GetCurrentLevel() + 1;
    return GetVillageHealth(StaticParams.VillageStartHealth, nextLevel);
  }

  public override int GetUpgradePrice()
  {
    var level = GetCurrentLevel();
    // Start 30 gives 20 at level 0 and 40 at level 1; the cast truncates.
    return (int)(StartPrice * Math.Pow(2, level + 1) / 3);
  }

  public override int GetCurrentLevel()
  {
    return Repository.GetVillageHealthLevel();
  }

  public override int GetAttackCount(int? level = null)
  {
    throw new NotImplementedException();
  }

  public override bool IsNotMaxLevel()
  {
    var level = GetCurrentLevel();
    return level < MaxLevel;
  }

  public override void Upgrade()
  {
    // The price is read before the level is saved, so it matches the current level.
    var price = GetUpgradePrice();
    Repository.SaveMoney(StaticParams.SelectedSide, Repository.GetMoney() - price);
    Repository.SaveVillageHealthLevel(GetCurrentLevel() + 1);
  }

  public override string GetDescription()
  {
    var level = GetCurrentLevel();
    var currentValue = GetVillageHealth(StaticParams.VillageStartHealth, level);
    // At max level only the current health is shown.
    if (GetCurrentLevel() == MaxLevel)
      return string.Format(LocalizationProvider.GetLocalization(MaxLevelDescription),
        MenuHelper.GetColorText(currentValue));

    // The green delta is the next-level gain: from level 1 to 2 with start 100 it is 169 - 130 =
    // 39.
    var nextValue = GetVillageHealth(StaticParams.VillageStartHealth, level + 1);
    return string.Format(LocalizationProvider.GetLocalization(Description), MenuHelper.GetColorText(currentValue),
      MenuHelper.GetGreenText(nextValue - currentValue, "+"));
  }
}
