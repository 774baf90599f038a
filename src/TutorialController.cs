/*
 * Exposes GameScope tutorial actions as instance methods that other components can call. The
 * GameScope instance is cached in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    private Assets.Scripts.GameScope _gameScope;

    void Awake()
    {
        _gameScope = Assets.Scripts.GameScope.GetInstance();
    }

    public void CreatePortal()
    {
        _gameScope.CreatePortal();
    }

    public void ShowVillageTutorial()
    {
        _gameScope.ShowVillageTutorial();
    }
}
