/*
 * A unit that heals: its damage is the negative of Mind, its targets are the other units on its
 * own side, and its attack condition accepts only allies below full health. GetMoveTarget sends it
 * to the first injured ally, or otherwise to a point offset from the ally furthest along x, never
 * below the retreat point. With no living ally it falls back to the retreat point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Repository;
using UnityEngine;

[Serializable]
public class Healer : Unit
{
    private int _healthPoints;

    public override void InitDamage()
    {
        _damage = -Mind;
        _damageWithoutWeapon = _damage;
    }

    protected override List<ITarget> GetApponents()
    {
        var targets = IsPlayer ? GameScope.PlayerUnits : GameScope.EnemyUnits;
        return FilterTargets(targets);
    }

    private List<ITarget> FilterTargets(List<ITarget> targets)
    {
        return targets.Where(u => u is Unit && u != this).ToList();
    }

    public override NullableFloat GetMoveTarget()
    {
        var apponents = GetApponents().Where(a => IsAlive(a) && !(a is Village)).ToList();

        var playerRetreatPoint = GameScope.GetPlayerRetreatPoint();

        if (apponents.Count == 0)
        {
            if (playerRetreatPoint == _currentPosition.x)
            {
                // Null means stay put, because the healer is already at the retreat point.
                return null;
            }
            else
            {
                return new NullableFloat(playerRetreatPoint);
            }
        }

        // This is the first injured ally in list order, not the one with the least health.
        var unitWithMinHealth = apponents.FirstOrDefault(u => u.GetCurrentHealth() < u.GetMaxHealth());
        if (unitWithMinHealth != null)
        {
            return new NullableFloat(Math.Max(unitWithMinHealth.GetCurrentPosition().x, playerRetreatPoint));
        }
        else
        {
           return PositionBehindUnit(apponents, playerRetreatPoint);
        }
    }

    protected override bool AdditionalAttackCondition(ITarget unit)
    {
        return unit.GetCurrentHealth() < unit.GetMaxHealth();
    }

    protected override void AdditionaAttackAction()
    {
        // Counts 2, 1, 0, then back to 2 on each attack.
        if (_healthPoints <= 0)
        {
            _healthPoints = 2;
        }
        else
        {
            _healthPoints--;
        }
    }

    public override void InitAttackPoint()
    {
        if (GameScope == null)
            return;
        _attackPoint = IsPlayer ? GameScope.GetPlayerAttackPoint() : GameScope.GetEnemyAttackPoint();
    }

    public override void InitOnFightField()
    {
        OnFightField = true;
    }

    NullableFloat PositionBehindUnit(List<ITarget> apponents, float playerRetreatPoint) 
    {
        var maxUnitPosition = float.MinValue;
        ITarget unit = null;
        foreach (var u in apponents)
        {
            var x = u.GetCurrentPosition().x;

            if (x > maxUnitPosition)
            {
                maxUnitPosition = x;
                unit = u;
            }
        }

        // GetMoveTarget returns earlier on an empty list, so at least one ally reaches this point.
        var finalPoint = unit.GetCurrentPosition().x - 2 * GetOperationSignByPlayer();

        if (finalPoint == _currentPosition.x) return null;
        return new NullableFloat(Math.Max(finalPoint, playerRetreatPoint));
    }
}
