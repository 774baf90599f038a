/*
 * Chooses one SpriteCollection from the unit's damage per second, then steps another object's
 * sprite forward and back through that collection. Init must run first, because it caches the
 * renderer, the original sprite, and the chosen collection that the Set methods use.
 * SetDefaultSprite restores the original sprite and rewinds the index.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public class AnimationDamageSpriteReplacer : AnimationSpriteReplacerBase
    {
        public GameObject Object;
        public SpriteCollection[] SpriteCollections;
        public float[] DamageSteps;

        private SpriteCollection _spriteCollection;
        private SpriteRenderer _spriteRenderer;

        private int _currentSpriteNumber = 0;
        private int _spriteCount;
        private Sprite _defaultSprite;

        public override void Init()
        {
            _spriteRenderer = Object.transform.GetComponent<SpriteRenderer>();
            _defaultSprite = _spriteRenderer.sprite;

            Unit unit = this.transform.GetComponent<Unit>();
            float damage = unit.GetDamagePerSecondWithoutWeapon();
            // DamageSteps are bucket bounds: damage in [DamageSteps[i], DamageSteps[i+1]) picks
            // collection i. With steps {0, 10, 20} and damage 15, collection 1 is picked.
            for (int i = 0; i < DamageSteps.Length - 1; i++)
            {
                if (damage >= DamageSteps[i] && damage < DamageSteps[i + 1])
                {
                    _spriteCollection = SpriteCollections[i];
                    _spriteCount = SpriteCollections[i].Sprites.Length;
                    break;
                }
            }
            // No bucket matched. Damage below the first step takes collection 0, and anything else
            // takes the last collection; with the steps above, damage 25 takes collection 2.
            if (_spriteCollection == null)
            {
                _spriteCollection = SpriteCollections[damage < DamageSteps[0] ? 0 : SpriteCollections.Length - 1];
                _spriteCount = _spriteCollection.Sprites.Length;
            }
        }

        public void SetNextSprite()
        {
            // Stops at the last sprite. Because the index moves before the sprite is set, a call
            // from index 0 shows sprite 1 when the collection has more than one sprite.
            if (_spriteCount - 1 > _currentSpriteNumber)
            {
                _currentSpriteNumber++;
            }
            _spriteRenderer.sprite = _spriteCollection.Sprites[_currentSpriteNumber];
        }

        public void SetPreviousSprite()
        {
            // Stops at sprite 0 and shows it again on further calls.
            if (_currentSpriteNumber > 0)
            {
                _currentSpriteNumber--;
            }
            _spriteRenderer.sprite = _spriteCollection.Sprites[_currentSpriteNumber];
        }

        public void SetDefaultSprite()
        {
            _spriteRenderer.sprite = _defaultSprite;
            _currentSpriteNumber = 0;
        }
    }
}
