/*
 * Fills one upgrade row from its unit upgrade strategy and the unit given to SetUnit. SetUnit must
 * be called before UpdateUi, because the parameter text and the max-level check both take that
 * unit.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradePanelItemModel : MonoBehaviour
{
    public Image Image;
    public Text Name;
    public Text Description;
    public Text Params;
    public Text Price;
    public UnitUpgradeStrategyBase UnitUpgradeStrategy;
    public Button UpgradeButton;
    public Image MoneyIcon;

    private Unit _unit;

    /// <summary>
    /// At the maximum level the price is blanked, the button disabled and the money icon hidden;
    /// the other branch sets only the price text.
    /// </summary>
    public void UpdateUi()
    {
        Image.overrideSprite = UnitUpgradeStrategy.Image;
        Name.text = Assets.Scripts.UI.LocalizationProvider.GetLocalization(UnitUpgradeStrategy.Name);
        Description.text = Assets.Scripts.UI.LocalizationProvider.GetLocalization(UnitUpgradeStrategy.Description);
        Params.supportRichText = true;
        Params.text = UnitUpgradeStrategy.GetPatamsValue(_unit);

        if (!UnitUpgradeStrategy.IsMaxLevel(_unit))
        {
            Price.text = UnitUpgradeStrategy.Price.ToString();
        }
        else
        {
            Price.text = string.Empty;
            UpgradeButton.interactable = false;
            MoneyIcon.transform.gameObject.SetActive(false);
        }
    }

    public void SetUnit(Unit unit)
    {
        _unit = unit;
    }
}
