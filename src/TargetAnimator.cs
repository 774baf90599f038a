/*
 * Plays a unit's particle effect at each of its targets, creating the effect once and storing it
 * on the unit.
 */
using UnityEngine;

public class TargetAnimator : IAddinionalAnimator
{
    private Unit _unit;

    public TargetAnimator(Unit unit)
    {
        _unit = unit;
    }

    public void Animate()
    {
        foreach (var target in _unit.Targets)
        {
            if (_unit.ParticleEffectInstance == null)
            {
                _unit.ParticleEffectInstance = Object.Instantiate(_unit.ParticleEffect);
            }

            // Every target reuses the same instance, so with several targets it ends placed at the
            // last one.
            var particleEffect = _unit.ParticleEffectInstance;
            var targetPosition = target.GetCurrentPosition();
            particleEffect.transform.position = new Vector2(targetPosition.x, targetPosition.y);
            particleEffect.Play();
        }
    }
}
