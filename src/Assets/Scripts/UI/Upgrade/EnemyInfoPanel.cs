/*
 * Scrollable list of enemy units for the player's highest open level on the selected side. Start
 * wires up the close button and asks Probability2EnemyCreateStaregy how many unit types that level
 * uses. It then sizes the Content area and stacks one info panel per unit, each given its own copy
 * of the unit from UnitRepository. Escape or the close button tells MenuSwithcer the panel is
 * closing and sets the animator state to 1.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Upgrade
{
	public class EnemyInfoPanel : MonoBehaviour
	{
		private Animator _animator;
		private Transform _countainer;
		private MenuSwithcer _menuSwithcer;
		private static readonly string UpgradePanelState = "UpgradePanelState";

		public Action OpenPanelAction;

		public GameObject UnitInfoPanelPref;
		public LevelRepository LevelRepository;
		public UnitRepository UnitRepository;

		private List<GameObject> _unitInfoPanels;

		void Awake()
		{
			_animator = GetComponent<Animator>();
			this._animator.SetInteger(EnemyInfoPanel.UpgradePanelState, 0);
			_menuSwithcer = MenuSwithcer.GetInstance();
		}

		void Start()
		{
			InitPannels();
		}
		
		void Update () 
		{
			if(Input.GetKeyDown(KeyCode.Escape))
				CloseUpgradePanel();
		}

		public void InitPannels()
		{
			var closeButtonTransform = GameObjectHelper.GetChildByName(this.transform, "CloseButton");
			var closeButton = closeButtonTransform.GetComponent<Button>();
			closeButton.onClick.AddListener(CloseUpgradePanel);

			_unitInfoPanels = new List<GameObject>();

			var panelTransform = GameObjectHelper.GetChildByName(this.transform, "Panel");
			var viewportTransform = GameObjectHelper.GetChildByName(panelTransform, "Viewport");
			_countainer = GameObjectHelper.GetChildByName(viewportTransform, "Content");

			var level = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);
			var levelScript = this.LevelRepository.Levels[level].GetComponent<Level>();
			var unitsInfo = Probability2EnemyCreateStaregy.InitUnitCountInLevel(level, levelScript, this.UnitRepository.UnitLevelsDistribution);
			var unitCountInLevel = unitsInfo.UnitCountInLevel;

			var panelHeight = UnitInfoPanelPref.GetComponent<RectTransform>().rect.height;

			// Panels are spaced by their height plus 5%; for example, a height of 100 gives deltaY
			// 105 and a first top at -5.
			var indentPercent = 0.05f;
			var deltaY = panelHeight * (1 + indentPercent);
			var indent = -panelHeight * indentPercent;

			var screenVector = new Vector2(0, indent);

			var contentTransform = this._countainer.GetComponent<RectTransform>();
			// The content height covers n panels plus one top gap; for example, 3 panels of height
			// 100 give 105 * 3 + 5 = 320.
			contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, deltaY * unitCountInLevel + panelHeight * indentPercent);

			for (int i = 0; i < unitCountInLevel; i++)
			{
				var unitInfoObject = GameObject.Instantiate(UnitInfoPanelPref, screenVector, new Quaternion());
				unitInfoObject.transform.SetParent(_countainer, false);
				_unitInfoPanels.Add(unitInfoObject);
				// Shows the first unitCountInLevel entries of UnitRepository.Units, one per index,
				// each instantiated so the info model gets its own Unit object, destroyed once its card is filled.
				var unit = GameObject.Instantiate(UnitRepository.Units[i]).GetComponent<Unit>();
				InitUpgradePanelItem(GetUnitInfoModel(unitInfoObject), unit);
				Destroy(unit.gameObject);

				indent -= deltaY;
				// Each next panel sits one deltaY lower: -5, -110, -215 for a height of 100.
				screenVector.y = indent;
			}
		}

		private void CloseUpgradePanel()
		{
			_menuSwithcer.CloseEnemyInfo();
			_animator.SetInteger(EnemyInfoPanel.UpgradePanelState, 1);
		}

		public void DestroyPanel()
		{
			Destroy(transform.gameObject);
		}

		private void InitUpgradePanelItem(UnitInfoModel unitInfoModel, Unit unit)
		{
			unitInfoModel.SetUnit(unit);
			unitInfoModel.UpdateUi(unit);
		}

		private UnitInfoModel GetUnitInfoModel(GameObject unitInfoPanel)
		{
			return unitInfoPanel.GetComponent<UnitInfoModel>();
		}
	}
}
