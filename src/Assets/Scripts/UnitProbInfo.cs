/*
 * Pairs a pool index with its current and initial selection weights.
 */
namespace Assets.Scripts
{
    internal class UnitProbInfo
    {
        public int UnitId;
        public float StartProbability;
        public float Probability;
    }
}
