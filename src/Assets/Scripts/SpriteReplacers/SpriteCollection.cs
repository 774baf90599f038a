/*
 * Component holding an ordered sprite list that animation replacers step through by index.
 */
using UnityEngine;

namespace Assets.Scripts.SpriteReplacers
{
    public class SpriteCollection : MonoBehaviour
    {
        public Sprite[] Sprites;
    }
}
