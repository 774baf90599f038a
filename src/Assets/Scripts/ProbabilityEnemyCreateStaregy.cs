/*
 * Spawns enemies on a shrinking timer and picks each prefab from a fixed distribution computed
 * once from the game level. The constructor builds running totals over the enemy list that peak
 * around an index proportional to the level, and GetUnitForCreating maps a uniform draw onto them.
 * When the timer runs out, CreateIfNeed puts the boss into its call state and spawns through
 * UnitCreator, and CreateEnemy resets the timer from the elapsed level time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
    public class ProbabilityEnemyCreateStaregy
    {
        private const double MinProbability = 0.1;
        private const int MaxLevel = 100;
        private const float WidthConst = 3;
        private const float MinEnemyCreateInterval = 1;

        private UnitCreator _unitCreator;

        private float _enemyCreateTime;
        private List<GameObject> _enemies;
        private Vector3 _enemyStartPoint;
        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private float _enemyCreateInterval;
        private readonly Boss _boss;
        private readonly int _gameLevel;
        private float _levelDurationTime;
        private List<Pair<double, GameObject>> _unitsByProbabilityRanges;

        public ProbabilityEnemyCreateStaregy(List<GameObject> enemies, Vector3 enemyStartPoint, GameScope gameScope, List<ITarget> enemyUnits, float enemyCreateInterval, Boss boss, int gameLevel)
		{
            _enemies = enemies;
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            _enemyCreateInterval = enemyCreateInterval;
            _boss = boss;
            _gameLevel = gameLevel;
           
            _unitCreator = new UnitCreator();
            _enemyCreateTime = 0f;
           
            _levelDurationTime = 0f;
            _unitsByProbabilityRanges = new List<Pair<double, GameObject>>();
            InitProbabilityRanges(_gameLevel, _enemies.Count);
        }

        private void InitProbabilityRanges(int gameLevel, int enemiesCount)
        {
            // Example: level 50 with 10 enemies gives a centre of 5 and a width of 1.5.
            float matExpect = gameLevel * enemiesCount / (float)MaxLevel;
            float widthConst = gameLevel * WidthConst / (float)MaxLevel;
            for (var i = 0; i < enemiesCount; i++)
            {
                // A peaked weight of 1/((i - centre)²/width + 1). In the example, indices 5, 4, 3
                // and 2 get 1, 0.6, 0.27 and 0.14, and index 1 gets 0.086, which falls under the
                // 0.1 floor and is dropped.
                var prob = 1 / (Math.Pow(i - matExpect, 2) / widthConst + 1);
                if (prob > MinProbability)
                {
                    _unitsByProbabilityRanges.Add(new Pair<double, GameObject>(prob, _enemies[i]));
                }
            }
            // Scales the kept weights to sum to 1 before turning them into running totals.
            var k = 1/_unitsByProbabilityRanges.Sum(p => p.First);
            foreach (var p in _unitsByProbabilityRanges)
            {
                p.First *= k;
            }

            for (int i = 1; i < _unitsByProbabilityRanges.Count; i++)
            {
                _unitsByProbabilityRanges[i].First += _unitsByProbabilityRanges[i - 1].First;
            }
            // Forces the last total to exactly 1, so rounding cannot leave a draw of 1 without a
            // match.
            _unitsByProbabilityRanges[_unitsByProbabilityRanges.Count - 1].First = 1;
        }


        public void CreateIfNeed(float deltaTime)
        {
            _levelDurationTime += deltaTime;
            if (_enemyCreateTime <= 0f)
            {
                _boss.SetBossCallState();
                CreateEnemy();
            }
            else
            {
                // The countdown uses Unity's Time.deltaTime, while the level time above uses the
                // deltaTime argument.
                _enemyCreateTime -= Time.deltaTime;
            }
        }

        private void CreateEnemy()
        {
            var enemy = _unitCreator.Create(false, GetUnitForCreating(), _enemyStartPoint, _gameScope, 0);

            _enemyUnits.Add(enemy.GetComponent<ITarget>());

            // The interval shrinks by one second per minute of level time, down to 1. For example,
            // 5 seconds after 2 minutes gives 3.
            _enemyCreateTime = Math.Max(_enemyCreateInterval - _levelDurationTime / (60f), MinEnemyCreateInterval);
        }

        private GameObject GetUnitForCreating()
        {
            float range = UnityEngine.Random.Range(0f, 1f);
            foreach (var p in _unitsByProbabilityRanges)
            {
                if (range <= p.First)
                {
                    return p.Second;
                }
            }

            throw new Exception("Не определен юнит для создания! range: " + range);
        }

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
