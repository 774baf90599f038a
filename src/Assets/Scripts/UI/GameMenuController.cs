/*
 * In-battle pause menu. Escape or ShowGameMenu pauses the game and adds one menu panel to the
 * Canvas found by its "Canvas" tag. The panel is stored in GameScope.GameMenuPanel, so no second
 * one opens while it exists, and nothing opens once the game has ended. RestartBattle and MainMenu
 * stop play, reset game speed and start the screen fader with the matching MenuHelper action.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class GameMenuController : MonoBehaviour
	{
		public GameObject GameMenuPanel;
		public GameObject SettingsPanel;

		private Canvas _canvas;
		private GameScope _gameScope;
		Animator _animator;
		ScreenFader _screenFader;

		const string State = "State";

		void Awake()
		{
			_gameScope = GameScope.GetInstance();
			_canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
			_animator = GetComponent<Animator>();
			_screenFader = _gameScope.GetComponent<ScreenFader>();
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
				if (_gameScope.GameMenuPanel == null)
					ShowGameMenu();
		}

		public void HideGameMenu()
		{
			_animator.SetInteger(State, 1);
		}

		public void ShowGameMenu()
		{
			if (_gameScope.IsGameEnded())
				return;

			if (_gameScope.GameMenuPanel == null)
			{
				_gameScope.PauseGame();
				_gameScope.GameMenuPanel = GameObject.Instantiate(this.GameMenuPanel);
				_gameScope.GameMenuPanel.transform.SetParent(_canvas.transform, false);
			}
		}

		public void OpenSettings()
		{
			var settingsPanel = GameObject.Instantiate(this.SettingsPanel);
			settingsPanel.transform.SetParent(_canvas.transform, false);
		}

		public void DestroyThis()
		{
			_gameScope.FirstGameSpeed();
			Destroy(transform.gameObject);
		}

		public void GamePause()
		{
			_gameScope.PauseGame();
		}

		public void RestartBattle()
		{
			_gameScope.IsGameCanPlay = false;
			_gameScope.FirstGameSpeed();
			// Same sequence as MainMenu; only the fader action differs.
			_screenFader.fadeState = ScreenFader.FadeState.In;
			_screenFader.enableAfterFinish = true;
			_screenFader.Action = MenuHelper.StartBattle;
			_screenFader.enabled = true;
		}

		public void MainMenu()
		{
			_gameScope.IsGameCanPlay = false;
			_gameScope.FirstGameSpeed();
			_screenFader.fadeState = ScreenFader.FadeState.In;
			_screenFader.enableAfterFinish = true;
			_screenFader.Action = MenuHelper.MainMenu;
			_screenFader.enabled = true;
		}
	}
}
