/*
 * Tracks which main-menu screen is active and allows or refuses menu actions by that state. Only
 * the main page and the upgrade page drive the scene animator; the other states are just recorded
 * so the Can methods refuse actions that would conflict. Escape returns from the upgrade page or
 * quits from the main page. Other code reaches the instance through GetInstance.
 */
using UnityEngine;
using Assets.Scripts.Repository;

public class MenuSwithcer : MonoBehaviour
{
    public GameObject Scene;

    private bool _moveToUpgrade;
    private Animator _animator;
    private static MenuSwithcer _menuSwithcer;

    private string MainMenuAnimationState = "MainMenuAnimationState";
    private MainMenuState MainMenuState;
    /// <summary>
    /// Saved by OpenInApp so CloseInApp can return to the screen that opened the store.
    /// </summary>
    private MainMenuState PreviousMainMenuState;

    public GameObject InApp;

    void Awake()
    {
        // Set in Awake, before any Start, so Can checks give correct answers from the first frame.
        MainMenuState = MainMenuState.MainPage;
    }

    void Start()
    {
        _animator = Scene.GetComponent<Animator>();
        _animator.SetInteger(MainMenuAnimationState, 0);
    }

    void Update()
    {
        // Escape does nothing in every other state, for example while the in-app or settings panel
        // is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MainMenuState == MainMenuState.UpgradePage)
            {
                OpenMainMenu();
                return;
            }

            if (MainMenuState == MainMenuState.MainPage)
            {
                Application.Quit();
                return;
            }
        }
    }

    /// <summary>
    /// Works only from the main page; animator value 1 shows the upgrade page and 0 shows the main
    /// page.
    /// </summary>
    public void OpenUpgradeMenu()
    {
        if (MainMenuState == MainMenuState.MainPage)
        {
            MainMenuState = MainMenuState.UpgradePage;
            _animator.SetInteger(MainMenuAnimationState, 1);
        }
    }

    public void OpenMainMenu()
    {
        if (MainMenuState == MainMenuState.UpgradePage)
        {
            MainMenuState = MainMenuState.MainPage;
            _animator.SetInteger(MainMenuAnimationState, 0);
        }
    }

    /// <summary>
    /// Looks up the component on the object tagged MainCamera the first time and keeps it in the
    /// static field.
    /// </summary>
    public static MenuSwithcer GetInstance()
    {
        if (_menuSwithcer == null)
            _menuSwithcer = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MenuSwithcer>();

        return _menuSwithcer;
    }

    /// <summary>
    /// No check is made here; callers ask CanSwitchStateToUpgradePanel first.
    /// </summary>
    public void SwitchStateToUpgradePanel()
    {
        MainMenuState = MainMenuState.UpgradePanel;
    }

    public bool CanSwitchStateToUpgradePanel()
    {
        return MainMenuState == MainMenuState.UpgradePage;
    }

    public void SwitchStateToUpgradePage()
    {
        MainMenuState = MainMenuState.UpgradePage;
    }

    public bool CanOpenInApp()
    {
        return MainMenuState != MainMenuState.InAppMenu &&
               MainMenuState != MainMenuState.SettingsMenu;
    }

    public void OpenInApp()
    {
        // Refused while the store or settings is already open, so the saved state is never
        // InAppMenu itself, which would leave CloseInApp stuck in the store state.
        if (MainMenuState != MainMenuState.InAppMenu &&
            MainMenuState != MainMenuState.SettingsMenu)
        {
            PreviousMainMenuState = MainMenuState;
            MainMenuState = MainMenuState.InAppMenu;
        }
    }

    public void CloseInApp()
    {
        MainMenuState = PreviousMainMenuState;
    }


    public bool CanOpenSettings()
    {
        return MainMenuState == MainMenuState.MainPage;
    }

    public void OpenSettings()
    {
        // Like the other Open methods below, this sets the state unchecked; the matching Can
        // method must be asked first.
        MainMenuState = MainMenuState.SettingsMenu;
    }

    public void CloseSettings()
    {
        MainMenuState = MainMenuState.MainPage;
    }

    public void CloseHistory()
    {
        MainMenuState = MainMenuState.MainPage;
    }

    public void CloseEnemyInfo()
    {
        MainMenuState = MainMenuState.MainPage;
    }

    public bool CanStartBattle()
    {
        return MainMenuState == MainMenuState.MainPage;
    }

    public bool CanOpenHistory()
    {
        return MainMenuState == MainMenuState.MainPage;
    }

    public bool CanOpenMoreGames()
    {
        return MainMenuState == MainMenuState.MainPage;
    }

    public bool CanOpenEnemyInfo()
    {
        return MainMenuState == MainMenuState.MainPage;
    }

    public void OpenHistory()
    {
        MainMenuState = MainMenuState.History;
    }

    public void OpenMoreGames()
    {
        MainMenuState = MainMenuState.MoreGames;
    }

    public void OpenEnemyInfo()
    {
        MainMenuState = MainMenuState.EnemyInfo;
    }
}
