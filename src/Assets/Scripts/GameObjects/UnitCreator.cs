/*
 * Spawns and resets fight units. A random z in [-1.5, 1.5] is drawn for each placement and sets
 * both the unit's vertical offset and its draw order, so lower units draw in front. Create
 * instantiates a prefab 10 units out from the start point along x. ReInit reuses an existing unit
 * and moves it onto the start point. Static helpers clone a unit's upgrade strategies and apply
 * their levels before InitDamage is called.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Assets.Scripts.GameObjects
{
    public class UnitCreator
    {
        /// <summary>
        /// Layer-qualified state path that ReInit checks to see whether the unit is already in its
        /// stay state.
        /// </summary>
        private string _baseUnitStayAnimatorState = "Base.Unit_stay";

        public Unit Create(bool isPlayer, GameObject unit, Vector3 unitStartPoint, GameScope gameScope, int index = 0)
        {
            var z = Random.Range(-1.5f, 1.5f);
            var sortingOrderDelta = GetSortingOrder(z);

            var unitWaitePosition = GetUnitWaitePosition(isPlayer, unitStartPoint, z);
            var newUnit = Object.Instantiate(unit, unitWaitePosition, new Quaternion());
            var sortingGroup = newUnit.GetComponent<SortingGroup>();
            // Adds to the prefab's own order, whereas ReInit sets delta + 5 outright.
            sortingGroup.sortingOrder += sortingOrderDelta;
            var unitComponent = newUnit.GetComponent<Unit>();
            unitComponent.Index = index;
            unitComponent.SortingOrder = sortingOrderDelta;

            return unitComponent;
        }

        public Unit ReInit(bool isPlayer, GameObject unit, Vector3 unitStartPoint, GameScope gameScope)
        {
            var z = Random.Range(-1.5f, 1.5f);
            var sortingOrderDelta = GetSortingOrder(z);

            var sortingGroup = unit.GetComponent<SortingGroup>();
            sortingGroup.sortingOrder = sortingOrderDelta + 5;
            var unitComponent = unit.GetComponent<Unit>();
            unitComponent.SortingOrder = sortingOrderDelta;

            // Only a unit not already in the stay state is told to Wait, and that call is made
            // under DieLockObject so it cannot run alongside other code holding that lock.
            if (!unitComponent.GetAnimator().GetCurrentAnimatorStateInfo(0).IsName(_baseUnitStayAnimatorState))
            {
                lock (unitComponent.DieLockObject)
                {
                    unitComponent.Wait();
                }
            }
            unitComponent.InitAttackPoint();
            unitComponent.Randomize(gameScope);
            unitComponent.Init();

            // Start position uses delta 0, so the unit stands at the start point's x, shifted
            // vertically by the same z that set its sorting order.
            var unitStartPosition = GetUnitStartPosition(isPlayer, unitStartPoint, z);
            unitComponent.InitCurrentPosition(unitStartPosition);
            unitComponent.transform.position = unitStartPosition;
            unitComponent.InitOnFightField();

            return unitComponent;
        }

        private static Vector2 GetUnitWaitePosition(bool isPlayer, Vector3 unitStartPoint, float z)
        {
            return GetUnitPosition(isPlayer, unitStartPoint, z, 10f);
        }

        private static Vector2 GetUnitStartPosition(bool isPlayer, Vector3 unitStartPoint, float z)
        {
            return GetUnitPosition(isPlayer, unitStartPoint, z, 0f);
        }

        /// <summary>
        /// Example: an enemy with start (4, 1), z = 0.9 and delta 10 gets (14, 1.3); a player unit
        /// gets (-6, 1.3).
        /// </summary>
        private static Vector2 GetUnitPosition(bool isPlayer, Vector3 unitStartPoint, float z, float startDelta)
        {
            var y = z / 3;
            unitStartPoint.z = 0f;
            y += unitStartPoint.y;

            return new Vector2(isPlayer ? unitStartPoint.x - startDelta : unitStartPoint.x + startDelta, y);
        }

        private static int GetSortingOrder(float z)
        {
            // Maps z to a multiple of 10 from 20 to 70, larger for lower units: z = 0 gives
            // 1.6*60/3.2 = 30, /10 = 3, so 50; z = -1.5 gives 70 and z = 1.5 gives 20.
            return (int)((System.Math.Abs(-1.6 + z) * 60 / 3.2) / 10) * 10 + 20;
        }

        public static void CreateStrategies(Unit unit)
        {
            for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
            {
                // Each entry is replaced by its own clone, so later Init and Calculate calls
                // change this unit's copies rather than the objects the array first referenced.
                unit.UpgradeStrategies[i] = Object.Instantiate(unit.UpgradeStrategies[i]);
            }
        }

        public static void ApplyUpgrades(Unit unit)
        {
            if (unit.IsPlayer)
            {
                for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
                {
                    var strategy = unit.UpgradeStrategies[i];
                    strategy.Init(Repository.Repository.GetUpgradeUnitLevel(unit.Name, strategy.Name), unit);
                    strategy.Calculate(unit);
                }
            }
            else
            {
                // Non-player levels come from a UnitLevel component; without one, no strategy runs
                // and only InitDamage is called.
                var unitLevel = unit.transform.GetComponent<UnitLevel>();
                if (unitLevel != null)
                {
                    for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
                    {
                        var strategy = unit.UpgradeStrategies[i];
                        strategy.Init(unitLevel.GetUpgradeUnitLevel(strategy), unit);
                        strategy.Calculate(unit);
                    }
                }
            }
            unit.InitDamage();
        }

        public static Unit CreateUnitForUpgradePanel(GameObject unit)
        {
            var createdUnit = UnityEngine.Object.Instantiate(unit.GetComponent<Unit>());
            createdUnit.StopMode = true;
            for (int i = 0; i < createdUnit.UpgradeStrategies.Length; i++)
            {
                createdUnit.UpgradeStrategies[i] = Object.Instantiate(createdUnit.UpgradeStrategies[i]);
            }
            createdUnit.InitFightAnimationLength();

            return createdUnit;
        }
    }
}
