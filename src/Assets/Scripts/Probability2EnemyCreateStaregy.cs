/*
 * Spawns enemies from an object pool in waves and pays for each unit with points that build up
 * over time. CreateIfNeed adds points only while the oscillating LogFunc is positive, and it
 * starts a new wave each time that value turns from negative to positive. Each unit is paid for in
 * two halves of its efficiency, one before it spawns and one after, and a timer forces payment
 * after a long wait. The next unit is drawn from bell-shaped running totals built in
 * InitProbabilityRanges and reshaped after every draw. GetProbabilityLimitByWave keeps the last
 * pooled index, which the code treats as the strongest unit, out of wave 0 and caps how often it
 * appears in later waves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;
using Random = UnityEngine.Random;
using Object = System.Object;
using System.IO;

namespace Assets.Scripts
{
    public class Probability2EnemyCreateStaregy : IEnemyCreateStaregy
    {
        
        #region Сбалансированное создание юнитов

        private double _levelCount = 1 << 6;
        private float _pointBySec = 2.4f;
        /// <summary>
        /// Halved with integer division in CreateIfNeed, which gives a wait of 32 seconds.
        /// </summary>
        private int _maxUnitWaitTime = 65;
        #endregion
        private float _enemyCreateTime;
        private List<GameObject> _enemies;
        private GameScope _gameScope;
        private List<ITarget> _enemyUnits;
        private readonly Action BossCallAction;
        private readonly int _gameLevel;
        /// <summary>
        /// UI text that shows the current wave number; it may be null.
        /// </summary>
        private readonly Text _waveNum;
        private float _levelDurationTime;
        private List<Pair<float, UnitProbInfo>> _unitsByProbabilityRanges;
        private Dictionary<int, float> _unitsEfficiencies;
        private int _unitCountInLevel;
        private float _probabilitySum;
        private int _nextUnitId = 0;
        private float _points = 0;
        private double _previousPointKoef;
        private int _wavesNum = 0;
        private double _usedPointKoef = 0;
        private float _previousInitCreateTime = 0;
        private int _firstWaveUnitLimit;
        /// <summary>
        /// True between a spawn and the payment of that unit's second half; while it is set,
        /// nothing new spawns.
        /// </summary>
        private bool _isFirstPayment;
        private int _previousUnitId;
        /// <summary>
        /// Counts strongest-unit spawns per wave number. A key is added when a wave starts, so wave
        /// 0 never has an entry.
        /// </summary>
        private Dictionary<int, int> _strongestUnitsCountByWave;
        private int _maxCountStrongestUnitForSecondWave;
        private float[] _wavesKoefs;
        /// <summary>
        /// Pool indices of units flagged NotInFirstWave; they are redrawn while the wave number is
        /// 0.
        /// </summary>
        private List<int> _unitsNotInFirstWave;

        public Probability2EnemyCreateStaregy(List<GameObject> enemies, GameScope gameScope, List<ITarget> enemyUnits, Action bossCallAction, int gameLevel, Text waveNum)
		{
            _strongestUnitsCountByWave = new Dictionary<int, int>();
            this._gameLevel = gameLevel;

            Level curlevel = gameScope.GetLevels()[_gameLevel].GetComponent<Level>();
            // A level that uses its own units ignores the shared enemy list.
            this._enemies = curlevel.UseLocalUnits ? new List<GameObject>(curlevel.Enemies) : enemies;

            this._gameScope = gameScope;
            this._enemyUnits = enemyUnits;
            this.BossCallAction = bossCallAction;
            this._waveNum = waveNum;

            this._enemyCreateTime = 0f;
           
            UnitCountInLevelModel unitCountInLevelModel = InitUnitCountInLevel(_gameLevel, curlevel, _gameScope.GetUnitLevelsDistribution());
            this._unitCountInLevel = unitCountInLevelModel.UnitCountInLevel;
            _maxCountStrongestUnitForSecondWave = unitCountInLevelModel.MaxCountStrongestUnitForSecondWave;

            // The prefabs go to the pool sorted by ascending efficiency, so a higher pool index
            // means a stronger unit. _pointBySec is still the 2.4 default at this point.
            _gameScope.ObjectPooler.InitEnemiesObjectPool(_enemies.GetRange(0, _unitCountInLevel).OrderBy(u => u.GetComponent<Unit>().GetUnitEfficiency()).ToList<GameObject>(), _pointBySec);

            this.InitProbabilityRanges();

            // Shows wave 0 right away.
            this.ShowWaveNum();
        }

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

        /// <summary>
        /// Counts how many pooled unit kinds a level uses from a list of bands, each with levelFrom
        /// and Step. Example with bands {0, 5} and {10, 3} at level 17: the {10, 3} band gives mod
        /// 7, step 2, remainder 1 and moves kLevel to 10. The {0, 5} band gives mod 10, step 2,
        /// remainder 0. The count is 2 + 2 + 1 = 5, and the allowance of 0 becomes 1.
        /// </summary>
        public static UnitCountInLevelModel InitUnitCountInLevel(int gameLevelIndex, Level currentLevel, List<UnitLevelsDistributionItem> unitLevelsDistribution)
        {

            // A level with its own units uses all of them, with a strongest-unit allowance of 1.
            if (currentLevel.UseLocalUnits)
                return new UnitCountInLevelModel(currentLevel.Enemies.Length, 1);

            int kLevel = gameLevelIndex;
            int unitCountInLevel = 0;
            int maxCountStrongestUnitForSecondWave = 0;
            // Walks the bands from the last one down, and each matching band takes only the levels
            // between its levelFrom and the previous cut.
            for (int index = unitLevelsDistribution.Count - 1;  index >= 0; index--)
            {
                var item = unitLevelsDistribution[index];
                if (kLevel >= item.levelFrom)
                {
                    var mod = kLevel - item.levelFrom;
                    int step = (int)Math.Truncate((double)mod / item.Step);
                    // The remainder is overwritten by each band matched later, so the lowest
                    // matching band decides it.
                    maxCountStrongestUnitForSecondWave = mod - step*item.Step;
                    unitCountInLevel += step;
                    kLevel = item.levelFrom;
                }

            }
            // Adds one for the base unit, so even level 0 has one unit kind.
            unitCountInLevel += 1;
            maxCountStrongestUnitForSecondWave = maxCountStrongestUnitForSecondWave <= 0 ? 1 : maxCountStrongestUnitForSecondWave;
            return new UnitCountInLevelModel(unitCountInLevel, maxCountStrongestUnitForSecondWave);
        }


        private void InitProbabilityRanges()
        {
            _unitsNotInFirstWave = new List<int>();
            _unitsByProbabilityRanges = new List<Pair<float, UnitProbInfo>>();
            _unitsEfficiencies = new Dictionary<int, float>();
            _probabilitySum = 0;

            // Wave 0 may draw only up to index count - 2, which leaves the strongest unit out.
            _firstWaveUnitLimit = _unitCountInLevel - 1;

            LevelSaveModel.LevelInfo levelInfo = Repository.Repository.GetLevelInfo(_gameLevel);
            this._wavesKoefs = _gameScope.GetLevels()[_gameLevel].GetComponent<Level>().WavesKoefs;

            if (_firstWaveUnitLimit <= 0)
            {
                _firstWaveUnitLimit = 1; 
            }

            for (var i = 0; i < _unitCountInLevel; i++)
            {
                var unit = _gameScope.ObjectPooler.PeekEnemy(i);
                var unitLevel = unit.transform.GetComponent<UnitLevel>();
                // Units without a UnitLevel component are allowed in the first wave.
                if (unitLevel != null && unitLevel.NotInFirstWave)
                {
                    _unitsNotInFirstWave.Add(i);
                }
                var efficiency = unit.GetUnitEfficiency();

                float divisionFoef = GetDevisionFoef(i);

                int intervalCount = _unitCountInLevel - 1;
                // Avoids dividing by zero when the level has only one unit.
                intervalCount = intervalCount == 0 ? 1 : intervalCount;
                // Spreads the units evenly along the curve length, from 0 for the first unit to
                // the full length for the last.
                float doubleN = levelInfo.GetFuncLength()/intervalCount * i;
                // Bell curve with a peak of 5/(2·√(2π)) ≈ 0.997. Dividing and multiplying by 2
                // cancel, so the exponent is -(x - shift)². With shift 2, a unit at x = 2 gets
                // about 0.997 and one at x = 3 about 0.367, each scaled by the unit's
                // ProbabilityKoef.
                float prob = (float)((1d / (2d * Math.Sqrt(2d * Math.PI))* Math.Pow(Math.E, -(Math.Pow(doubleN - levelInfo.GetFuncShift(), 2) / 2d * 2d)))*5d) * unit.ProbabilityKoef;
                _probabilitySum += prob;

                // StartProbability is kept so that CorrectProbabilities can cap and scale later
                // changes.
                _unitsByProbabilityRanges.Add(new Pair<float, UnitProbInfo>(_probabilitySum, new UnitProbInfo { UnitId = i, Probability = prob, StartProbability = prob }));
                _unitsEfficiencies.Add(i, efficiency);
            }

            // Replaces the default rate with the saved level's points per second divided by 23.
            _pointBySec = levelInfo.LevelPointInSec /23;

            _nextUnitId = GetUnitIdForCreating();
            // Half the first unit's efficiency is exactly its first-half price, so the first
            // CreateIfNeed call can spawn it at once.
            _points = _unitsEfficiencies[_nextUnitId]/2;

            
        }

        private float GetDevisionFoef(int unitIndex)
        {
            return 1f;
        }

        public void CreateIfNeed(float deltaTime)
        {
            this._levelDurationTime += deltaTime;
            var pointKoef = this.LogFunc();

            if (pointKoef > 0)
            {
                // _previousPointKoef starts at 0, so the first positive value does not start a
                // wave. A level with one unit kind never leaves wave 0.
                if (this._previousPointKoef < 0 && _unitCountInLevel > 1)
                {
                    this._wavesNum++;
                    ShowWaveNum();
                    _strongestUnitsCountByWave.Add(_wavesNum, 0);
                    // Each new wave opens with the strongest unit, which overrides the unit drawn
                    // in advance.
                    this._nextUnitId = GetStrongestUnitIdForCreating();
                }

                var deltaPretPointKoef = pointKoef - this._previousPointKoef;
                // Adds the size of every change while the curve is positive. The value never
                // falls, so the point rate keeps rising as the level goes on.
                this._usedPointKoef += Math.Abs(deltaPretPointKoef);

                float standartChangeCount = (this._pointBySec * deltaTime);
                // Example: rate 0.5 and dt 0.02 give 0.01; with an accumulated 2 this becomes
                // 0.03, and a wave factor of 1.5 makes it 0.045.
                this._points += (float)((standartChangeCount + standartChangeCount * this._usedPointKoef) * GetWaveKoef());

            }

            this._previousPointKoef = pointKoef;
            this._previousInitCreateTime += deltaTime;

            float waitUnitEffic = GetUnitWaitEffic();

            var pointsCount = waitUnitEffic/2;
            var maxInitTime = _maxUnitWaitTime /2;

            // Spawns when the first half is affordable or after 32 seconds without a spawn, even
            // if the points fall short.
            if (this._points >= pointsCount || this._previousInitCreateTime > maxInitTime)
            {
                if (!_isFirstPayment)
                {
                    // The first half is clamped at zero, so a spawn forced by the timer leaves no
                    // debt.
                    this._points -= pointsCount;
                    if (_points < 0)
                        _points = 0;
                    this.CreateEnemy();
                    this._previousInitCreateTime = 0;
                }
                
                
            }

            // In the same call as a spawn, pointsCount is still the spawned unit's half price. The
            // timer was just reset, so this half is paid only when points suffice, or after
            // another 32 seconds.
            if (_isFirstPayment)
            {
                if (this._points >= pointsCount || this._previousInitCreateTime > maxInitTime)
                {
                    this._points -= pointsCount;
                    _isFirstPayment = false;
                }
            }

        }

        private void ShowWaveNum()
        {
            if (_waveNum != null)
            {
                _waveNum.text = _wavesNum.ToString();
            }
        }

        /// <summary>
        /// Past the end of the table, the value is extrapolated along the slope of the last two
        /// entries. For [1, 1.2, 1.5] at wave 5: 1.5 + 0.3 × 3 = 2.4. A single entry gives a slope
        /// of 0, so the value stays constant.
        /// </summary>
        private float GetWaveKoef()
        {
            if (_wavesKoefs == null || _wavesKoefs.Length == 0)
            {
                return 1f;
            }

            if (_wavesNum > _wavesKoefs.Length - 1)
            {
                float y0 = this._wavesKoefs[Math.Max(_wavesKoefs.Length - 2, 0)];
                float y1 = this._wavesKoefs[_wavesKoefs.Length - 1];
                float slope = y1 - y0;
                return y1 + slope*(_wavesNum - (_wavesKoefs.Length - 1));
            }

            
            return _wavesKoefs[_wavesNum];
        }

        private double Line01Func()
        {
            return (0.1*(_levelDurationTime + 126)*Math.Sin(Math.Pow(_levelDurationTime + 126, 0.6f)) / 3
                           + 2.6f) / 3;
        }

        private double LogFunc1()
        {
            return (Math.Log(_levelDurationTime + 120, 2)*
                           Math.Sin(Math.Pow(_levelDurationTime + 120, 0.6f))/3 
                           + 2.2f) / 22;
        }

        /// <summary>
        /// The sine's amplitude is about log2(t + 128.5)/3, roughly 2.3 at the start, which is
        /// larger than the +1 offset, so the result swings above and below zero. The sine's
        /// argument grows as t^0.6, so the swings get longer over time.
        /// </summary>
        private double LogFunc()
        {
            return (Math.Log(_levelDurationTime + 128.5f, 2) *
                           Math.Sin(Math.Pow(_levelDurationTime + 128.5f, 0.6f)) / 3
                           + 1f) / 15;
        }

        /// <summary>
        /// During the second payment, the price is that of the unit just spawned, not the one
        /// waiting.
        /// </summary>
        private float GetUnitWaitEffic()
        {
            if (_isFirstPayment)
            {
                return this._unitsEfficiencies[_previousUnitId];
            }

            return this._unitsEfficiencies[_nextUnitId];
        }

        private void CreateEnemy()
        {
            try
            {
                // The boss callback runs before every spawn.
                BossCallAction();
                // Counts strongest-unit spawns for the wave cap, except on level index 1.
                if (_unitCountInLevel > 1 && _nextUnitId == _unitCountInLevel - 1)
                {
                    if (_gameLevel != 1)
                    {
                        _strongestUnitsCountByWave[_wavesNum]++;
                    }
                }
                var enemyGo = _gameScope.ObjectPooler.DequeueEnemy(_nextUnitId, _enemies[_nextUnitId]);
                _enemyUnits.Add(enemyGo.GetComponent<ITarget>());

                _previousUnitId = _nextUnitId;
                _nextUnitId = GetUnitIdForCreating();
                // Marks that the second half of this unit's price is still owed.
                _isFirstPayment = true;
            }
            catch (Exception e)
            {
                // Any exception is only logged. Points already deducted are not refunded, and if
                // the throw comes before the last step, _isFirstPayment stays false, so the same
                // unit is tried again.
                Debug.Log(e);
            }
        }

        /// <summary>
        /// In wave 0, draws again until the unit is not one flagged NotInFirstWave.
        /// </summary>
        private int GetUnitIdForCreating()
        {
            int newUnitId;
            do
            {
                float range = Random.Range(0, GetProbabilityLimitByWave(_wavesNum));
                newUnitId = GetUnitIdForCreating(range);
            } while (_wavesNum == 0 && _unitsNotInFirstWave.Contains(newUnitId));

            return newUnitId;
        }

        private int GetStrongestUnitIdForCreating()
        {
            var count = _unitsByProbabilityRanges.Count;
            // Uses the midpoint of the last unit's range: with totals 3.0 and 4.0, the range is
            // 3.5, so the search always lands on the last unit.
            float range = _unitsByProbabilityRanges[count - 2].First + (_unitsByProbabilityRanges[count - 1].First - _unitsByProbabilityRanges[count - 2].First) / 2;

            return GetUnitIdForCreating(range);
        }


        /// <summary>
        /// Finds the first running total that is at least range, cuts that unit's weight by 30%,
        /// and rebalances all the weights.
        /// </summary>
        private int GetUnitIdForCreating(float range)
        {
            int newUnitId = -1;
            float curProb = 0;
            var count = _unitsByProbabilityRanges.Count;
            float delta = 0;
            for (var index = 0; index < count; index++)
            {
                var p = _unitsByProbabilityRanges[index];
                if (range <= p.First && newUnitId == -1)
                {
                    newUnitId = p.Second.UnitId;
                    delta = p.Second.Probability*0.3f;
                    p.Second.Probability -= delta;
                    break;
                }
            }
            // If the last unit is picked, its weight is cut but the running totals keep their old
            // values until the next correction.
            if (newUnitId != count - 1)
            {
                CorrectProbabilities(delta, count, newUnitId, curProb);
            }

            if (newUnitId == -1)
            {
                throw new Exception("Unit for creating not found! range: " + range + ", max value = " + _unitsByProbabilityRanges.Last().First);
            }

            return newUnitId;
        }

        /// <summary>
        /// Every other unit regains StartProbability/unitsCount, up to its start value. The picked
        /// unit loses that amount, with the same amount as a floor. Example with 4 units and a
        /// start of 2.0: the picked unit goes 2.0 → 1.4 → 0.9.
        /// </summary>
        private void CorrectProbabilities(float probDelta, int unitsCount, int newUnitId, float probSum)
        {
            for (var index = 0; index < unitsCount; index++)
            {
                var p1 = _unitsByProbabilityRanges[index];
                float deltaPerUnit = p1.Second.StartProbability/unitsCount;
                if (index != newUnitId)
                {
                    p1.Second.Probability += deltaPerUnit;
                    if (p1.Second.Probability > p1.Second.StartProbability)
                    {
                        p1.Second.Probability = p1.Second.StartProbability;
                    }
                }
                else
                {
                    p1.Second.Probability -= deltaPerUnit;
                    if (p1.Second.Probability < deltaPerUnit)
                    {
                        p1.Second.Probability = deltaPerUnit;
                    }
                }

                probSum += p1.Second.Probability;
                // Running totals are rebuilt from probSum, which is 0 from the caller.
                p1.First = probSum;
            }
            _probabilitySum = probSum;
        }

        private float GetProbabilityLimitByWave(int wavesNum)
        {
            if (wavesNum == 0)
            {
                // In wave 0, draws stop at the total through index count - 2, so the strongest
                // unit is left out.
                return _unitsByProbabilityRanges[_firstWaveUnitLimit - 1].First;
            }

            // Caps the strongest unit at wavesNum + the allowance per wave. With wave 2 and an
            // allowance of 1, it is left out once its count reaches 3.
            if (_strongestUnitsCountByWave[wavesNum] > wavesNum + _maxCountStrongestUnitForSecondWave - 1)
            {
                return _unitsByProbabilityRanges[_unitsByProbabilityRanges.Count - 2].First;
            }

            return _unitsByProbabilityRanges.Last().First;
        }

        public void CreateTestUnit()
        {
        }

        /// <summary>
        /// First is mutable so that the running totals can be updated in place.
        /// </summary>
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
    }
}
