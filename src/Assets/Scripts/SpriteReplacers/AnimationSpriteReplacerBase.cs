/*
 * Base for animation sprite replacers, which do their setup in Init.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public abstract class AnimationSpriteReplacerBase : MonoBehaviour
    {
        public abstract void Init();
    }
}
