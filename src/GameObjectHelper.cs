/*
 * Finds a child by exact name, searching only direct children and returning the first match, or
 * null when none matches.
 */
using UnityEngine;

public class GameObjectHelper  {
    public static Transform GetChildByName(GameObject gameObject, string childName)
    {
        return GetChildByName(gameObject.transform, childName);
    }

    public static Transform GetChildByName(Transform transform, string childName)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.name == childName)
            {
                return child;
            }
        }
        return null;
    }
}
