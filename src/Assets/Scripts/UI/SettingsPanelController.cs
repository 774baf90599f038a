/*
 * Settings panel that loads the saved volumes and language into its controls on Awake and writes
 * each one back when its Save method runs. Music changes are also pushed to the Menu on the
 * Menu-tagged object; where no such object exists, only the saved value changes.
 */
using Assets.Scripts.Repository;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class SettingsPanelController : MonoBehaviour
    {
        public Slider FxSlider;
        public Slider MusicSlider;
        public Dropdown LanguageDropdown;
        private Animator _animator;
        private const string CommonUpgradePanelAnimState = "CommonUpgradePanelAnimState";

        private Menu _menu;

        void Awake()
        {
            // The first Menu-tagged object is taken; if none is found, _menu stays null and
            // SaveMusic skips the live volume update.
            var menuObj = GameObject.FindGameObjectsWithTag("Menu").FirstOrDefault();
            if (menuObj != null)
            {
                _menu = menuObj.GetComponent<Menu>();
            }

            FxSlider.value = Repository.Repository.GetFXVolume();
            MusicSlider.value = Repository.Repository.GetMusicVolume();
            LanguageDropdown.value = Repository.Repository.GetLanguage();
            _animator = GetComponent<Animator>();
            _animator.SetInteger(CommonUpgradePanelAnimState, 0);
        }

        public void SaveFX()
        {
            Repository.Repository.SaveFXVolume(FxSlider.value);
        }

        public void SaveMusic()
        {
            Repository.Repository.SaveMusicVolume(MusicSlider.value);
            if (_menu != null)
            {
                _menu.UpdateMusicVolume();
            }
        }

        public void SaveLanguage()
        {
            LocalizationProvider.SetLanguage(LanguageDropdown.value);
        }

        /// <summary>
        /// Releases the settings state that Menu.OpenSettings set before destroying the panel.
        /// </summary>
        public void ClosePanel()
        {
            var menuSwithcer = MenuSwithcer.GetInstance();
            if (menuSwithcer != null)
                menuSwithcer.CloseSettings();
            Object.Destroy(transform.gameObject);
        }

        public void HidePanel()
        {
            _animator.SetInteger(CommonUpgradePanelAnimState, 1);
        }
    }
}
