/*
 * Drives a portal through its Animator and GameScope: DestroyPortal switches the animation state,
 * DestroyGameObject removes the portal and ends the game with true, and GameCanPlay asks GameScope
 * to create the boss.
 */
using UnityEngine;

namespace Assets.Scripts.GameObjects
{
    public class PortalController : MonoBehaviour
    {
        private Animator _animator;
        private GameScope _gameScope;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _gameScope = GameScope.GetInstance();
        }

        public void DestroyPortal()
        {
            if (_animator != null)
            {
                _animator.SetInteger("State", 1);
            }
        }

        public void DestroyGameObject()
        {
            Destroy(transform.gameObject);
            _gameScope.EndGame(true);
        }

        public void GameCanPlay()
        {
            _gameScope.CreateBoss();
        }
    }
}
