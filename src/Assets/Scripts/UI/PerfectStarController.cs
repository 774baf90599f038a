/*
 * Setting the animator's state parameter to 1 in Hide plays the star's hide animation.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class PerfectStarController : MonoBehaviour
    {
        private Animator _animator;

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void Hide()
        {
            _animator.SetInteger("state", 1);
        }
    }
}
