/*
 * Loading screen that shows one random tip: on wake it picks a key from HelpMessages with
 * Random.Range, whose upper bound is exclusive, and writes that key's localization into
 * Background/Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class LoadPanelController : MonoBehaviour
    {
        public String[] HelpMessages;
        private Text _text;

        void Awake()
        {
            _text = GameObjectHelper.GetChildByName(GameObjectHelper.GetChildByName(this.transform, "Background"),"Text").GetComponent<Text>();
            _text.text = GetHelpMessage();
        }

        private String GetHelpMessage()
        {
			return LocalizationProvider.GetLocalization(HelpMessages[UnityEngine.Random.Range(0, HelpMessages.Length)]);
        }
    }

}
