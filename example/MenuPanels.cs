// The prefabs of the panels the main menu opens, and the buttons of its upgrade page.
using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using UnityEngine;
using UnityEngine.UI;

public static class MenuPanels
{
    public static void UpgradePage(Transform page, GameAssets assets) { }

    public static GameObject History(GameAssets assets) => Engine.Prefab(Build.Ui("HistoryPanel", null));

    public static GameObject EnemyInfo(GameAssets assets) => Engine.Prefab(Build.Ui("EnemyInfoPanel", null));

    public static GameObject MoreGames() => Engine.Prefab(Build.Ui("MoreGamesPanel", null));

    public static GameObject InApp() => Engine.Prefab(Build.Ui("InAppPanel", null));
}
