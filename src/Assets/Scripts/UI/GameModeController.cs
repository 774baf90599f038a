/*
 * Switches the player's army order. Attack and Retreat set GameScope.GameMode, hide and remove the
 * flag, and toggle their two buttons. HoldPosition only sets WaiteFlag and disables its own
 * button, leaving GameMode unchanged.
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
		}

		public void SetGameModeHoldPosition()
		{
			_gameScope.WaiteFlag = true;
			ButtonAttack.interactable = true;
			ButtonRetreat.interactable = true;
			ButtonHoldPosition.interactable = false;
		}

		public void SetGameModeRetreat()
		{
			_gameScope.GameMode = GameMode.Retreat;
			_gameScope.Flag.SetActive(false);
			ButtonAttack.interactable = true;
			ButtonRetreat.interactable = false;
			_gameScope.RemoveFlag();
		}
	}
}
