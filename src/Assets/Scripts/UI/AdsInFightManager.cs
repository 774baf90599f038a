/*
 * Offers rewarded ads during a fight. A coroutine waits until an ad is ready and at least 60
 * seconds of game time have passed, then shows a button through the animator's "State" parameter.
 * Pressing it calls ShowAd, which pauses the game and shows the ad; the callback restores the time
 * scale and spawns a score effect. _showQueue limits the offers to two, and a failed ad gives its
 * slot back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class AdsInFightManager : MonoBehaviour
    {
        public GameObject ScoreIncTextEffect;

        private volatile bool _isButtonVisible;
        private GameScope _gameScope;
        private Animator _animator;
        /// <summary>
        /// Game time since the start or since the last ad. It is built from Time.deltaTime, so it
        /// does not advance while timeScale is 0.
        /// </summary>
        private volatile float _time;
        private float _currentTimeScale;
        /// <summary>
        /// Offers left; ShowAd takes one slot and a failed ad returns it.
        /// </summary>
        private volatile int _showQueue = 2;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        void Start()
        {
            _gameScope = GameScope.GetInstance();

            StartCoroutine(ShowAdWhenReady());
        }

        void Update()
        {
            _time += Time.deltaTime;
        }

        /// <summary>
        /// Runs until no offers remain. After showing the button, it waits for ShowAd or the
        /// callback to clear _isButtonVisible, then waits for the next 60 seconds.
        /// </summary>
        IEnumerator ShowAdWhenReady()
        {
            while (_showQueue > 0)
            {
                while (!Advertisement.IsReady() || _time < 60)
                    yield return null;

                ShowAdButton();
                while (_isButtonVisible)
                    yield return null;
            }
        }

        private void ShowAdButton()
        {
            _isButtonVisible = true;
            _animator.SetInteger("State", 1);
        }

        /// <summary>
        /// Saves the current time scale before pausing, so the callback restores it. Resetting
        /// _time makes the next offer wait another full 60 seconds.
        /// </summary>
        public void ShowAd()
        {
            _gameScope.IsShowAds = true;
            _showQueue--;

            _currentTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
            _isButtonVisible = false;
            _time = 0f;
            _animator.SetInteger("State", 0);
            Advertisement.Show(new ShowOptions() { resultCallback = AdCallbackhandler });
        }

        /// <summary>
        /// A finished or skipped ad both give the reward; a failed ad only returns its offer slot.
        /// </summary>
        void AdCallbackhandler(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished: //просмотр завершен
                    AddMoney();
                    break;
                case ShowResult.Skipped: //пользователь нажал скип
                    AddMoney();
                    break;
                case ShowResult.Failed: //была ошибка
                    _showQueue++;
                    break;
            }

            Time.timeScale = _currentTimeScale;
            _isButtonVisible = false;
            _gameScope.IsShowAds = false;
        }

        private void AddMoney()
        {
            // Spawns the score text on the canvas at this object's position, showing
            // GameScope.ScoreByAds.
            var scoreIncEffect = Instantiate(ScoreIncTextEffect, _gameScope.Canvas.transform);
            scoreIncEffect.GetComponent<ScoreIncTextEffectController>().SetScore(_gameScope.ScoreByAds);
            scoreIncEffect.transform.position = this.transform.position;
        }
    }
}
