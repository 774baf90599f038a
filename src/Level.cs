/*
 * Holds one level's inspector settings: story text, wave prefabs and the loop rules that
 * LevelEnemyCreateStaregy reads to repeat waves and shorten delays.
 */
using System;
using UnityEngine;





public class Level : MonoBehaviour
{
    public String StoryText;

    public GameObject[] Waves;

    public Boolean Loop;
    public float LoopRepeateInterval;
    public float LoopRepeateDeltaInterval;
    public int LoopStartWave;
    [Space(20)]
    public float LevelPointsInSec;
    public float FuncLength;
    public float FuncShift;
    [Space(10)]
    public bool UseLocalUnits;
    public GameObject[] Enemies;
    [Space(10)]
    public float[] WavesKoefs;

}
