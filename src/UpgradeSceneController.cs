/*
 * Scene-level coordinator for upgrades: refreshes the money label, opens the in-app market,
 * applies unit upgrades and reads each race's money.
 */
using UnityEngine;
using Assets.Scripts.Repository;
using UnityEngine.UI;

public class UpgradeSceneController : MonoBehaviour
{

    public Text MoneyText;
    public Unit SelectedUnit;
    public Canvas Canvas;
    private Menu _menu;

    #region Unity Methods

    void Awake()
    {
        _menu = GameObject.FindGameObjectWithTag("Menu").GetComponent<Menu>();
    }
    // Use this for initialization
	void Start () {
	
	}

    #endregion 
  

    public void UpdateMoney()
    {
        var moneyController = MoneyText.GetComponent<MoneyController>();
        moneyController.UpdateMoney();
    }

    public static  UpgradeSceneController GetInstance()
    {
        // Found by the "GameScope" tag each call, so exactly one such tagged object must carry
        // this component.
        return GameObject.FindGameObjectWithTag("GameScope").GetComponent<UpgradeSceneController>();
    }

    public void ShowMarket()
    {
        _menu.OpenInApp();
    }

    /// <summary>
    /// Upgrade current unit and update money 
    /// </summary>
    /// <param name="strategy"></param>
    public void ExecuteUpgrade(UnitUpgradeStrategyBase strategy)
    {
        // SelectedUnit must be set first (UpgradeUnitButton does this). If the upgrade is allowed,
        // the strategy price is deducted, the upgrade is applied and the unit is saved; otherwise
        // the market opens and nothing is saved.
        var monety = GetMonety(SelectedUnit.Race);

        var canUpgrade = strategy.CanUpgrade(SelectedUnit, monety);

        if (canUpgrade)
        {
            Repository.SaveMoney(SelectedUnit.Race, monety - strategy.Price);
            strategy.Upgrade(SelectedUnit);
            UpdateMoney();
        }
        else
        {
            ShowMarket();
            return;
        }

        Repository.SaveUpgrade(SelectedUnit);
    }

    public int GetMonety(Race race)
    {
        // People use the good money store; every other race uses the bad one.
        return race == Race.People
                ? Repository.GetMoneyGood()
                : Repository.GetMoneyBad();
    }
}
