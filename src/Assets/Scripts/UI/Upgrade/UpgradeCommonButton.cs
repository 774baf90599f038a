/*
 * Makes an upgrade scene button open an upgrade detail panel. Start takes the
 * CommonUpgradeStrategyBase on the same object for the icon and wires the click. A click, if
 * MenuSwithcer allows it, copies the panel prefab under the scene canvas and finds its parts by
 * child name, so the prefab must keep children named Price, ParamsValue, UpgradeIcon, UpgradeName,
 * UpgradeDescription, CloseButton and UpgradeButton. Buying goes through the strategy, after which
 * the texts, level, price and the scene's money are redrawn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Upgrade
{
    public class UpgradeCommonButton : MonoBehaviour
    {
        public GameObject UpgradePanel;
        private UpgradeSceneController _upgradeSceneController;
        private CommonUpgradeStrategyBase _upgradeStrategy;
        /// <summary>
        /// _price and _paramsValue point into the most recently opened panel and are what
        /// UpdateLevelAndPrice writes to.
        /// </summary>
        private Transform _price;
        private Transform _paramsValue;
        private GameObject _upgradePanel;
        private UpgradeCommonPanelScript _upgradePanelScript;
        private MenuSwithcer _menuSwithcer;

        void Awake()
        {
            _menuSwithcer = MenuSwithcer.GetInstance();
        }

        void Start()
        {
            _upgradeStrategy = this.transform.GetComponent<CommonUpgradeStrategyBase>();
            this.transform.gameObject.GetComponent<Image>().overrideSprite = _upgradeStrategy.Image;
            _upgradeSceneController = UpgradeSceneController.GetInstance();
            this.transform.GetComponent<Button>().onClick.AddListener(ShowUpgradePanel);
        }

        /// <summary>
        /// Every such button polls Escape each frame; ClosePanel does nothing until this button has
        /// opened a panel.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ClosePanel();
            }
        }

        public void ShowUpgradePanel()
        {
            if (!_menuSwithcer.CanSwitchStateToUpgradePanel())
            {
                return;
            }
            _menuSwithcer.SwitchStateToUpgradePanel();
            _upgradePanel = Object.Instantiate(UpgradePanel, _upgradeSceneController.Canvas.transform, false);
            _upgradePanelScript = _upgradePanel.GetComponent<UpgradeCommonPanelScript>();
            _price = GameObjectHelper.GetChildByName(_upgradePanel, "Price");
            _paramsValue = GameObjectHelper.GetChildByName(_upgradePanel, "ParamsValue");

            GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeIcon")
                .GetComponent<Image>().overrideSprite = _upgradeStrategy.Image;

            UpdateTexts();

            GameObjectHelper.GetChildByName(_upgradePanel, "CloseButton")
                .GetComponent<Button>()
                .onClick.AddListener(ClosePanel);

            var curLevel = _upgradeStrategy.GetCurrentLevel();
            var upgradeButton = GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeButton");
            // The upgrade click is wired only if the level is below the maximum when the panel
            // opens; at the maximum the button is disabled instead.
            if (curLevel < _upgradeStrategy.MaxLevel)
            {
                upgradeButton
                    .GetComponent<Button>()
                    .onClick.AddListener(ExecuteUpgradeIfCan);
            }
            else
            {
                upgradeButton.GetComponent<Button>().interactable = false;
            }
            UpdateLevelAndPrice();
        }

        private void UpdateTexts()
        {
            GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeName")
                .GetComponent<Text>().text = LocalizationProvider.GetLocalization(_upgradeStrategy.Name);

            GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeDescription")
                .GetComponent<Text>().text = _upgradeStrategy.GetDescription();
        }

        /// <summary>
        /// Only asks the panel script to play its hide; the panel object is not destroyed here.
        /// </summary>
        private void ClosePanel()
        {
            if (_upgradePanelScript != null)
            {
                _upgradePanelScript.HidePanel();
            }
        }

        /// <summary>
        /// At the maximum the price is blanked. The level line fills the localized LevelOf template
        /// with the current and maximum levels, for example 2 and 5 into {0} and {1}.
        /// </summary>
        private void UpdateLevelAndPrice()
        {
            var curLevel = _upgradeStrategy.GetCurrentLevel();

            if (_upgradeStrategy.GetCurrentLevel() < _upgradeStrategy.MaxLevel)
            {
                _price.GetComponent<Text>().text = _upgradeStrategy.GetUpgradePrice().ToString();
            }
            else
            {
                _price.GetComponent<Text>().text = string.Empty;
            }

            _paramsValue.GetComponent<Text>().text = string.Format(LocalizationProvider.GetLocalization(LocalizationConstants.LevelOf), curLevel, _upgradeStrategy.MaxLevel);
        }

        /// <summary>
        /// Too little money opens the market and stops. Otherwise, below the maximum, the upgrade
        /// runs and the texts, level, price and scene money are redrawn, since buying changes all
        /// of them. Reaching the maximum here disables the upgrade button, as opening the panel at the
        /// maximum does.
        /// </summary>
        private void ExecuteUpgradeIfCan()
        {
            if (!_upgradeStrategy.IsEnoughMoney())
            {
                _upgradeSceneController.ShowMarket();
                return;
            }

            if (_upgradeStrategy.IsNotMaxLevel())
            {
                _upgradeStrategy.Upgrade();
                UpdateTexts();
                UpdateLevelAndPrice();
                _upgradeSceneController.UpdateMoney();
                if (!_upgradeStrategy.IsNotMaxLevel())
                {
                    GameObjectHelper.GetChildByName(_upgradePanel, "UpgradeButton").GetComponent<Button>().interactable = false;
                }
            }
        }
    }
}
