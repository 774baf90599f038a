/// <summary>
/// Show and Hide states for a common upgrade panel.
/// </summary>
public enum CommonUpgradePanelState
{
    Show,
    Hide
}
