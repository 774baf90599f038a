/*
 * Holds an inspector-assigned array of level prefabs on a scene object.
 */
using UnityEngine;

public class LevelRepository : MonoBehaviour {

    public GameObject[] Levels;
}
