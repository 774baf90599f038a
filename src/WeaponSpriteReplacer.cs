/*
 * Sets this object's sprite from the unit's weapon upgrade level, using the level as an index into
 * Sprites.
 */
using Assets.Scripts;
using UnityEngine;

public class WeaponSpriteReplacer : SpriteReplacerBase
{
    public Sprite[] Sprites;

    /// <summary>
    /// Only the first WeaponUpgradeStrategy counts. A unit with none keeps its current sprite.
    /// </summary>
    public override void ChangeSpriteIfNeed(Unit unit)
    {
        for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
        {
            UnitUpgradeStrategyBase strategy = unit.UpgradeStrategies[i];
            if (strategy is WeaponUpgradeStrategy)
            {
                ChangeSprite(strategy.Level);
                break;
            }
        }
    }

    private void ChangeSprite(int level)
    {
        var spriteRenderer = transform.GetComponent<SpriteRenderer>();
        // Sprites needs an entry for every weapon level from 0 up to the highest.
        spriteRenderer.sprite = Sprites[level];
    }
}
