/*
 * End-of-battle panel. SetTexts fills in the victory or defeat title and the kill, perfect-victory
 * and level bonuses, with their sum as the total score. Close either opens the story panel over
 * the canvas or goes straight to SubMenu. SubMenu may show an ad, then fades the screen before
 * returning to the main menu.
 */
using Assets.Scripts;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class EndGamePanelController : MonoBehaviour
{
	public Text Text;
    public Text ScoreText;
    public Text KillBonusText;
	public Text PerfectVictoryText;
	public Text LevelBonusText;

	private bool _isVictory;

	GameScope _gameScope;
	Animator _animator;
	ScreenFader _screenFader;

	void Awake()
	{
		_gameScope = GameScope.GetInstance();
		_animator = GetComponent<Animator>();
		_screenFader = _gameScope.GetComponent<ScreenFader>();
	}

	public void SetTexts(bool isVictory, int killScore, int perfectVictory, int levelBonus, Race race)
    {
        _isVictory = isVictory;

		if (isVictory)
			this.Text.text = LocalizationProvider.GetLocalization(LocalizationConstants.Victory);
		else
			this.Text.text = LocalizationProvider.GetLocalization(LocalizationConstants.Defeat);
		
        this.KillBonusText.text = killScore.ToString();
		this.PerfectVictoryText.text = perfectVictory.ToString();
		this.LevelBonusText.text = levelBonus.ToString();
        // The total is the plain sum; for example, 120 + 50 + 30 shows 200.
        this.ScoreText.text = (killScore + perfectVictory + levelBonus).ToString();
    }

    public void Close()
	{
		if(_gameScope.NeedShowStory())
		{
			_animator.SetInteger("State", 1);
			var storyPanel = Instantiate(_gameScope.StoryPanel);
			storyPanel.transform.SetParent(_gameScope.Canvas.transform, false);
		}
		else
			this.SubMenu();
		
	}

	public void SubMenu()
	{
		if(_gameScope.NeedShowAds())
			Advertisement.Show();

		// Play stops and game speed is reset first, so nothing advances during the fade.
		_gameScope.IsGameCanPlay = false;
		_gameScope.FirstGameSpeed();
		// The fader fields are set before the fader is enabled, so it starts with this fade state
		// and this action.
		_screenFader.fadeState = ScreenFader.FadeState.In;
		_screenFader.enableAfterFinish = true;
		_screenFader.Action = MenuHelper.MainMenu;
		_screenFader.enabled = true;
	}

    public void RestartBattle()
	{
		MenuHelper.StartBattle();
	}

	public void DestroyThis()
	{
		_gameScope.FirstGameSpeed();
		Destroy(this.transform.gameObject);
	}

	public void GamePause()
	{
		_gameScope.PauseGame();
	}

}
