/*
 * Builds and runs the upgrade screen for one unit: portrait, localized name, a rich-text stats
 * block, and either an unlock offer or a scrolling list of upgrade rows, one per entry in
 * Unit.UpgradeStrategies. SetUnit and UnitPrefab must be assigned before InitPannels, because
 * every step reads Unit. Each row's UpgradeStrategyButton gets callbacks into this panel, so after
 * an upgrade a new Unit is pushed into both the row and this panel and both texts are redrawn.
 * Escape or the close button switches the menu state back and starts the hide animation, while
 * DestroyPanel removes the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Upgrade
{
    public class UpgradePanel : MonoBehaviour
    {
        /// <summary>
        /// Drives the show/hide animation through the integer parameter named by UpgradePanelState.
        /// </summary>
        private Animator _animator;
        private static readonly string UpgradePanelState = "UpgradePanelState";
        /// <summary>
        /// The "Content" object under "Viewport", which holds the instantiated upgrade rows and is
        /// resized to fit them.
        /// </summary>
        private Transform _countainer;
        private MenuSwithcer _menuSwithcer;
        private Text _unitParams;
        private Transform _unlockPanel;
        /// <summary>
        /// Rows created by FillUnitUpgrades; created in InitPannels, so InitPannels must run before
        /// any fill.
        /// </summary>
        private List<GameObject> _upgradePanels;
        private UpgradeSceneController _upgradeSceneController;
        public Action OpenPanelAction;
        public Unit Unit;
        public GameObject UnitPrefab;
        /// <summary>
        /// Upgrade prefab
        /// </summary>
        public GameObject UpgradeParamPanelPref;
        private Transform _panel;

        // Use this for initialization
        void Awake()
        {
            _animator = this.GetComponent<Animator>();
            // The panel starts its show animation as soon as it is instantiated.
            _animator.SetInteger(UpgradePanelState, (int) UpgradePanelActions.Show);
            _menuSwithcer = MenuSwithcer.GetInstance();

        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CloseUpgradePanel();
            }
        }


        /// <summary>
        /// Looks up child objects by name, so the prefab must contain "Image", "Text",
        /// "CloseButton", "Panel" and the nested names used below. UpdateUi runs only after
        /// _unitParams is assigned, since it writes to it.
        /// </summary>
        public void InitPannels()
        {
            var unitImage = GameObjectHelper.GetChildByName(this.transform, "Image").GetComponent<Image>();
            _unitParams = GameObjectHelper.GetChildByName(this.transform, "Text").GetComponent<Text>();
            unitImage.sprite = Unit.ButtonImage;
            var closeButtonTransform = GameObjectHelper.GetChildByName(this.transform, "CloseButton");
            var closeButton = closeButtonTransform.GetComponent<Button>();
            closeButton.onClick.AddListener(CloseUpgradePanel);
            UpdateUi();

            _upgradePanels = new List<GameObject>();

            _upgradeSceneController = UpgradeSceneController.GetInstance();
            _panel = GameObjectHelper.GetChildByName(this.transform, "Panel");
            _unlockPanel = GameObjectHelper.GetChildByName(_panel, "UnlockPanel");
            _countainer = GameObjectHelper.GetChildByName(GameObjectHelper.GetChildByName(_panel, "Viewport"), "Content");
            var nameText = GameObjectHelper.GetChildByName(_panel, "UnitNameText").GetComponent<Text>();
            nameText.text = LocalizationProvider.GetLocalization(Unit.DisplayName);
            // A locked unit gets the unlock offer and returns early without building rows; rows
            // are built later by UnlockUnitClick after a successful purchase.
            var isUnlocked = Repository.Repository.IsUnitUnlocked(Unit.Name);

            if (isUnlocked)
            {
                HideUnlockPanel();
            }
            else
            {
                var unlockPriceText =
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockPriceText").GetComponent<Text>();

                unlockPriceText.text = Unit.UnlockPrice.ToString();

                var unlockLevelText =
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockLevelText").GetComponent<Text>();

                unlockLevelText.text = Unit.StartLevel.ToString();

                var unlockButton =
                    GameObjectHelper.GetChildByName(_unlockPanel, "UnlockButton").GetComponent<Button>();

                unlockButton.onClick.AddListener(UnlockUnitClick);

                // The unlock button is enabled only when the player's best level is at least
                // StartLevel - 1; for example StartLevel 5 needs a max level of 4 or more.
                var isLevelOk = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) >= Unit.StartLevel - 1;
                unlockButton.interactable = isLevelOk;

                return;
            }

            FillUnitUpgrades();
        }

        /// <summary>
        /// Stacks rows downward with a gap of 5% of the row height. With row height 100 and three
        /// strategies, rows sit at y = -5, -110 and -215, and the container height becomes 105 * 3
        /// + 5 = 320.
        /// </summary>
        private void FillUnitUpgrades()
        {
            var strategies = Unit.UpgradeStrategies;
            var height = UpgradeParamPanelPref.GetComponent<RectTransform>().rect.height;
            var spacing = 0.05F;
            var offset = -height * spacing;

            var heightWithSpacing = height + height * spacing;
            var currentPosition = new Vector2(0, offset);
            var containerRectTransform = _countainer.GetComponent<RectTransform>();
            containerRectTransform.sizeDelta =
                new Vector2(containerRectTransform.sizeDelta.x, heightWithSpacing * strategies.Length + height * spacing);

            foreach (var strategy in strategies)
            {

                var upgradeLevel = Repository.Repository.GetUpgradeUnitLevel(Unit.Name, strategy.Name);

                // Each strategy is initialised with its saved level for this unit before its row
                // reads it.
                strategy.Init(upgradeLevel, Unit);
                var upgradePanel = Instantiate(UpgradeParamPanelPref, currentPosition, new Quaternion());
                
                // Passing false keeps the position given to Instantiate as the row's local offset
                // inside the container.
                upgradePanel.transform.SetParent(_countainer, false);

                _upgradePanels.Add(upgradePanel);

               var panelItemModel = GetUpgradePanelItemModel(upgradePanel);

                InitUpgradePanelItem(upgradePanel, panelItemModel, strategy, Unit);

                offset -= heightWithSpacing;
                currentPosition.y = offset;
            }

            _upgradeSceneController.UpdateMoney();

        }

        /// <summary>
        /// Shows the stats only when the same level rule as the unlock button passes; otherwise the
        /// text is cleared.
        /// </summary>
        private void UpdateUi()
        {
            _unitParams.supportRichText = true;

            var isLevelOk = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) >= Unit.StartLevel - 1;

            if (isLevelOk)
            {
                _unitParams.text = GetUnitParamsDescription();
            }
            else
            {
                _unitParams.text = string.Empty;
            }
        }

        /// <summary>
        /// Builds rich text with green values rounded to two decimals. Healers show one healing
        /// line, and other units show damage scaled by MeatDamageKoef and ArmorDamageKoef. The
        /// regeneration line is left out when it is zero, and cooldown is divided by
        /// GameScope.TimeScale.
        /// </summary>
        private string GetUnitParamsDescription()
        {
            return
                string.Format("{0}: <color=green>" + Math.Round(Unit.Health, 2) +
                              "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Health)) +

                string.Format("{0}: <color=green>" + (Unit.Armor == 0 ? "0" : Math.Round(Unit.Armor, 2).ToString()) +
                              "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Armor)) +

                (Unit is Healer
                    ? LocalizationProvider.GetLocalization(LocalizationConstants.Healing) + ": <color=green>" + Math.Round(Unit.GetDamageInfo(), 2) + "</color>\n"
                    : LocalizationProvider.GetLocalization(LocalizationConstants.DamageMeat) + ": <color=green>" +
                      Math.Round(Unit.GetDamageInfo()*Unit.MeatDamageKoef, 2) + "</color>\n" +
                      LocalizationProvider.GetLocalization(LocalizationConstants.DamageArmor) + ": <color=green>" +
                      Math.Round(Unit.GetDamageInfo()*Unit.ArmorDamageKoef, 2) + "</color>\n") +

                string.Format("{0}: <color=green>" +
                              Math.Round(Unit.GetAttackSpeed(), 2) + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Hit_min)) +

                ((Unit.Regeneration == 0)
                    ? string.Empty
                    : LocalizationProvider.GetLocalization(LocalizationConstants.Regeneration) + ": <color=green>" +
                      Math.Round(Unit.Regeneration, 2) + "</color>\n") +

                string.Format("\nCooldown: <color=teal>" + Math.Round(Unit.CooldownTime/GameScope.TimeScale, 2) +
                              "</color>\n") +

                string.Format("{0}: <color=teal>" + Unit.Price + "</color>\n", LocalizationProvider.GetLocalization(LocalizationConstants.Price));
        }

        private void HideUnlockPanel()
        {
            _unlockPanel.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlocks only when the unit's race has enough money, deducting UnlockPrice, saving,
        /// refreshing the money label and then building the rows; otherwise the market opens
        /// instead.
        /// </summary>
        private void UnlockUnitClick()
        {
            var monety = _upgradeSceneController.GetMonety(Unit.Race);
            if (monety >= Unit.UnlockPrice)
            {
                Repository.Repository.SaveMoney(Unit.Race, monety - Unit.UnlockPrice);
                Repository.Repository.SaveUpgrade(Unit);
                _upgradeSceneController.UpdateMoney();
                HideUnlockPanel();
                FillUnitUpgrades();
            }
            else
            {
                _upgradeSceneController.ShowMarket();
            }
        }

        /// <summary>
        /// Hide upgrade panel
        /// </summary>
        private void CloseUpgradePanel()
        {
            // The menu state is switched back before the hide animation starts.
            _menuSwithcer.SwitchStateToUpgradePage();
            _animator.SetInteger(UpgradePanelState, (int) UpgradePanelActions.Hide);
        }

        public void DestroyPanel()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// Connects a row to its strategy and unit, then gives its button the prefab, the strategy
        /// and callbacks for refreshing both the row and this main panel.
        /// </summary>
        private void InitUpgradePanelItem(GameObject upgradePanel, UpgradePanelItemModel upgradePanelItemModel,
            UnitUpgradeStrategyBase unitUpgradeStrategy, Unit unit)
        {

            upgradePanelItemModel.UnitUpgradeStrategy = unitUpgradeStrategy;
            upgradePanelItemModel.SetUnit(unit);
            upgradePanelItemModel.UpdateUi();

            var button = GameObjectHelper.GetChildByName(upgradePanel, "UpgradeButton").GetComponent<UpgradeStrategyButton>();
            button.Unit = UnitPrefab;
            button.Strategy = unitUpgradeStrategy;
            button.SetUnitAction = upgradePanelItemModel.SetUnit;
            button.UpdateUiAction = upgradePanelItemModel.UpdateUi;

            button.SetUnitForMainPanelAction = SetUnit;
            button.UpdateMainPanelUiAction = UpdateUi;
        }

        private UpgradePanelItemModel GetUpgradePanelItemModel(GameObject upgradePanel)
        {
            return upgradePanel.GetComponent<UpgradePanelItemModel>();
        }

        /// <summary>
        /// Replaces the shown unit; called before InitPannels and again by row buttons after each
        /// upgrade.
        /// </summary>
        public void SetUnit(Unit unit)
        {
            Unit = unit;
        }
    }
}
