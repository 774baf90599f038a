/*
 * Picks and spawns enemies from an object pool by weighted random choice. Each pooled unit's
 * weight starts as the reciprocal of its efficiency, so cheaper units come up more often. The
 * constructor fills the pool from the first _unitCountInLevel prefabs and then builds
 * _unitsByProbabilityRanges, a list of running totals that GetUnitIdForCreating searches with a
 * random draw. Each draw cuts the chosen unit's weight by 30%, and CorrectProbabilities spreads
 * that amount over other units, so a unit picked repeatedly grows less likely. Outside test mode,
 * CreateIfNeed spawns one batch on its first call and nothing after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = System.Object;
using System.IO;

namespace Assets.Scripts
{
    public class Probability1EnemyCreateStaregy : IEnemyCreateStaregy
    {
        private UnitCreator _unitCreator;
        /// <summary>
        /// Equals 64; the constructor divides it by the enemy count to get unitLevelStep.
        /// </summary>
        private double _levelCount = 1 << 6;
        private float _pointBySec = 2.4f;
        private int _maxUnitWaitTime = 65;
        private float _enemyCreateTime;
        private List<GameObject> _enemies;
        private Vector3 _enemyStartPoint;
        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private readonly Action BossCallAction;
        private readonly int _gameLevel;
        private float _levelDurationTime;
        /// <summary>
        /// Entry i holds the running total of Probability over entries 0..i in First, so a draw in
        /// [0, _probabilitySum] lands on one unit.
        /// </summary>
        private List<Pair<float, UnitProbInfo>> _unitsByProbabilityRanges;
        private Dictionary<int, float> _unitsEfficiencies;
        private int _unitCountInLevel;
        /// <summary>
        /// Total of all weights and the upper end of every draw.
        /// </summary>
        private float _probabilitySum;
        private int _nextUnitId = 0;
        private float _points = 0;
        private double _previousPointKoef;
        private int _wavesNum = 0;
        /// <summary>
        /// Guards only the assignment of _isCreated, not the spawning that follows it.
        /// </summary>
        private object _createLock = new object();
        private double _usedPointKoef = 0;
        private float _previousInitCreateTime = 0;
        private int _firstWaveUnitLimit;
        private float _firstWaveProbabilitySum;
        private bool _isCreated;

        public Probability1EnemyCreateStaregy(List<GameObject> enemies, Vector3 enemyStartPoint, GameScope gameScope, List<ITarget> enemyUnits, Action bossCallAction, int gameLevel)
		{
            _enemies = enemies;
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            BossCallAction = bossCallAction;
            _gameLevel = gameLevel;

            _unitCreator = new UnitCreator();
            _enemyCreateTime = 0f;
           
            // With 8 enemies, the step is 64 / 8 = 8.
            var unitLevelStep = _levelCount / _enemies.Count;

            // Sets _unitCountInLevel to 1, whatever the step and the level are.
            InitUnitCountInLevel(unitLevelStep, _gameLevel);

            // Only the first _unitCountInLevel prefabs go into the pool, and the pool is given the
            // initial 2.4 rate, which InitProbabilityRanges replaces later.
            _gameScope.ObjectPooler.InitEnemiesObjectPool(_enemies.GetRange(0, _unitCountInLevel), _pointBySec);

            // Must run after the pool is filled, because it reads units back with PeekEnemy.
            InitProbabilityRanges();
        }

        /// <summary>
        /// Returns the highest efficiency among pooled units 0.._unitCountInLevel-1. With logging
        /// on, it writes one tab-separated row per unit: index, efficiency, efficiency per level
        /// point per second, and that value divided by 1.3.
        /// </summary>
        private float GetMaxUnitPrice(bool logOn, StreamWriter sw, float levelPointsInSec)
        {
            var max = this._gameScope.ObjectPooler.PeekEnemy(0).GetUnitEfficiency();
            if(logOn)
            {
                var writMax = max/levelPointsInSec;
                sw.WriteLine("\t \t \t" + 0 + "\t \t"  + max.ToString("#.##") + "\t" + (writMax).ToString("#.##") + "\t" + (writMax / 1.3).ToString("#.##"));
            }
            
            for (int i = 1; i < _unitCountInLevel; i++)
            {
                var val = this._gameScope.ObjectPooler.PeekEnemy(i).GetUnitEfficiency();
                if (logOn)
                {
                    var writVal = val/levelPointsInSec;
                    sw.WriteLine("\t \t \t" + i + "\t \t"  + val.ToString("#.##") + "\t" + (writVal).ToString("#.##") + "\t" + (writVal / 1.3).ToString("#.##"));
                }

                if (max < val)
                {
                    max = val;
                }
            }

            return max;
        }

        private void InitUnitCountInLevel(double unitLevelStep, int gameLevel)
        {
            _unitCountInLevel = 1;
        }

        private void InitProbabilityRanges()
        {
            _unitsByProbabilityRanges = new List<Pair<float, UnitProbInfo>>();
            _unitsEfficiencies = new Dictionary<int, float>();
            _probabilitySum = 0;

            // The first wave is limited to the same number of units as the level, with a floor of
            // one.
            _firstWaveUnitLimit = _unitCountInLevel;
            if (_firstWaveUnitLimit == 0)
            {
                _firstWaveUnitLimit = 1; // Задел на будущее
            }

            for (var i = 0; i < _unitCountInLevel; i++)
            {
                var enemy = _gameScope.ObjectPooler.PeekEnemy(i);
                var unit = enemy.GetComponent<Unit>();
                var efficiency = unit.GetUnitEfficiency();

                float divisionFoef = GetDevisionFoef(i);

                // The divisor is 1, so the weight is just 1/efficiency; efficiencies 2 and 4 give
                // weights 0.5 and 0.25 and running totals 0.5 and 0.75.
                float prob = (1 / efficiency) / divisionFoef;
                _probabilitySum += prob;

                if (i < _firstWaveUnitLimit)
                {
                    _firstWaveProbabilitySum += prob;
                }
                // Adds the running total so far, making the list ascending for the search in
                // GetUnitIdForCreating.
                _unitsByProbabilityRanges.Add(new Pair<float, UnitProbInfo>(_probabilitySum, new UnitProbInfo { UnitId = i, Probability = prob }));
                _unitsEfficiencies.Add(i, efficiency);
            }

            // The per-second point rate is the level's points per second divided by 23.
            _pointBySec = _gameScope.GetLevels()[_gameLevel].GetComponent<Level>().LevelPointsInSec/23;

            // Picks the first unit in advance, which needs the ranges built above.
            _nextUnitId = GetUnitIdForCreating();
            // Points start at the efficiency of the first dictionary entry.
            _points = _unitsEfficiencies.First().Value;
        }

        private float GetDevisionFoef(int unitIndex)
        {
            return 1f;
        }

        /// <summary>
        /// When the scope allows creation only by button, nothing spawns here and units come only
        /// from CreateTestUnit.
        /// </summary>
        public void CreateIfNeed(float deltaTime)
        {
            if (_gameScope.IsTestCreateOnlyByButton)
                return;

            // Only the first call spawns; later calls return without doing anything.
            if (!_isCreated)
            {
                lock (_createLock)
                {
                    _isCreated = true;
                }

                int i = 0;
                // Spawns one enemy per entry in _enemies, each from pool slot 0 with prefab
                // _enemies[0], and draws a new _nextUnitId after each spawn.
                foreach (var unit in _enemies)
                {
                    var enemyGo = _gameScope.ObjectPooler.DequeueEnemy(0, _enemies[0]);
                    _enemyUnits.Add(enemyGo.GetComponent<ITarget>());

                    _nextUnitId = GetUnitIdForCreating();
                }
                
            }
        }

        /// <summary>
        /// Spawns the unit chosen in advance, then draws the next one, so _nextUnitId is always
        /// ready before the next spawn.
        /// </summary>
        private void CreateEnemy()
        {
            var enemyGo = _gameScope.ObjectPooler.DequeueEnemy(_nextUnitId, _enemies[_nextUnitId]);
            _enemyUnits.Add(enemyGo.GetComponent<ITarget>());

            _nextUnitId = GetUnitIdForCreating();
        }

        /// <summary>
        /// Spawns from pool slot 0 whether or not the test-only flag is set.
        /// </summary>
        public void CreateTestUnit()
        {
            var enemyGo = _gameScope.ObjectPooler.DequeueEnemy(0, _enemies[0]);
            _enemyUnits.Add(enemyGo.GetComponent<ITarget>());

            _nextUnitId = GetUnitIdForCreating();
        }

        private int GetUnitIdForCreating()
        {
            int newUnitId = -1;
            // Unity's float Random.Range includes both ends, so the draw can equal the total and
            // still match the last bound.
            float range = Random.Range(0, GetProbabilityLimitByWave(_wavesNum));
            float curProb = 0;
            var count = _unitsByProbabilityRanges.Count;
            float delta = 0;
            for (var index = 0; index < count; index++)
            {
                var p = _unitsByProbabilityRanges[index];
                // Takes the first running total that is at least the draw; the unit whose range
                // contains the draw wins.
                if (range <= p.First && newUnitId == -1)
                {
                    newUnitId = p.Second.UnitId;
                    // The chosen unit loses 30% of its weight, for example 1.0 becomes 0.7 with a
                    // delta of 0.3.
                    delta = p.Second.Probability * 0.3f;
                    p.Second.Probability -= delta;
                    break;
                }
            }
            // When the last unit is picked, its weight is cut but the delta is not handed to the
            // others.
            if (newUnitId != count - 1)
            {
                CorrectProbabilities(delta, count, newUnitId, curProb);
            }

            if (newUnitId == -1)
            {
                throw new Exception("Не определен юнит для создания! range: " + range);
            }

            return newUnitId;
        }

        /// <summary>
        /// Hands probDelta to every unit except the picked one and the last, then rebuilds all
        /// running totals starting from probSum.
        /// </summary>
        private void CorrectProbabilities(float probDelta, int unitsCount, int newUnitId, float probSum)
        {
            // The delta is shared among unitsCount - 2 units. With 4 units and unit 1 losing 0.3,
            // units 0 and 2 each gain 0.15, and the total stays the same.
            probDelta = probDelta / (unitsCount - 2);
            for (var index = 0; index < unitsCount; index++)
            {
                var p1 = _unitsByProbabilityRanges[index];
                if (index != newUnitId && index != unitsCount - 1)
                {
                    p1.Second.Probability += probDelta;
                }

                probSum += p1.Second.Probability;
                // Running totals are written back in place, so later searches see the new ranges.
                p1.First = probSum;
            }
            _probabilitySum = probSum;
        }

        /// <summary>
        /// Returns the full weight total for every wave number.
        /// </summary>
        private float GetProbabilityLimitByWave(int wavesNum)
        {
            return _probabilitySum;
        }

        /// <summary>
        /// First is mutable so that the running totals can be updated in place.
        /// </summary>
        public class Pair<T, U>
        {
            public Pair()
            {
            }

            public Pair(T first, U second)
            {
                First = first;
                Second = second;
            }

            public T First { get; set; }
            public U Second { get; set; }
        }
    }
}
