/*
 * Reuses Unit instances for each unit-type index, with separate enemy and player sets. Each side
 * keeps a queue of idle units and a list of units in use. Dequeue takes an idle unit, or creates
 * one if the queue is empty, reinitializes it at that side's start point and sets it moving.
 * Enqueue parks the unit and puts it back in the queue. Queues are filled in advance from a
 * points-per-second rate divided by the unit's efficiency, and the enemy in-use lists feed
 * GetEnemySumEfficiencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
    public class ObjectPooler
    {
        /// <summary>
        /// Enemy keys are positions in the list given to InitEnemiesObjectPool; player keys are the
        /// index passed to InitPlayerUnit.
        /// </summary>
        private Dictionary<Int32, Queue<Unit>> _enemyObjectPool;
        private Dictionary<Int32, Queue<Unit>> _playerObjectPool;

        private Dictionary<Int32, List<Unit>> _enemyObjectInUse;
        private Dictionary<Int32, List<Unit>> _playerObjectInUse;

        private UnitCreator _unitCreator;

        private Vector3 _enemyStartPoint;

        private GameScope _gameScope;

        private readonly Vector3 _playerStartPoint;

        public ObjectPooler(GameScope gameScope, Vector3 playerStartPoint, Vector3 enemyStartPoint)
        {
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _playerStartPoint = playerStartPoint;
            
            _enemyObjectPool = new Dictionary<Int32, Queue<Unit>>();
            _playerObjectPool = new Dictionary<int, Queue<Unit>>();
            _enemyObjectInUse = new Dictionary<int, List<Unit>>();
            _playerObjectInUse = new Dictionary<int, List<Unit>>();
            _unitCreator = new UnitCreator();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this runs once per pooler.
        /// </summary>
        public void InitEnemiesObjectPool(List<GameObject> units, float pointBySec)
        {
            for (int i = 0; i < units.Count; i++)
            {
                var queue = new Queue<Unit>();
                AddUnitsInQueue(units[i], pointBySec, i, queue, _enemyStartPoint, false);
                _enemyObjectPool.Add(i, queue);
            }
        }

        /// <summary>
        /// The first unit also supplies the efficiency; then j &lt; rate / efficiency + 1 adds
        /// more. Example: rate 10 and efficiency 4 give 3.5, so j runs 0 to 3 and adds 4 more, 5 in
        /// all. Efficiency must be positive.
        /// </summary>
        private void AddUnitsInQueue(GameObject unit, float pointBySec, int i, Queue<Unit> queue, Vector3 unitStartPoint, bool isPlayer)
        {
            Unit newObj = EnqueueNewObject(i, queue, unit, unitStartPoint, isPlayer);
            var efficiency = newObj.GetUnitEfficiency();

            for (int j = 0; j < pointBySec / efficiency + 1; j++)
            {
                EnqueueNewObject(i, queue, unit, unitStartPoint, isPlayer);
            }
        }

        internal void InitPlayerUnit(GameObject unit, int index)
        {
            var playerObjects = new Queue<Unit>();
            // The player rate is one point per ScoreIncreaseTime.
            AddUnitsInQueue(unit, 1 / _gameScope.ScoreIncreaseTime, index, playerObjects, _playerStartPoint, true);
            _playerObjectPool.Add(index, playerObjects);
        }

        private Unit EnqueueNewObject(int i, Queue<Unit> queue, GameObject gameObject, Vector3 unitStartPoint, Boolean isPlayer)
        {
            var newObj = _unitCreator.Create(isPlayer, gameObject, unitStartPoint, _gameScope, i);
            queue.Enqueue(newObj);
            return newObj;
        }

        /// <summary>
        /// Throws when the queue is empty; an index with no pool makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public Unit PeekEnemy(int i)
        {
            if (_enemyObjectPool[i].Count > 0)
                return _enemyObjectPool[i].Peek();
            else
                throw new Exception("Пока не создан");
        }
        public Unit DequeueEnemy(Int32 i, GameObject enemy)
        {
            return Dequeue(i, enemy, _enemyObjectPool, _enemyObjectInUse, _enemyStartPoint, false);
        }

        private Unit Dequeue(int i, GameObject enemy, Dictionary<int, Queue<Unit>> objectPool,
            Dictionary<int, List<Unit>> objectInUse, Vector3 unitStartPoint, bool isPlayer)
        {
            Unit obj;
            // With no idle unit a new one is made, so the pool grows; Enqueue later keeps it.
            if (objectPool[i].Count == 0)
            {
                obj = _unitCreator.Create(isPlayer, enemy, unitStartPoint, _gameScope, i);
            }
            else
            {
                obj = objectPool[i].Dequeue();
            }
            
            _unitCreator.ReInit(isPlayer, obj.transform.gameObject, unitStartPoint, _gameScope);

            // The in-use list is created the first time an index is dequeued; Enqueue relies on it
            // already existing.
            if (!objectInUse.ContainsKey(i))
                objectInUse.Add(i, new List<Unit>());

            objectInUse[i].Add(obj);

            // Uses the same lock as Enqueue, so a unit can't be parked and queued again while it
            // is being set moving.
            lock (obj.DieLockObject)
            {
                var moveTarget = obj.GetMoveTarget();
                if (moveTarget != null)
                    obj.MoveMode(moveTarget.Value, true);
                else
                    obj.Stay();
            }

            return obj;
        }

        public Unit DequeuePlayerUnit(int index, GameObject unit)
        {
            return Dequeue(index, unit, _playerObjectPool, _playerObjectInUse, _playerStartPoint, true);
        }


        public void EnqueueEnemy(Unit unit)
        {
            Enqueue(unit, _enemyObjectInUse, _enemyObjectPool);
        }

        public void EnqueuePlayer(Unit unit)
        {
            Enqueue(unit, _playerObjectInUse, _playerObjectPool);
        }

        private void Enqueue(Unit unit, Dictionary<int, List<Unit>> queueObjectInUse, Dictionary<int, Queue<Unit>> queueObjectPool)
        {
            lock (unit.DieLockObject)
            {
                unit.Wait();
                // Found by unit.Index, so the unit must have been dequeued from this same side.
                queueObjectInUse[unit.Index].Remove(unit);
                queueObjectPool[unit.Index].Enqueue(unit);
            }
        }

        /// <summary>
        /// Sums damage per second only over in-use enemies with positive health; pooled units are
        /// gone from the in-use lists and don't count.
        /// </summary>
        public float GetEnemySumEfficiencies()
        {
            float currentUnitHealth = 0;
            float sumEfficiencies = 0;
            var enemies = _enemyObjectInUse.SelectMany(e => e.Value);

            foreach (var enemy in enemies)
            {
                currentUnitHealth = enemy.GetHealthPlas();
                if (currentUnitHealth > 0)
                {
                    sumEfficiencies += enemy.GetDamagePerSecondPlas();
                }
            }
            return sumEfficiencies;
        }
    }
}
