/*
 * Story history panel. Start adds the localized story text of every level from 0 up to and
 * including the highest open level on the selected side. Levels without a story are skipped, each
 * entry gets a separator line before it, and the scrollbar is then set to 1. ClosePanel informs
 * MenuSwithcer and destroys the panel; HidePanel only starts the animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class HistoryController : MonoBehaviour
    {
        public Text Text;
        public Scrollbar Scrollbar;
        public GameObject LevelRepository;
        public ScrollRect ScrollRect;
        private Animator _animator;
        private const string AnimState = "CommonUpgradePanelAnimState";

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void ClosePanel()
        {
            MenuSwithcer.GetInstance().CloseHistory();
            Destroy(this.transform.gameObject);
        }

        public void HidePanel()
        {
            _animator.SetInteger(AnimState, 1);
        }

        void Start()
        {
            var levels = LevelRepository.GetComponent<LevelRepository>().Levels;
            var openLevel = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);

            for (int i = 0; i <= openLevel; i++)
            {
                var level = levels[i].GetComponent<Level>();
                if (!string.IsNullOrEmpty(level.StoryText))
                {
					// Text is appended to whatever the component already holds, so any text set in
					// the inspector stays in front.
					Text.text += "* * *\n" + LocalizationProvider.GetLocalization(level.StoryText) + "\n\n";
                }
            }
            Scrollbar.value = 1f;
        }

    }
}
