/*
 * HidePanel sets UpgradePanelState to 1 to play the hide animation. DestroyPanel clears the
 * switcher's history state, which Menu's CanOpenHistory gate checks, and then removes the panel
 * object.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class MoreGamesController : MonoBehaviour
    {
        private Animator _animator;
        private const string AnimState = "UpgradePanelState";

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void HidePanel()
        {
            _animator.SetInteger(AnimState, 1);
        }

        public void DestroyPanel()
        {
            MenuSwithcer.GetInstance().CloseHistory();
            Object.Destroy(transform.gameObject);
        }
    }
}
