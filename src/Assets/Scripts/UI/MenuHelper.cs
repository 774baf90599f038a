/*
 * Static helpers for scene changes and rich-text numbers. StartBattleAsync stores the pending load
 * in a static field that AllowSceneActivation later releases, so the two must be called in that
 * order.
 */
using Assets.Scripts.Repository;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI
{
    public class MenuHelper
    {
        private static AsyncOperation _async;

        /// <summary>
        /// Loads GameGood in the background only for the People side, with activation held back.
        /// While activation is held, Unity stops progress at 0.9, so the loop waits for that value
        /// and then invokes the callback. For any other side the coroutine ends without loading or
        /// calling back.
        /// </summary>
        public static IEnumerator StartBattleAsync(Action action)
        {
            if (StaticParams.SelectedSide == Race.People)
            {
                _async = SceneManager.LoadSceneAsync("GameGood");
                _async.allowSceneActivation = false;

                while (!_async.isDone && _async.progress < 0.9f)
                {
                    yield return null;
                }

                action.Invoke();
            }
        }

        public static void AllowSceneActivation()
        {
            _async.allowSceneActivation = true;
        }

        /// <summary>
        /// Rounds to two decimals inside a color tag; 1.234 with prefix + gives
        /// &lt;color=green&gt;+1.23&lt;/color&gt;.
        /// </summary>
        public static string GetGreenText(float value, string prefix = "", string postfix = "")
        {
            return "<color=green>" + prefix + Math.Round(value, 2) + postfix + "</color>";
        }

        public static string GetColorText(float value, string prefix = "", string postfix = "", string color = "green")
        {
            return "<color="+ color + ">" + prefix + Math.Round(value, 2) + postfix + "</color>";
        }

        public static void StartBattle()
        {
            if (StaticParams.SelectedSide == Race.People)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("GameGood");
            }
        }

        public static void SubMenu()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("SubMenu");
        }

        /// <summary>
        /// Resets the time scale first so a paused game does not leave the menu frozen.
        /// </summary>
        public static void MainMenu()
        {
            Time.timeScale = 1;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        }
    }
}
