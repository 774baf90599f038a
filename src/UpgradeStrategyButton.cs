/*
 * Button on an upgrade row that applies its strategy to the selected unit and then refreshes the
 * row and the main upgrade panel. The Unit prefab, Strategy and the four callbacks are assigned by
 * UpgradePanel before any click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameObjects;


public class UpgradeStrategyButton : MonoBehaviour
{
    private UpgradeSceneController _upgradeSceneController;
    private UpgradePanelItemModel _upgradePanelItemModel;
    public Action UpdateMainPanelUiAction;
    public Action<Unit> SetUnitForMainPanelAction;
    public Action<Unit> SetUnitAction;
    public Action UpdateUiAction;
    public Action UpdateUI;
    public GameObject Unit;

    public UnitUpgradeStrategyBase Strategy { get; set; }

    public void Start()
    {   
        _upgradeSceneController = UpgradeSceneController.GetInstance();  
        var button = transform.GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);  
        _upgradePanelItemModel = transform.parent.GetComponent<UpgradePanelItemModel>();
 
    }

    public void OnButtonClick()
    {
        // After the upgrade, a new Unit is built from the prefab and handed to both the main panel
        // and the row before either redraws, so both show that new instance.
        _upgradeSceneController.ExecuteUpgrade(Strategy);
        var repositoryUnit = UnitCreator.CreateUnitForUpgradePanel(Unit);
        SetUnitForMainPanelAction(repositoryUnit);
        SetUnitAction(repositoryUnit);
               
        UpdateMainPanelUiAction();
        UpdateUiAction();
    }
}
