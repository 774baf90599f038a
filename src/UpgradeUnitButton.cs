/*
 * Opens the upgrade panel for one unit prefab and shows that prefab's button image on this button.
 */
using UnityEngine;
using Assets.Scripts.GameObjects;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Upgrade;
using UnityEngine.UI;

public class UpgradeUnitButton : MonoBehaviour
{
    public GameObject Unit;
    public GameObject UpgradePanel;
    private MenuSwithcer _menuSwithcer;
    private UpgradeSceneController _upgradeSceneController;

    void Awake()
    {
        _menuSwithcer = MenuSwithcer.GetInstance();
    }
	// Use this for initialization
	void Start ()
	{
        //set unit button image
	    var unit = Unit.GetComponent<Unit>();
	    var button = transform.gameObject.GetComponent<Image>();
	    button.overrideSprite = unit.ButtonImage;

        //upgrade panel
	    _upgradeSceneController = UpgradeSceneController.GetInstance();
	}
	
    /// <summary>
    /// Create new panel for upgrade
    /// </summary>
    public void ShowUpgradePanel()
    {
        // Does nothing when the menu switcher does not allow the upgrade-panel state.
        if (_menuSwithcer.CanSwitchStateToUpgradePanel())
        {
            _menuSwithcer.SwitchStateToUpgradePanel();

            //create upgrade panel instance
            var upgradePanelInstance = Instantiate(UpgradePanel);

            //find canvas
            upgradePanelInstance.transform.SetParent(_upgradeSceneController.Canvas.transform, false);  

            //init upgrade panel
            var upgradePanel = upgradePanelInstance.GetComponent<Assets.Scripts.UI.Upgrade.UpgradePanel>();
            // The unit, prefab and SelectedUnit are assigned before InitPannels, which reads them;
            // ExecuteUpgrade later works on SelectedUnit.
            var repositoryUnit = UnitCreator.CreateUnitForUpgradePanel(Unit);
            upgradePanel.SetUnit(repositoryUnit);
            upgradePanel.UnitPrefab = Unit;
            _upgradeSceneController.SelectedUnit = repositoryUnit;
            upgradePanel.OpenPanelAction = ShowUpgradePanel;
            upgradePanel.InitPannels();
        }
    }
}
