/*
 * Picks this object's sprite from the unit's damage-per-second bucket, or from an index the unit
 * supplies.
 */
using Assets.Scripts;
using UnityEngine;

public class DamageSpriteReplacer : SpriteReplacerBase
{
    public Sprite[] Sprites;
    public float[] DamageSteps;

    public override void ChangeSpriteIfNeed(Unit unit)
    {
        // An index set on the unit takes priority over the damage buckets.
        if (unit.UseSpriteReplacerIndex)
        {
            ChangeSprite(unit.SpriteReplacerIndex);
        } else
        {
            var damage = unit.GetDamagePerSecondWithoutWeapon();

            if (DamageSteps.Length > 0)
            {
                // Damage below the first step leaves the sprite unchanged.
                if (damage < DamageSteps[0])
                {
                    return;
                }
            }

            for (int i = 0; i < DamageSteps.Length - 1; i++)
            {
                // Damage in [DamageSteps[i], DamageSteps[i+1]) selects sprite i. With steps {0,
                // 10, 20}, damage 15 gives sprite 1.
                if (damage >= DamageSteps[i] && damage < DamageSteps[i + 1])
                {
                    ChangeSprite(i);
                    return;
                }
            }

            // Damage at or above the last step uses the last index. With the steps above, 25 gives
            // sprite 2, so Sprites needs as many entries as DamageSteps.
            ChangeSprite(DamageSteps.Length - 1);
        }
    }

    private void ChangeSprite(int level)
    {
        var spriteRenderer = transform.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = Sprites[level];
    }
}
