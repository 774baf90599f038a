/*
 * Base for a UI button that drops a timed area effect at a chosen x position. Subclasses supply
 * the level, the attack count, and the per-level size, value, and time tables. Start decides from
 * the level whether the button exists and creates the effect's particle instance. OnClick hands
 * Action to the camera's ViewDrag, which calls it with the picked x. Action spends one attack,
 * starts the cooldown, plays the effect, registers it with GameScope, and a coroutine removes it
 * after the level's effect time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public abstract class AreaEffectButton : CooldownButton
    {
        public Image BackgroundImage;
        public float CooldownTime;
        public UnityEngine.ParticleSystem[] VFXs;
        private UnityEngine.ParticleSystem vfxInstance;
        /// <summary>
        /// Set by InitLevel. It is used as the index into VFXs and the subclass tables, so each of
        /// those needs Level + 1 entries.
        /// </summary>
        public int Level;
        public GameObject AreaSelector;
        public Image BlockImage;
        /// <summary>
        /// Attacks left. At 0 the button is made non-interactable, and the cooldown stops moving.
        /// </summary>
        protected int _attackCount;
        public Text AttackCountText;

        private GameScope _gameScope;
        private Transform _vfxTransform;
        protected float _targetPoint;
        /// <summary>
        /// Half the level's field size. The affected band is x in [_targetPoint - _fieldHalf,
        /// _targetPoint + _fieldHalf].
        /// </summary>
        protected float _fieldHalf;
        private int _index;
        private GameObject _areaSelectorInstance;

        private bool _dragging;
        private float _distance;

        protected abstract float[] GetFieldSizes();
        protected abstract bool IsEffectUnlocked();
        protected abstract void InitLevel();
        protected abstract void InitAttackCount();
        protected abstract float[] GetValues();
        protected abstract int[] GetEffectTime();

        void Start()
        {
            InitImage();

            StartCooldownValue = 1;
            FinishCooldownValue = 0;

            _gameScope = GameScope.GetInstance();

            // The cooldown starts only for an unlocked effect or in test mode, with a clip size of
            // 1.
            _isEffectUnlocked = IsEffectUnlocked();
            if (_isEffectUnlocked || _gameScope.IsTestMode)
            {
                _cooldownTime = CooldownTime;
                _clipSize = 1;
                StartCooldown();
            }

            InitLevel();
            // Test mode forces at least level 1 so the button can be used. Level 0 otherwise hides
            // the button and its background and skips all effect setup.
            if (_gameScope.IsTestMode && Level == 0)
            {
                Level = 1;
            }
            if (Level == 0)
            {
                this.gameObject.SetActive(false);
                BackgroundImage.transform.gameObject.SetActive(false);
                return;
            }

            _index = Level;
            vfxInstance = Instantiate(VFXs[_index]);
            // For deceleration at level 2, the field size 5.5 gives _fieldHalf = 2.75.
            _fieldHalf = GetFieldSizes()[_index] / 2;
            vfxInstance.Stop();
            _vfxTransform = vfxInstance.transform;
            InitAttackCount();
            AttackCountText.text = _attackCount.ToString();
        }

        protected override void MoveCooldown()
        {
            // With no attacks left, the fill amount is frozen.
            if (_attackCount == 0)
            {
                return;
            }

            // The fill drains from 1 toward 0 at 1/_cooldownTime per second. With a cooldown time
            // of 20 and a 0.02 s frame, each step takes off 0.001.
            var value = _image.fillAmount - 1f / _cooldownTime * _deltaTime;

            if (value <= 0)
            {
                Clip++;

                if (Clip == _clipSize)
                {
                    SetCooldownComplete();
                }
                else
                {
                    StartCooldown();
                }
            }
            else
            {
                _image.fillAmount = Clip == _clipSize || value < 0 ? StartCooldownValue : value;
            }
        }

        /// <summary>
        /// Both bounds are inclusive. With a target of 10 and a half-width of 2.75, units whose x
        /// is from 7.25 to 12.75 are inside.
        /// </summary>
        public bool IsUnitInArea(Unit unit)
        {
            return unit.GetCurrentPosition().x >= _targetPoint - _fieldHalf
                    && unit.GetCurrentPosition().x <= _targetPoint + _fieldHalf;
        }

        public void OnClick()
        {
            // Outside test mode, clicking with no attacks left only disables the button, and
            // clicking during cooldown (Clip 0) is ignored.
            if (_attackCount == 0 && !_gameScope.IsTestMode)
            {
                transform.GetComponent<Button>().interactable = false;
                return;
            }

            if (Clip == 0 && !_gameScope.IsTestMode)
            {
                return;
            }

            // The first click gives ViewDrag this button's callbacks and field size, shows the
            // block image, and sets GameScope's waiting flag. A click while waiting invokes the
            // stored hide action and removes the selector.
            if (!_gameScope.WaiteFlag)
            {
                var viewDrag = Camera.main.GetComponent<ViewDrag>();
                viewDrag.AreaEffectAction = Action;
                viewDrag.HideBlockAction = HideBlockAction;
                viewDrag.AreaSelector = AreaSelector;
                viewDrag.FieldSize = _fieldHalf * 2;

                BlockImage.transform.gameObject.SetActive(true);

                _gameScope.WaiteFlag = true;
            }
            else
            {
                var viewDrag = Camera.main.GetComponent<ViewDrag>();
                viewDrag.HideBlockAction?.Invoke();
                viewDrag.DestroyAreaSelector();
            }
        }

        private void HideBlockAction()
        {
            BlockImage.transform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Called with the chosen x. It spends an attack, resets the clip so the cooldown runs
        /// again, moves the particles to x (keeping y and z), and registers the effect so GameScope
        /// can use IsUnitInArea and GetValue.
        /// </summary>
        public void Action(float x)
        {
            _attackCount--;
            if (_attackCount == 0)
            {
                transform.GetComponent<Button>().interactable = false;
            }
            AttackCountText.text = _attackCount.ToString();

            BlockImage.transform.gameObject.SetActive(false);
            Clip = 0;
            StartCooldown();
            _targetPoint = x;
            _vfxTransform.position = new Vector3(
                x,
                _vfxTransform.position.y,
                _vfxTransform.position.z
            );
            vfxInstance.Play();
            _gameScope.AddAreaEffect(this);
            StartCoroutine(StopAction());
        }

        public float GetValue()
        {
            return this.GetValues()[this._index];
        }

        /// <summary>
        /// Waits the level's effect time in scaled seconds, then unregisters the effect and stops
        /// the particles. StopAllCoroutines also ends any other coroutine still running on this
        /// component.
        /// </summary>
        private IEnumerator StopAction()
        {
            yield return new WaitForSeconds(GetEffectTime()[this._index]);
            _gameScope.RemoveAreaEffect(this);
            vfxInstance.Stop();
            StopAllCoroutines();
        }
    }
}
