/*
 * Runs the level-select menu: the chosen side and level live in StaticParams, the chosen level's
 * stats and perfect-finish mark come from the repository, and each side panel is a prefab copy
 * under Canvas, opened only when MenuSwithcer allows it. A battle starts through chained fader
 * callbacks: fade, show the loading panel, fade again and start the async load, reveal the
 * continue button when the load is ready, then fade and activate the scene.
 */
using Assets.Scripts;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// At most one of the two perfect marks is visible, and both are hidden for the side's newest
    /// level.
    /// </summary>
    public GameObject IsLevelPerfect;
    public GameObject IsLevelNotPerfect;
    public InputField LevelPointBySecInput;
    public InputField LevelFuncShiftInput;
    public InputField LevelFuncLengthtInput;
    public GameObject LevelUpButton;
    public GameObject LevelDownButton;
    public GameObject SettingsPanel;
    public GameObject HistoryPanel;
    public GameObject EnemyInfoPanel;
    public GameObject MoreGamesPanel;
    public GameObject InApp;
    public Canvas Canvas;
    public GameObject LoadingPanel;
    public GameObject ContinueButton;

    private AudioSource _audioSource;
    private ScreenFader _screenFader;
    private MenuSwithcer _menuSwithcer;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        UpdateMusicVolume();
        _screenFader = GetComponent<ScreenFader>();
        _menuSwithcer = MenuSwithcer.GetInstance();
    }

    public void UpdateMusicVolume()
    {
        _audioSource.volume = Repository.GetMusicVolume();
    }

    /// <summary>
    /// A null level, or one just below the side's maximum, jumps to the maximum. With a maximum of
    /// 5, level 4 becomes 5, both perfect marks hide, and the up button hides if 5 reaches
    /// StaticParams.MaxLevel.
    /// </summary>
    public void Start()
    {
        if (StaticParams.SelectedLevel == null
            || StaticParams.SelectedLevel == Repository.GetMaxLevel(StaticParams.SelectedSide) - 1)
        {
            StaticParams.SelectedLevel = Repository.GetMaxLevel(StaticParams.SelectedSide);
        }

        if (StaticParams.SelectedLevel != null
            && StaticParams.SelectedLevel < Repository.GetMaxLevel(StaticParams.SelectedSide))
        {
            SetIsLevelPerfect();
        }
        else
        {
            IsLevelPerfect.SetActive(false);
            IsLevelNotPerfect.SetActive(false);
        }

        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        SetLevelParams(levelInfo);

        if (StaticParams.SelectedLevel == 0)
        {
            LevelDownButton.SetActive(false);
        }

        if (StaticParams.SelectedLevel != null && StaticParams.SelectedLevel >= StaticParams.MaxLevel)
        {
            LevelUpButton.SetActive(false);
        }

        // The first-start flag is cleared before the automatic battle start.
        if (Repository.GetIsFirstStart())
        {
            Repository.FirstStartComplete();
            StartBattle();
        }
    }

    /// <summary>
    /// The side set here is read by GetMaxLevel, by the money display and by scene loading.
    /// </summary>
    public void SelectGood()
    {
        StaticParams.SelectedSide = Race.People;
        SubMenu();
    }

    public void SelectBad()
    {
        StaticParams.SelectedSide = Race.Undead;
        SubMenu();
    }

    public void SubMenu()
    {
        MenuHelper.MainMenu();
    }

    public void MainMenu()
    {
        MenuHelper.MainMenu();
    }

    /// <summary>
    /// Passing false to SetParent keeps the prefab's own layout rather than its world position.
    /// </summary>
    public void OpenSettings()
    {
        if (_menuSwithcer.CanOpenSettings())
        {
            _menuSwithcer.OpenSettings();
            var panel = Instantiate(SettingsPanel);
            panel.transform.SetParent(Canvas.transform, false);
        }
    }

    public void OpenHistory()
    {
        if (_menuSwithcer.CanOpenHistory())
        {
            _menuSwithcer.OpenHistory();
            var panel = Instantiate(HistoryPanel);
            panel.transform.SetParent(Canvas.transform, false);
        }
    }

    /// <summary>
    /// Goes through the same CanOpenHistory check and OpenHistory state as the history panel.
    /// </summary>
    public void OpenEnemyInfo()
    {
        if (_menuSwithcer.CanOpenHistory())
        {
            _menuSwithcer.OpenHistory();
            var panel = Instantiate(EnemyInfoPanel);
            panel.transform.SetParent(Canvas.transform, false);
        }
    }

    /// <summary>
    /// Gated by CanOpenHistory but records OpenMoreGames; MoreGamesController.DestroyPanel later
    /// calls CloseHistory.
    /// </summary>
    public void OpenMoreGames()
    {
        if (_menuSwithcer.CanOpenHistory())
        {
            _menuSwithcer.OpenMoreGames();
            var panel = Instantiate(MoreGamesPanel);
            panel.transform.SetParent(Canvas.transform, false);
        }
    }

    public void OpenInApp()
    {
        if (_menuSwithcer.CanOpenInApp())
        {
            _menuSwithcer.OpenInApp();
            var panel = Instantiate(InApp);
            panel.transform.SetParent(Canvas.transform, false);
        }
    }

    /// <summary>
    /// Step one: fade in with no delay, then call ShowLoadingPanel.
    /// </summary>
    public void StartBattle()
    {
        if (_menuSwithcer.CanStartBattle())
        {
            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.Action = ShowLoadingPanel;
            _screenFader.fromInDelay = 0;
            _screenFader.enabled = true;
        }
    }

    /// <summary>
    /// Re-arms the same fader, so the load starts only after the loading panel is already on
    /// screen.
    /// </summary>
    private void ShowLoadingPanel()
    {
        LoadingPanel.SetActive(true);
        _screenFader.fadeState = ScreenFader.FadeState.In;
        _screenFader.Action = StartLoadingLevel;
        _screenFader.fromOutDelay = 0;
        _screenFader.enabled = true;
    }

    /// <summary>
    /// The coroutine runs on this object, so it stops if the menu is destroyed before the load is
    /// ready.
    /// </summary>
    private void StartLoadingLevel()
    {
        StartCoroutine(MenuHelper.StartBattleAsync(ShowContinueButtonLoadLevel));
    }

    /// <summary>
    /// MenuHelper calls this when the scene is loaded but held back; State 1 shows the continue
    /// button.
    /// </summary>
    private void ShowContinueButtonLoadLevel()
    {
        var animator = ContinueButton.GetComponent<Animator>();
        animator.SetInteger("State", 1);
    }

    /// <summary>
    /// Needs StartBattleAsync to have run first, because AllowSceneActivation uses the
    /// AsyncOperation it stored; after the fade, GameGood is released and made the active scene.
    /// </summary>
    public void StatFadeInAfterLoadLevel()
    {
        _screenFader.fadeState = ScreenFader.FadeState.In;
        _screenFader.Action = () =>
        {
            MenuHelper.AllowSceneActivation();
            UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("GameGood"));
        };
        _screenFader.fromOutDelay = 0;
        _screenFader.enableAfterFinish = true;
        _screenFader.enabled = true;
    }

    public void ExecuteUpgrade()
    {
    }

    /// <summary>
    /// Steps down while above zero and re-shows the up button; at zero the down button hides. For
    /// example, level 1 becomes 0 and the down button goes away.
    /// </summary>
    public void DecreaseLevel()
    {
        if (StaticParams.SelectedLevel != null && StaticParams.SelectedLevel > 0)
        {
            StaticParams.SelectedLevel = StaticParams.SelectedLevel - 1; ;
            SetIsLevelPerfect();
            LevelUpButton.SetActive(true);
        }

        if (StaticParams.SelectedLevel != null && StaticParams.SelectedLevel <= 0)
        {
            LevelDownButton.SetActive(false);
        }

        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        SetLevelParams(levelInfo);
    }

    /// <summary>
    /// Steps up while below the side's maximum. Reaching the maximum hides both marks that
    /// SetIsLevelPerfect just set: with a maximum of 3, level 2 becomes 3 and no mark shows. The up
    /// button hides at StaticParams.MaxLevel.
    /// </summary>
    public void IncreaseLevel()
    {
        if (StaticParams.SelectedLevel != null
            && StaticParams.SelectedLevel < Repository.GetMaxLevel(StaticParams.SelectedSide))
        {
            StaticParams.SelectedLevel = StaticParams.SelectedLevel + 1; ;
            SetIsLevelPerfect();
            LevelDownButton.SetActive(true);
        }

        if (StaticParams.SelectedLevel != null && StaticParams.SelectedLevel >= StaticParams.MaxLevel)
        {
            LevelUpButton.SetActive(false);
        }

        if (StaticParams.SelectedLevel != null
            && StaticParams.SelectedLevel >= Repository.GetMaxLevel(StaticParams.SelectedSide))
        {
            IsLevelPerfect.SetActive(false);
            IsLevelNotPerfect.SetActive(false);
        }

        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        SetLevelParams(levelInfo);
    }

    /// <summary>
    /// Reads the saved IsPerfect flag and shows exactly one mark.
    /// </summary>
    private void SetIsLevelPerfect()
    {
        var levelInfo = Repository.GetLevelInfo(StaticParams.SelectedLevel.Value);
        IsLevelPerfect.SetActive(levelInfo.IsPerfect);
        IsLevelNotPerfect.SetActive(!levelInfo.IsPerfect);
    }

    private void SetLevelParams(LevelSaveModel.LevelInfo levelInfo)
    {
        LevelPointBySecInput.text = levelInfo.LevelPointInSec.ToString();
        LevelFuncShiftInput.text = levelInfo.GetFuncShift().ToString();
        LevelFuncLengthtInput.text = levelInfo.GetFuncLength().ToString();
    }

    public void CloseApplication()
    {
        Application.Quit();
    }
}
