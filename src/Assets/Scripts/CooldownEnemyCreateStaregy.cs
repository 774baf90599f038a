/*
 * Paces enemy spawns for one level by earning points over time and spending them on units whose
 * cooldowns have run out. The constructor narrows the unit list to this level's count, sorts it
 * cheapest first and drops units costing under one second of income. It then fills the object pool
 * from that list and calls Init, which builds per-index cost and cooldown tables by reading the
 * pool by index. Each frame, CreateIfNeed lets IncPonts earn points and tick cooldowns only while
 * LogFunc is positive, and a new wave is counted each time that curve turns positive again. A
 * chosen unit stays chosen until the points cover its cost; CreateEnemy then spawns it and resets
 * its cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace Assets.Scripts
{
    public class CooldownEnemyCreateStaregy : IEnemyCreateStaregy
    {
        private float _enemyCreateTime;
        /// <summary>
        /// Unit prefabs kept for this level; a unit's index here is its id in every dictionary
        /// below.
        /// </summary>
        private List<GameObject> _enemies;
        private readonly System.Action BossCallAction;
        private readonly int _gameLevel;
        private readonly Text _waveNum;

        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private float _levelDurationTime;
        /// <summary>
        /// Per unit id, the efficiency capped by _maxUnitWaitTime; it is both the point cost of a
        /// spawn and the cooldown the unit restarts from.
        /// </summary>
        private Dictionary<int, float> _unitsStartCooldown;
        /// <summary>
        /// Lowered only while LogFunc is positive; a value at or below zero makes the unit
        /// eligible.
        /// </summary>
        private Dictionary<int, float> _unitsCooldown;
        private Dictionary<int, int> _unitsIncomes;
        private int _unitCountInLevel;
        private float _points;
        private double _levelCount = 64;
        private double _previousPointKoef;
        private float _pointBySec = 2.4f;
        private int _maxUnitWaitTime = 65;
        private int _wavesNum;
        /// <summary>
        /// Sum of every absolute change of LogFunc on positive frames; it never falls, so income
        /// keeps rising through the level.
        /// </summary>
        private double _usedPointKoef;
        private int _firstWaveUnitLimit;
        private float[] _wavesKoefs;
        /// <summary>
        /// Chosen id, kept until that unit spawns; -1 means none is chosen.
        /// </summary>
        private int _unitIdForCreation = -1;
        private List<int> _unitsNotInFirstWave;
        private List<bool> _enemyUnitsNotInFirstWave;
        private float _levelMinCooldown = 1;

        /// <summary>
        /// Order matters: the list is filtered before the pool is filled from it, and the pool is
        /// filled before Init reads it by index.
        /// </summary>
        public CooldownEnemyCreateStaregy(List<GameObject> enemies, GameScope gameScope, List<ITarget> enemyUnits, System.Action bossCallAction, int gameLevel, Text waveNum)
        {
            _gameLevel = gameLevel;
            _waveNum = waveNum;
            var currentLevel = gameScope.GetLevels()[_gameLevel].GetComponent<Level>();
            _enemies = currentLevel.UseLocalUnits ? new List<GameObject>(currentLevel.Enemies) : enemies;
            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            BossCallAction = bossCallAction;
            _enemyCreateTime = 0f;

            var levelsLog = "";
            var lvls = gameScope.Levels.GetComponent<LevelRepository>().Levels;
            // Logs, for each level up to MaxLevel, how many units the minimum-cost rule would drop
            // and keep; it slices this level's list, so GetRange throws if any level needs more
            // units than the list holds.
            for (int i = 0; i < StaticParams.MaxLevel; i++)
            {
                var points = lvls[i].GetComponent<Level>().LevelPointsInSec / 23;
                var args = InitUnitCountInLevel(i, currentLevel, _gameScope.GetUnitLevelsDistribution());
                var unitCountInLevel = args.UnitCountInLevel;
                var droppedUnits = _enemies.GetRange(0, unitCountInLevel).Where(u => u.GetComponent<Unit>().GetUnitEfficiency() / points < _levelMinCooldown);
                var keptUnits = _enemies.GetRange(0, unitCountInLevel).Where(u => u.GetComponent<Unit>().GetUnitEfficiency() / points >= _levelMinCooldown);
                levelsLog += "Ó" + i + " " + droppedUnits.Count() + " " + keptUnits.Count() + "\n";
            }
            Debug.Log(levelsLog);
            var levelArgs = InitUnitCountInLevel(_gameLevel, currentLevel, _gameScope.GetUnitLevelsDistribution());
            _unitCountInLevel = levelArgs.UnitCountInLevel;
            var levelInfo = Repository.Repository.GetLevelInfo(_gameLevel);
            // Income comes from the stored level info, not from the Level component's
            // LevelPointsInSec used in the log above.
            _pointBySec = levelInfo.LevelPointInSec / 23;
            // Keeps the first N units, cheapest first, and drops any costing under
            // _levelMinCooldown seconds of income: at _pointBySec 2, efficiency 1.5 gives 0.75, so
            // that unit is dropped.
            _enemies = _enemies.GetRange(0, _unitCountInLevel).OrderBy(u => u.GetComponent<Unit>().GetUnitEfficiency()).Where(u => u.GetComponent<Unit>().GetUnitEfficiency() / _pointBySec >= _levelMinCooldown).ToList();
            _enemyUnitsNotInFirstWave = _enemies.Select(e => e.GetComponent<UnitLevel>()).Select(e => e != null && e.NotInFirstWave).ToList();
            _unitCountInLevel = _enemies.Count;
            _gameScope.ObjectPooler.InitEnemiesObjectPool(_enemies, _pointBySec);
            Init();
            ShowWaveNum();
        }

        private float GetMaxUnitPrice(bool logOn, System.IO.StreamWriter sw, float levelPointsInSec)
        {
            var max = _gameScope.ObjectPooler.PeekEnemy(0).GetUnitEfficiency();
            if (logOn)
            {
                float maxPointBySec = max / levelPointsInSec;
                sw.WriteLine("\t \t \t" + 0 + "\t \t" + max.ToString("#.##") + "\t" + maxPointBySec.ToString("#.##") + "\t" + (maxPointBySec / 1.3).ToString("#.##"));
            }
            for (int i = 1; i < _unitCountInLevel; i++)
            {
                var val = _gameScope.ObjectPooler.PeekEnemy(i).GetUnitEfficiency();
                if (logOn)
                {
                    float pointBySec = val / levelPointsInSec;
                    sw.WriteLine("\t \t \t" + i + "\t \t" + val.ToString("#.##") + "\t" + pointBySec.ToString("#.##") + "\t" + (pointBySec / 1.3).ToString("#.##"));
                }
                if (max < val) max = val;
            }
            return max;
        }

        /// <summary>
        /// Walks the distribution from its last entry back. Each entry starting at or below the
        /// running level adds one unit per full Step levels, and the running level then drops to
        /// that entry's levelFrom. One base unit is added, and the last remainder becomes the step,
        /// raised to 1 if it is zero. With entries (from 0, step 5) and (from 10, step 3) at level
        /// 17, the count is 2 + 2 + 1 = 5 and the step is 1. Levels with their own units return
        /// their count and step 1.
        /// </summary>
        public static UnitCountInLevelModel InitUnitCountInLevel(int gameLevelIndex, Level currentLevel, List<UnitLevelsDistributionItem> unitLevelsDistribution)
        {
            if (currentLevel.UseLocalUnits)
            {
                return new UnitCountInLevelModel(currentLevel.Enemies.Length, 1);
            }

            var currentGameLevelIndex = gameLevelIndex;
            var unitCountInlevel = 0;
            var step = 0;

            for (int j = unitLevelsDistribution.Count - 1; j >= 0; j--)
            {
                var item = unitLevelsDistribution[j];

                if (currentGameLevelIndex >= item.levelFrom)
                {
                    var levelDelta = currentGameLevelIndex - item.levelFrom;

                    var stepCount = (int)System.Math.Truncate((double)(levelDelta) / item.Step);

                    step = levelDelta - stepCount * item.Step;

                    unitCountInlevel += stepCount;

                    currentGameLevelIndex = item.levelFrom;
                }
            }

            unitCountInlevel++;

            if (step <= 0)
            {
                step = 1;
            }

            return new UnitCountInLevelModel(unitCountInlevel, step);
        }

        /// <summary>
        /// A unit's starting cooldown equals its cost, so at _pointBySec 2 a unit costing 20 first
        /// becomes eligible after 10 seconds of positive LogFunc.
        /// </summary>
        private void Init()
        {
            _unitsNotInFirstWave = new List<int>();
            var units = new Dictionary<int, float>();
            _unitsCooldown = new Dictionary<int, float>();
            _unitsStartCooldown = new Dictionary<int, float>();
            _unitsIncomes = new Dictionary<int, int>();
            for (int i = 0; i < _unitCountInLevel; i++)
            {
                var unit = _gameScope.ObjectPooler.PeekEnemy(i);
                var component = unit.transform.GetComponent<UnitLevel>();
                if (component != null)
                {
                    if(component.NotInFirstWave) _unitsNotInFirstWave.Add(i);
                }
                var unitEfficiency = unit.GetUnitEfficiency();
                // At _pointBySec 2, efficiency 200 means 100 seconds, which is over the 65 cap, so
                // the cost becomes 130.
                if (unitEfficiency / _pointBySec > _maxUnitWaitTime)
                {
                    unitEfficiency = _maxUnitWaitTime * _pointBySec;
                }
                units.Add(i, unitEfficiency);
                _unitsStartCooldown.Add(i, unitEfficiency);
                _unitsIncomes.Add(i, 0);
            }
            _firstWaveUnitLimit = _unitCountInLevel - 1;
            _wavesKoefs = _gameScope.GetLevels()[_gameLevel].GetComponent<Level>().WavesKoefs;
            if (_firstWaveUnitLimit <= 0) _firstWaveUnitLimit = 1;

            var sortedByCooldown = units.OrderBy(u => u.Value);
            foreach (var item in sortedByCooldown)
            {
                _unitsCooldown.Add(item.Key, item.Value);   
            }
            _points = 0;
        }

        public void CreateIfNeed(float deltaTime)
        {
            _levelDurationTime += deltaTime;
            var koef = IncPonts(deltaTime);

            // Stored only after IncPonts has run, because IncPonts compares the new value against
            // the old one.
            _previousPointKoef = koef;

            if (SetUnitIdForCreation())
            {
                var unitStartCooldown = _unitsStartCooldown[_unitIdForCreation];
                // The chosen unit blocks all others until it is affordable, even if a cheaper one
                // becomes eligible meanwhile.
                if (unitStartCooldown <= _points)
                {
                    _points -= unitStartCooldown;
                    CreateEnemy();
                }
            }
        }

        /// <summary>
        /// Returns the held choice if there is one. Otherwise it picks the lowest cooldown among
        /// units at or below zero, leaving out NotInFirstWave units during wave 0: cooldowns {0:
        /// -3, 1: -7, 2: 4} pick id 1. Ties go to the first unit enumerated.
        /// </summary>
        private bool SetUnitIdForCreation()
        {
            if (_unitIdForCreation >= 0) return true;
            var units = _unitsCooldown.Where(c => c.Value <= 0 && ((_wavesNum == 0 && !_enemyUnitsNotInFirstWave[c.Key]) || _wavesNum > 0)).ToArray();
            if (!units.Any())
            {
                _unitIdForCreation = -1;
                return false;
            }
            var minCooldown = units.Min(c => c.Value);
            var keyValuePair = units.First(c => c.Value == minCooldown);
            _unitIdForCreation = keyValuePair.Key;
            return true;
        }

        /// <summary>
        /// While LogFunc is zero or below, nothing advances. Otherwise income is _pointBySec ×
        /// deltaTime × (1 + _usedPointKoef) × the wave multiplier: 2 × 0.5 × 1.3 × 1.5 = 1.95
        /// points.
        /// </summary>
        private double IncPonts(float deltaTime)
        {
            var pointKoef = LogFunc();
            if (pointKoef > 0)
            {
                if (_previousPointKoef < 0 && _unitCountInLevel > 1)
                {
                    _wavesNum++;
                    ShowWaveNum();
                }

                var delta = pointKoef - _previousPointKoef;
                _usedPointKoef += System.Math.Abs(delta);

                var full = _pointBySec * deltaTime;
                for (int i = 0; i < _unitsCooldown.Count; i++)
                {
                    _unitsCooldown[i] -= full;
                }
                _points = (float)(_points + (full + full * _usedPointKoef) * GetWaveKoef());
            }
            return pointKoef;
        }

        private void ShowWaveNum()
        {
            if (_waveNum != null)
            {
                _waveNum.text = _wavesNum.ToString();
            }
        }
        
        /// <summary>
        /// With no multipliers the result is 1. Past the end, the last two entries are extended
        /// linearly: [1, 1.2, 1.5] at wave 4 gives 1.5 + 0.3 × 2 = 2.1.
        /// </summary>
        private float GetWaveKoef()
        {
            if (_wavesKoefs == null || !_wavesKoefs.Any()) return 1;
            if (_wavesNum > _wavesKoefs.Length - 1)
            {
                var preLastKoef = _wavesKoefs[Math.Max(_wavesKoefs.Length - 2, 0)];
                var lastKoef = _wavesKoefs[_wavesKoefs.Length - 1];
                return lastKoef + (lastKoef - preLastKoef) * (_wavesNum - (_wavesKoefs.Length - 1));
            }
            return _wavesKoefs[_wavesNum];
        }

        internal class Pair<T, U>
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

        private double Line01Func()
        {
            return (((Math.Sin(Math.Pow(_levelDurationTime + 126, 0.6f)) * (0.1) * (_levelDurationTime + 126)) / 3f) + 2.6f) / 3f;
        }

        private double LogFunc1()
        {
            return ((Math.Log(_levelDurationTime + 120, 2) * (Math.Sin(Math.Pow(_levelDurationTime + 120, 0.6f)) / 3f)) + 2.2f) / 22;
        }
        /// <summary>
        /// The curve is negative only where log2(t + 128.5) × sin((t + 128.5)^0.6) drops below -3,
        /// and the rising log factor deepens those dips over time. At t = 0 it is just above zero.
        /// </summary>
        private double LogFunc()
        {
            return ((Math.Log(_levelDurationTime + 128.5f, 2) * (Math.Sin(Math.Pow(_levelDurationTime + 128.5f, 0.6f)) / 3f)) + 1) / 15;
        }

        /// <summary>
        /// Spawning id 1 of three turns the incomes {0: 4, 1: 2, 2: 0} into {0: 5, 1: 0, 2: 1}, and
        /// that unit's cooldown restarts from its cost.
        /// </summary>
        private void CreateEnemy()
        {
            try
            {
                BossCallAction();

                var unit = _gameScope.ObjectPooler.DequeueEnemy(_unitIdForCreation, _enemies[_unitIdForCreation]);

                _enemyUnits.Add(unit.GetComponent<ITarget>());

                _unitsCooldown[_unitIdForCreation] = _unitsStartCooldown[_unitIdForCreation];
                for (int i = 0; i < _unitsIncomes.Count; i++)
                {
                    if (i != _unitIdForCreation)
                    {
                        _unitsIncomes[i]++;
                    }
                    else
                    {
                        _unitsIncomes[i] = 0;
                    }
                }
                _unitIdForCreation = -1;
            }
            catch (System.Exception e)
            {
                // On an exception the choice is not cleared and the points taken in CreateIfNeed
                // stay spent, so the same unit is tried again later.
                Debug.Log(e);
            }
        }

        public void CreateTestUnit()
        {
        }
    }
}
