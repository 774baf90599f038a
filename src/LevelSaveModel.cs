/*
 * Serializable structs that Repository writes with JsonUtility to hold per-level results.
 */
using System;

[Serializable]
public struct LevelSaveModel
{
    public LevelInfo[] Levels;

    [Serializable]
    public struct LevelInfo
    {
        public int Level;
        public bool IsPerfect;
        public float LevelPointInSec;

        public float FuncShift;
        public float FuncLength;

        public float GetFuncShift()
        {
            // 0 means "not set" and becomes 1.5, so a real 0 cannot be kept. GetFuncLength uses
            // 2.2 the same way.
            return FuncShift == 0f ? 1.5f : FuncShift;
        }

        public float GetFuncLength()
        {
            return FuncLength == 0f ? 2.2f : FuncLength;
        }
    }
}
