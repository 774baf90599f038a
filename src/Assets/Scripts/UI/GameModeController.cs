/*
 * Switches the player's army order. Attack and Retreat set GameScope.GameMode, hide and remove the
 * flag, drop a hold position still waiting for its flag, and toggle their two buttons. HoldPosition
 * disables its own button and waits for the player to place the flag on the field, where the units
 * then hold.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class GameModeController : MonoBehaviour
	{
		GameScope _gameScope;

		public Button ButtonRetreat;
		public Button ButtonHoldPosition;
		public Button ButtonAttack;

		void Start()
		{
			_gameScope = GameScope.GetInstance();
		}

		public void SetGameModeAttack()
		{
			_gameScope.GameMode = GameMode.Attack;
			_gameScope.Flag.SetActive(false);
			ButtonAttack.interactable = false;
			ButtonRetreat.interactable = true;
			_gameScope.RemoveFlag();
			CancelHoldPosition();
		}

		public void SetGameModeHoldPosition()
		{
			var viewDrag = Camera.main.GetComponent<ViewDrag>();
			viewDrag.AreaSelector = _gameScope.FlagPrefab;
			viewDrag.FieldSize = 1;
			viewDrag.AreaEffectAction = x =>
			{
				_gameScope.Flag.transform.position = new Vector3(x, _gameScope.Flag.transform.position.y);
				_gameScope.Flag.SetActive(true);
				_gameScope.HoldPositionPoint = new NullableFloat(x);
				_gameScope.GameMode = GameMode.HoldPosition;
			};
			_gameScope.WaiteFlag = true;
			ButtonAttack.interactable = true;
			ButtonRetreat.interactable = true;
			ButtonHoldPosition.interactable = false;
		}

		private void CancelHoldPosition()
		{
			var viewDrag = Camera.main.GetComponent<ViewDrag>();
			if (_gameScope.WaiteFlag && viewDrag.AreaSelector == _gameScope.FlagPrefab)
			{
				viewDrag.DestroyAreaSelector();
			}
		}

		public void SetGameModeRetreat()
		{
			_gameScope.GameMode = GameMode.Retreat;
			_gameScope.Flag.SetActive(false);
			ButtonAttack.interactable = true;
			ButtonRetreat.interactable = false;
			_gameScope.RemoveFlag();
			CancelHoldPosition();
		}
	}
}
