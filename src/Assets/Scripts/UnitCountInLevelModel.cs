/*
 * Carries the number of unit kinds in a level and the per-wave allowance of strongest-unit spawns.
 */
namespace Assets.Scripts
{
    public class UnitCountInLevelModel
    {
        public UnitCountInLevelModel(int unitCountInLevel, int maxCountStrongestUnitForSecondWave)
        {
            MaxCountStrongestUnitForSecondWave = maxCountStrongestUnitForSecondWave;
            UnitCountInLevel = unitCountInLevel;
        }

        public int UnitCountInLevel { get; set; }

        public int MaxCountStrongestUnitForSecondWave;
    }
}
