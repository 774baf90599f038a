/*
 * Inspector-set level distribution list and unit prefab array.
 */
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class UnitRepository :  UnityEngine.MonoBehaviour
    {
        public List<UnitLevelsDistributionItem> UnitLevelsDistribution;
        public UnityEngine.GameObject[] Units;
    }
}
