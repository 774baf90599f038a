/*
 * Names the two actions, Show and Hide, for upgrade panels.
 */
namespace Assets.Scripts.UI.Upgrade
{
    public enum UpgradePanelActions
    {
        Show,
        Hide
    }
}
