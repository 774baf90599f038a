/*
 * Places and plays a unit's wind particle effect at its WindStartPoint, creating the effect once
 * and caching it and its renderer on the unit.
 */
using UnityEngine;

public class WindAnimator : IAddinionalAnimator
{
    private readonly Unit _unit;
    private bool _isAttackFlipped = false;

    public WindAnimator(Unit unit)
    {
        _unit = unit;
    }

    public void Animate()
    {
        // Transform.Rotate is relative, so the effect turns 180 degrees only when the unit's
        // direction differs from the tracked flip state: facing Right flips it once, and turning
        // Left flips it back.
        float rotationAngle = 0;

        if (_unit.Direction == Direction.Left && _isAttackFlipped)
        {
            rotationAngle = 180;
            _isAttackFlipped = false;
        }

        if (_unit.Direction == Direction.Right && !_isAttackFlipped)
        {
            rotationAngle = 180;
            _isAttackFlipped = true;
        }
        
        Vector3 particleEffectStartPosition = _unit.WindStartPoint.transform.position;

        if (_unit.ParticleEffectInstance == null)
        {
            _unit.ParticleEffectInstance = Object.Instantiate(_unit.ParticleEffect);
        }

        var particleEffect = _unit.ParticleEffectInstance;

        var particleEffectRenderer = particleEffect.GetComponent<ParticleSystemRenderer>();
        particleEffectRenderer.sortingOrder = _unit.transform.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder;

        particleEffect.transform.position = particleEffectStartPosition;
        particleEffect.transform.Rotate(0, rotationAngle, 0);

        if (_unit.ParticleEffectInstanceRenderer == null)
        {
            _unit.ParticleEffectInstanceRenderer = _unit.ParticleEffectInstance.GetComponent<Renderer>();
        }

        // Overrides the order set above with the unit's stored sorting delta when both refer to
        // the same renderer.
        _unit.ParticleEffectInstanceRenderer.sortingOrder = _unit.SortingOrder;

        particleEffect.Play();
    }
}
