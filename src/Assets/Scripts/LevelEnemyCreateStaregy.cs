/*
 * Spawns enemies for the current level on a countdown, walking through the level's waves one unit
 * at a time. CreateIfNeed runs each frame with the elapsed time. When the countdown reaches zero
 * it spawns the current unit and asks SetActualUnitAndGetCreateTime for the next delay, which
 * moves to the next unit, repeats the wave, moves to the next wave or jumps back to the loop
 * start. New units go into the shared enemy list, whose count also holds back waves that wait for
 * enemies to die.
 */
using System.Collections.Generic;
using Assets.Scripts.GameObjects;
using UnityEngine;

namespace Assets.Scripts
{
    public class LevelEnemyCreateStaregy
    {
        private UnitCreator _unitCreator;
        private float _enemyCreateTime;
        private Vector3 _enemyStartPoint;
        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private readonly Boss _boss;
        private Level _level;
        private Wave[] _waves;
        private int _currentWaveId;
        private int _currentUnitInWaveId;
        private Wave _currentWave;
        private int _executedRepeatCount;
        private float _currentWaveRepeateInterval;
        /// <summary>
        /// Cleared on moving to a new wave so StartWhenAllDie holds it back again; _isWaveFinished
        /// is set after each full pass for RepeateWhenAllDie.
        /// </summary>
        private bool _isWaveStarted = false;
        private bool _isWaveFinished = false;
        /// <summary>
        /// Number of finished loops; each one shortens every scaled delay by a further
        /// LoopRepeateDeltaInterval share of its length.
        /// </summary>
        private int _loopRepeatCount = 0;

        public LevelEnemyCreateStaregy(Vector3 enemyStartPoint, GameScope gameScope, List<ITarget> enemyUnits, Boss boss)
        {
            // gameScope.Level is 1-based, so level 3 reads index 2. The level needs at least one
            // wave, since wave 0 is read right away.
            _level = gameScope.GetLevels()[gameScope.Level - 1].GetComponent<Level>();
            _waves = new Wave[_level.Waves.Length];
            int i = 0;
            foreach (var wave in _level.Waves)
            {
                _waves[i++] = wave.GetComponent<Wave>();
            }
            _currentWave = _waves[_currentWaveId];
            _currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;
            _enemyStartPoint = enemyStartPoint;
            _gameScope = gameScope;
            _enemyUnits = enemyUnits;
            _boss = boss;
            _unitCreator = new UnitCreator();
            // The first spawn waits for the first wave's start interval.
            _enemyCreateTime = _currentWave.WaveStartInterval;
        }


        public void CreateIfNeed(float deltaTime)
        {
            // While a wave waits for deaths, nothing happens until the enemy list holds one entry
            // or none; after that the flags let the countdown run.
            if ((!_isWaveStarted && _currentWave.StartWhenAllDie) || _isWaveFinished && _currentWave.RepeateWhenAllDie)
            {
                if (_enemyUnits.Count > 1)
                    return;
            }
            _isWaveStarted = true;
            _isWaveFinished = false;

            // Any leftover negative time is dropped, because the timer is replaced, not added to.
            if (_enemyCreateTime <= 0)
            {
                _boss.SetBossCallState();
                CreateEnemy();
                _enemyCreateTime = SetActualUnitAndGetCreateTime();
            }
            else
            {
                _enemyCreateTime -= deltaTime;
            }
        }



        //время создания
        private float SetActualUnitAndGetCreateTime()
        {
            // Units remain in this wave: move to the next one and wait for the interval stored
            // after the unit just spawned. Example: UnitCreateIntervals[0] = 2 on the second pass
            // (one repeat done) with WaveRepeateDeltaInterval 0.1 and no loops gives 2 − 0.2 =
            // 1.8.
            if (_currentWave.Units.Length - 1 > _currentUnitInWaveId)
            {
                _currentUnitInWaveId++;
                float delta = CalcDeltaCeateTime(_executedRepeatCount, _currentWave.WaveRepeateDeltaInterval);
                float createInterval = _currentWave.UnitCreateIntervals[_currentUnitInWaveId - 1];
                return CalculateCreateTimeUseDelta(createInterval, delta);
            }
            else
            {
                // Repeats remain, or this is the last wave of a non-looping level. That last wave
                // always takes this branch, so it keeps repeating for the rest of play.
                if (_executedRepeatCount < _currentWave.RepeatCount || (_currentWaveId == _waves.Length - 1 && !_level.Loop))
                {
                    _isWaveFinished = true;
                    _currentUnitInWaveId = 0;
                    _executedRepeatCount++;
                    var delta = CalcDeltaCeateTime(_executedRepeatCount, _currentWave.WaveRepeateDeltaInterval);
                    _currentWaveRepeateInterval = CalculateCreateTimeUseDelta(_currentWave.WaveRepeateInterval, delta);
                    return _currentWaveRepeateInterval;
                }
                else if (_executedRepeatCount >= _currentWave.RepeatCount && _currentWaveId == _waves.Length - 1 && _level.Loop)
                {
                    _isWaveFinished = true;
                    _currentUnitInWaveId = 0;
                    _executedRepeatCount = 0;
                    _loopRepeatCount++;
                    _currentWaveId = _level.LoopStartWave;
                    _currentWave = _waves[_currentWaveId];
                    _currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;
                    var val = _currentWave.WaveStartInterval + _level.LoopRepeateInterval;
                    return CalculateCreateTimeUseDelta(val, 0);
                }
                else
                {
                    // Move to the next wave; its start interval is used unscaled.
                    _isWaveStarted = false;
                    _isWaveFinished = false;
                    _currentWaveId++;
                    _currentUnitInWaveId = 0;
                    _executedRepeatCount = 0;
                    _currentWave = _waves[_currentWaveId];
                    _currentWaveRepeateInterval = _currentWave.WaveRepeateInterval;
                    return _currentWave.WaveStartInterval;
                }
            }
        }

        /// <summary>
        /// Computes interval × (1 − delta − LoopRepeateDeltaInterval × loops). Example: 3 with
        /// delta 0.2, loop delta 0.1 and 2 loops gives 3 × 0.6 = 1.8. A result at or below zero
        /// spawns on the next call.
        /// </summary>
        private float CalculateCreateTimeUseDelta(float createInterval, float delta)
        {
            return createInterval - createInterval * delta - createInterval * _level.LoopRepeateDeltaInterval * _loopRepeatCount;
        }

        private float CalcDeltaCeateTime(int executedRepeatCount, float waveRepeateDeltaInterval)
        {
            return executedRepeatCount * waveRepeateDeltaInterval;
        }

        //Создание объекта-врага
        private void CreateEnemy()
        {
            // Spawns the unit at the current index; the caller moves the index forward afterwards.
            GameObject unitForCreating = GetUnitForCreating();
            var newEnemy = _unitCreator.Create(false, unitForCreating, _enemyStartPoint, _gameScope, 0);
            _enemyUnits.Add(newEnemy.GetComponent<ITarget>());
        }

        private GameObject GetUnitForCreating()
        {
            return _currentWave.Units[_currentUnitInWaveId];
        }

        /// <summary>
        /// Simple generic holder of two settable values.
        /// </summary>
        public class Pair<T, U>
        {
            public Pair()
            {
            }

            public Pair(T first, U second)
            {
                this.First = first;
                this.Second = second;
            }

            public T First { get; set; }
            public U Second { get; set; }
        };
    }
}
