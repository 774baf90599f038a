/*
 * Story panel shown in battle. Awake puts GameScope's story text into the child named Text and
 * takes GameScope's fader. DestroyThis ends the game: it may show an ad, stops play, resets the
 * game speed, then fades and loads the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

namespace Assets.Scripts.UI
{
    public class StoryPanelController : MonoBehaviour
    {
        private GameScope _gameScope;
        private Animator _animator;
        private ScreenFader _screenFader;

        private const string State = "State";

        void Awake()
        {
            _gameScope = GameScope.GetInstance();
            _animator = GetComponent<Animator>();
            var textComponent = GameObjectHelper.GetChildByName(transform, "Text").GetComponent<Text>();
            textComponent.text = _gameScope.GetStoryText(); 

            _screenFader = _gameScope.GetComponent<ScreenFader>();
        }

        public void HideGameMenu()
        {
            _animator.SetInteger(State, 1);
        }

        public void DestroyThis()
        {
            if (_gameScope.NeedShowAds())
            {
                Advertisement.Show();
            }

            _gameScope.IsGameCanPlay = false;
            _gameScope.FirstGameSpeed();
            // The fader is armed before the panel is destroyed. It lives on GameScope's object, so
            // the fade and the MainMenu callback still run after this panel is gone.
            _screenFader.fadeState = ScreenFader.FadeState.In;
            _screenFader.enableAfterFinish = true;
            _screenFader.Action = MenuHelper.MainMenu;
            _screenFader.enabled = true;
            _gameScope.FirstGameSpeed();
            Object.Destroy(transform.gameObject);
        }

        public void GamePause()
        {
            _gameScope.PauseGame();
        }
    }
}
