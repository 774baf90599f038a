/*
 * Names eight main menu pages and panels, MainPage valued zero.
 */
using UnityEngine;

internal enum MainMenuState
{
    MainPage,
    UpgradePage,
    UpgradePanel,
    SettingsMenu,
    InAppMenu,
    History,
    EnemyInfo,
    MoreGames
}
