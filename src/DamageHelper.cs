/*
 * Applies one hit from a unit to a target. Raw damage is first scaled by the armor or meat
 * coefficient and by an optional close-range reduction. Health loss and armor loss are then
 * derived from it and applied together with a slow. Negative damage acts as healing, limited to
 * missing health.
 */
using System;

public class DamageHelper
{

    /// <summary>
    /// Example with AttackDistance 9: a gap up to 3 halves the damage, up to 6 cuts it to 75
    /// percent, and beyond that it is unchanged.
    /// </summary>
    public static void MakeDamage(ITarget target, Unit unit, float damage, float meatKoef
        ,float armorKoef, float deaceleration, float deacelerationDuration)
    {
        var closreDamageReductionKoef = 1f;
        if (unit.IsClosreDamageReduction)
        {
            var distanse = Math.Abs(target.GetCurrentPosition().x - unit.GetCurrentPosition().x);
            if (distanse <= unit.AttackDistance / 3)
            {
                closreDamageReductionKoef = 0.5f;
            } else if (distanse <= unit.AttackDistance / 3 *2)
            {
                closreDamageReductionKoef = 0.75f;
            }
        }
        float armor = target.GetArmor();
        float currentHealth = target.GetCurrentHealth();
        float maxHealth = target.GetMaxHealth();
        // armorKoef applies when the target has any armor left, meatKoef otherwise.
        damage = armor > 0 ? damage * armorKoef : damage * meatKoef;
        damage = damage * closreDamageReductionKoef;
        float damg = CalculateDamage(damage, armor, currentHealth, maxHealth, target.GetRestoredHealth());
        float arDamg = CalculateArmorDamage(damage, armor);
        target.DecreaseCurrentHealth(damg);
        target.DecreaseArmor(arDamg);
        target.DecreaseSpeed(deaceleration, deacelerationDuration);
    }

    /// <summary>
    /// Armor drops by 1 percent of the damage, capped at the armor left, e.g. 250 damage removes
    /// 2.5.
    /// </summary>
    private static float CalculateArmorDamage(float damage, float targetArmor)
    {
        if (damage < 0)
        {
            return 0;
        }
        float minusArmor = damage / 100;
        if (minusArmor > targetArmor)
        {
            minusArmor = targetArmor;
        }
        return minusArmor;
    }

    /// <summary>
    /// A hit is reduced by armor as a percentage and clamped to the health left, e.g. 100 damage
    /// against 30 armor gives 70. A heal is cut to 0.66 once restored health exceeds max, or to 0.3
    /// beyond 1.7 × max. The result is the larger of damage and health − max, so health 80/100 with
    /// −50 returns −20.
    /// </summary>
    private static float CalculateDamage(float damage, float targetArmor, float targetHealth, float targetMaxHealth, float restoredHealth)
    {
        if (damage < 0)
        {
            float reductionKoef = 1;
            if (restoredHealth > targetMaxHealth)
            {
                reductionKoef = 0.66f;
            }
            if (restoredHealth > targetMaxHealth * 1.7)
            {
                reductionKoef = 0.3f;
            }

            damage = damage * reductionKoef;

            float heal = targetHealth - targetMaxHealth;
            return heal > damage ? heal  : damage;

        }
        float damageA = damage * (1 - targetArmor / 100);
        if (damageA < 0)
        {
            damageA = 0;
        }
        if (damageA > targetHealth)
        {
            damageA = targetHealth;
        }
        return damageA;
    }
}
