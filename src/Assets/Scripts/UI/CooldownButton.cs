/*
 * Base for buttons that recharge a stock of uses over time. Each fixed step while play is allowed
 * and the effect is unlocked, the image fill grows by fixedDeltaTime / _cooldownTime. Reaching 1
 * adds one to Clip and restarts the fill, until Clip reaches _clipSize and the fill is pinned.
 * Subclasses set up the image, the cooldown and the clip size, and they spend Clip.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public abstract class CooldownButton : MonoBehaviour
	{
		public Button Button;

		protected bool _isEffectUnlocked;
		protected float _cooldownTime;
		protected float _deltaTime;
		protected int _clipSize;
		[HideInInspector]
		public int Clip;

		protected Image _image;
		protected int StartCooldownValue;
		protected int FinishCooldownValue;

		private GameScope _gameScope;

		protected CooldownButton() { }

		private void Awake()
		{
			_gameScope = GameScope.GetInstance();
		}

		private void FixedUpdate()
		{
			if (!_gameScope.IsGameCanPlay)
				return;
			if (!_isEffectUnlocked)
				return;

			_deltaTime = Time.fixedDeltaTime;

			// Test mode keeps charging even when the clip is full.
			if (Clip < _clipSize || _gameScope.IsTestMode)
				MoveCooldown();
			else
				SetCooldownComplete();
		}

		protected void InitImage()
		{
			_image = GetComponentByName<Image>("Image");
		}

		protected void SetCooldownComplete()
		{
			_image.fillAmount = FinishCooldownValue;
		}

		protected virtual void MoveCooldown()
		{
			var fillAmount = _image.fillAmount;

			// Example: a 5 s cooldown with 0.02 s steps adds 0.004 per step, so one charge takes
			// 250 steps.
			fillAmount += _deltaTime / _cooldownTime;

			if (fillAmount >= 1f)
			{
				Clip++;
				if (Clip == this._clipSize)
					SetCooldownComplete();
				else
					StartCooldown();
			}
			else
				_image.fillAmount = fillAmount;
		}

		protected void StartCooldown()
		{
			_image.fillAmount = StartCooldownValue;
		}

		protected T GetComponentByName<T>(string componentName)
		{
			for (int i = StartCooldownValue; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i);
				if (child.name == componentName)
					return child.GetComponents<T>().Single();
			}
			throw new Exception(string.Format("В панели {0} не найден {1}", transform.gameObject.name, componentName));
		}
	}

}
