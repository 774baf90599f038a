/*
 * Contract for components that update a unit's sprite after its stats change.
 */
using UnityEngine;

public abstract class SpriteReplacerBase : MonoBehaviour
{
    public abstract void ChangeSpriteIfNeed(Unit unit);
}
