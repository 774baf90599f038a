/*
 * Spawn button for one player unit type. Start reads whether the unit is unlocked and prepares its
 * pool. It also reads the cooldown and clip size, adjusted by stored upgrade levels when the unit
 * has those strategies; a locked unit gets a disabled, blank button. The inherited cooldown
 * refills Clip, and LateUpdate enables the button only when the score covers the price and Clip is
 * positive. CreateUnit spends score and one Clip to move a unit from the pool into
 * GameScope.PlayerUnits.
 */
using Assets.Scripts.GameObjects;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class CreateUnitButton : CooldownButton
	{
		public GameObject Unit;
		public int Index;
		public int DebugCount;

		private GameScope _gameScope;

		private UnitCreator _unitCreator;
		/// <summary>
		/// Holds the last Clip shown in the count text, so the text is rewritten only when Clip
		/// changes.
		/// </summary>
		private int _clipPreviousUpdate;
		private int _price;
		private Text _textPrice;
		private Text _textCount;
		
		private Vector3 _playerStartPoint;

		public CreateUnitButton() { }

		void Start()
		{
			this.InitImage();
			_textPrice = GetComponentByName<Text>("TextPrice");
			_textCount = GetComponentByName<Text>("TextCount");

			_gameScope = GameScope.GetInstance();
			_playerStartPoint = _gameScope.GetPlayerStartPoint();

			_unitCreator = new UnitCreator();

			var unit = this.Unit.GetComponent<Unit>();

			var cooldownUpgradeStrategy = unit.UpgradeStrategies.OfType<CooldownUpgradeStrategy>().FirstOrDefault();
			var createQueueUpgradeStrategy = unit.UpgradeStrategies.OfType<CreateQueueUpgradeStrategy>().FirstOrDefault();
			
			_isEffectUnlocked = Repository.Repository.IsUnitUnlocked(unit.Name);

			if (_isEffectUnlocked || _gameScope.IsTestMode)
			{
				_gameScope.ObjectPooler.InitPlayerUnit(this.Unit, this.Index);

				_cooldownTime = cooldownUpgradeStrategy == null ? unit.CooldownTime : CooldownUpgradeStrategy.Calculate(unit.CooldownTime, Repository.Repository.GetUpgradeUnitLevel(unit.Name, cooldownUpgradeStrategy.Name), unit.CooldownIncStep);
				_clipSize = createQueueUpgradeStrategy == null ? unit.ClipSize : CreateQueueUpgradeStrategy.Calculate(unit.ClipSize, Repository.Repository.GetUpgradeUnitLevel(unit.Name, createQueueUpgradeStrategy.Name), createQueueUpgradeStrategy.Increase);
				_textPrice.text = unit.Price.ToString();
				_price = unit.Price;
				StartCooldown();
			}
			else
			{
				Button.interactable = false;
				_image.fillAmount = StartCooldownValue;
				_textCount.text = string.Empty;
				_textPrice.text = string.Empty;
			}
			
			// Takes DebugCount units from the pool right away, with no price paid and no Clip
			// spent.
			for (int i = 0; i < DebugCount; i++)
			{
				var playerUnit = _gameScope.ObjectPooler.DequeuePlayerUnit(Index, Unit);
				_gameScope.PlayerUnits.Add(playerUnit);
			}
		}

		private void LateUpdate()
		{
			if (!_isEffectUnlocked &&
				!_gameScope.IsTestMode)
				return;

			// && binds tighter than ||, so in test mode the button is enabled whatever the score
			// and Clip are.
			if (_price <= _gameScope.GetScore() &&
				!Button.interactable &&
				Clip > 0 || _gameScope.IsTestMode)
			{
				Button.interactable = true;
			}

			if (_price > _gameScope.GetScore() || Clip <= 0)
			{
				if (Button.interactable && !_gameScope.IsTestMode)
				{
					Button.interactable = false;
				}
			}

			if (!_gameScope.IsGameCanPlay)
				return;

			if (Clip != _clipPreviousUpdate)
			{
				_textCount.text = Clip.ToString();
				_clipPreviousUpdate = Clip;
			}
		}

		public void CreateUnit()
		{
			
			// Outside test mode this needs a charge, no pause and enough score; test mode skips
			// all three checks.
			if ((Clip > 0 && !_gameScope.GamePause) ||
				 _gameScope.IsTestMode)
			{
				if (_price <= _gameScope.GetScore() ||
					_gameScope.IsTestMode)
				{
					_gameScope.IncScore(-_price);

					var playerUnit = _gameScope.ObjectPooler.DequeuePlayerUnit(Index, Unit);

					_gameScope.PlayerUnits.Add(playerUnit);
					
					// A full clip had its fill pinned, so the cooldown must restart before the
					// first charge is spent.
					if (Clip == _clipSize)
						StartCooldown();
					Clip--;
				}
			}
		}
	}
}
