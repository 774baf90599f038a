/*
 * Keeps player progress and settings in Unity PlayerPrefs behind one static facade. Every key and
 * value goes through Encoder as Base64 text, and every number is stored as its string form. Unit
 * upgrades and level results are also cached in two dictionaries. The static constructor loads
 * them once, and each save rewrites the whole collection as one JsonUtility string. All other
 * getters read PlayerPrefs directly with a default, so a key that was never written returns that
 * default. Clear wipes storage and rebuilds the caches empty.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Repository;
using UnityEngine;
using static SaveModel;

namespace Assets.Scripts.Repository
{
    public class Repository
    {
        /// <summary>
        /// These names are never stored as written; SetString and GetString store them as Base64,
        /// so the real PlayerPrefs key is the encoded form.
        /// </summary>
        private const string unitsPrefName = "units";
        private const string levelsPrefName = "levels";
        private const string moneyGoodPrefName = "moneyGood";
        private const string moneyBadPrefName = "moneyBad";
        private const string startScorePrefName = "startScore";
        private static string peopleLevelPrefName = "peopleLevel";
        private static string undeadLevelPrefName = "undeadLevel";
        /// <summary>
        /// Unit upgrade cache, keyed by unit name. Having an entry here is what IsUnitUnlocked
        /// treats as unlocked.
        /// </summary>
        private static Dictionary<string, UnitModel> _units;
        /// <summary>
        /// Level result cache, keyed by level number; it is saved in full under "levels".
        /// </summary>
        private static Dictionary<int, LevelSaveModel.LevelInfo> _levels;
        /// <summary>
        /// Maps a system language to the stored language index: Ukrainian is 0 and English is 1.
        /// </summary>
        private static Dictionary<SystemLanguage, int> _langMap;

        /// <summary>
        /// Runs once, before any member is first used, so both caches are filled from storage
        /// before any getter reads them.
        /// </summary>
        static Repository()
        {
            InitSaveModel();
            InitLevelSaveModel();
            _langMap = new Dictionary<SystemLanguage, int>();
            _langMap.Add(SystemLanguage.Ukrainian, 0);
            _langMap.Add(SystemLanguage.English, 1);
        }

        /// <summary>
        /// Records the unit's current upgrade levels. The first call for a name creates the entry
        /// through AddUnit, which also makes the unit count as unlocked. The strategy array is then
        /// rebuilt from the unit and the whole units collection is written out.
        /// </summary>
        public static void SaveUpgrade(Unit unit)
        {
            // Moves in step with i, so stored entry k always mirrors UpgradeStrategies[k], with
            // its Name and Level.
            var updateStrategyIndex = 0;
            if (!_units.ContainsKey(unit.Name))
            {
                AddUnit(unit);
            }

            var unitModel = _units[unit.Name];
            unitModel.UpdateStrategies = new UpdateStrategyModel[unit.UpgradeStrategies.Length];
            for (int i = 0; i < unit.UpgradeStrategies.Length; i++)
            {
                var upgradeStrategyBase = unit.UpgradeStrategies[i];
                unitModel.UpdateStrategies[updateStrategyIndex].Level = upgradeStrategyBase.Level;
                unitModel.UpdateStrategies[updateStrategyIndex++].Name = upgradeStrategyBase.Name;
            }
            _units[unit.Name] = unitModel;
            var model = new SaveModel
            {
                Units = _units.Values.ToArray()
            };

            // Every save serializes all cached units, not only this one, under the single "units"
            // key.
            SetString(unitsPrefName, JsonUtility.ToJson(model));
        }

        /// <summary>
        /// Replaces any earlier record for this level with all five values, then writes the whole
        /// level table. Both branches store the same record; they differ only in using Add or the
        /// indexer.
        /// </summary>
        public static void SaveLevel(int level, bool isPerfect, float levelPointInSec, float funcShift, float funcLength)
        {
            if (!_levels.ContainsKey(level))
            {
                _levels.Add(
                    level,
                    new LevelSaveModel.LevelInfo
                    {
                        Level = level,
                        IsPerfect = isPerfect,
                        LevelPointInSec = levelPointInSec,
                        FuncShift = funcShift,
                        FuncLength = funcLength
                    }
                );
            } else
            {
                _levels[level] = new LevelSaveModel.LevelInfo
                {
                    Level = level,
                    IsPerfect = isPerfect,
                    LevelPointInSec = levelPointInSec,
                    FuncShift = funcShift,
                    FuncLength = funcLength
                };
            }

            var modelLevel = new LevelSaveModel()
            {
                Levels = _levels.Values.ToArray()
            };
            SetString(levelsPrefName, JsonUtility.ToJson(modelLevel));
        }

        /// <summary>
        /// Only adds a snapshot to the cache and does not write storage; SaveUpgrade saves right
        /// after. Dictionary.Add throws on a duplicate name, which is why SaveUpgrade checks
        /// ContainsKey first.
        /// </summary>
        private static void AddUnit(Unit unit)
        {
            var unitModel = new UnitModel();
            unitModel.Name = unit.Name;
            unitModel.UpdateStrategies = new UpdateStrategyModel[unit.UpgradeStrategies.Length];
            int i = 0;
            for (int j = 0; j < unit.UpgradeStrategies.Length; j++)
            {
                var upgradeStrategyBase = unit.UpgradeStrategies[j];
                    unitModel.UpdateStrategies[i].Name = upgradeStrategyBase.Name;
                unitModel.UpdateStrategies[i++].Level = upgradeStrategyBase.Level;
            }
            _units.Add(unit.Name, unitModel);
        }

        /// <summary>
        /// Linear search through the unit's stored strategies, where the first matching name wins.
        /// It returns 0 when either the unit or the strategy name is unknown.
        /// </summary>
        public static int GetUpgradeUnitLevel(string unitName, string strategyName)
        {
            if (_units.ContainsKey(unitName))
            {
                for (int i = 0; i < _units[unitName].UpdateStrategies.Length; i++)
                {
                    var strategyModel = _units[unitName].UpdateStrategies[i];
                    if (strategyModel.Name == strategyName)
                    {
                        return strategyModel.Level;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// A unit gets an entry only through SaveUpgrade or from loaded save data.
        /// </summary>
        public static bool IsUnitUnlocked(string unitName)
        {
            return _units.ContainsKey(unitName);
        }

        public static int GetMoneyGood()
        {
            return GetInt(moneyGoodPrefName, 0);
        }

        public static int GetMoneyBad()
        {
            return GetInt(moneyBadPrefName, 0);
        }

        /// <summary>
        /// Creates a new dictionary on every call, so Clear gets an empty cache. A missing key
        /// decodes to an empty string, and the method returns early with no units.
        /// </summary>
        private static void InitSaveModel()
        {
            _units = new Dictionary<string, UnitModel>();

            var modelString = GetString(unitsPrefName);

            if (string.IsNullOrEmpty(modelString))
            {
                return;
            }

            var model = JsonUtility.FromJson<SaveModel>(modelString);

            for (int i = 0; i < model.Units.Length; i++)
            {
                var unitModel = model.Units[i];
                // Stored data with two units of the same name would make Add throw here.
                _units.Add(unitModel.Name, unitModel);
            }
        }

        /// <summary>
        /// Same loading path as InitSaveModel, but for level records keyed by their Level field.
        /// </summary>
        private static void InitLevelSaveModel()
        {
            _levels = new Dictionary<int, LevelSaveModel.LevelInfo>();

            var modelString = GetString(levelsPrefName);

            if (string.IsNullOrEmpty(modelString))
            {
                return;
            }

            var model = JsonUtility.FromJson<LevelSaveModel>(modelString);

            for (var i = 0; i < model.Levels.Length; i++)
            {
                var levelModel = model.Levels[i];
                _levels.Add(levelModel.Level, levelModel);
            }
        }

        public static void SaveMoneyGood(int money)
        {
            SetInt(moneyGoodPrefName, money);
        }

        public static void SaveMoneyBad(int money)
        {
            SetInt(moneyBadPrefName, money);
        }

        /// <summary>
        /// People money goes to the "good" key; every other race uses the "bad" key.
        /// </summary>
        public static void SaveMoney(Race race, int money)
        {
            if (race == Race.People)
            {
                SaveMoneyGood(money);
            } else
            {
                SaveMoneyBad(money);
            }
        }

        public static int GetMoney(Race race)
        {
            return race == Race.People ? GetMoneyGood() : GetMoneyBad();
        }

        /// <summary>
        /// A stored 0 is read as "not set yet": the method writes StaticParams.StartScore and
        /// returns it. For example, a fresh install returns StartScore and persists it.
        /// </summary>
        public static int GetStartScore()
        {
            var score = GetInt(startScorePrefName, 0);
            if (score == 0)
            {
                SetInt(startScorePrefName, StaticParams.StartScore);
                return StaticParams.StartScore;
            } else
            {
                return score;
            }
        }

        /// <summary>
        /// An explicitly selected level wins over saved progress. With SelectedLevel null and a
        /// saved people level of 5, the result is 5.
        /// </summary>
        public static int GetLevel(Race selectedSide)
        {
            return StaticParams.SelectedLevel ?? GetMaxLevel(selectedSide);
        }

        public static int GetMaxLevel(Race selectedSide)
        {
            return GetInt(selectedSide == Race.People ? peopleLevelPrefName : undeadLevelPrefName, 0);
        }

        public static void SaveCurrentLevel(Race selectedSide, int level)
        {
            if (selectedSide == Race.People)
            {
                SetInt(peopleLevelPrefName, level);
            } else
            {
                SetInt(undeadLevelPrefName, level);
            }
        }

        /// <summary>
        /// Очищает все данные.
        /// </summary>
        public static void Clear()
        {
            // DeleteAll removes every PlayerPrefs key of the app, including volume, language, and
            // ad flags. The two caches are then rebuilt, and they load empty. _langMap is not
            // touched.
            PlayerPrefs.DeleteAll();
            InitSaveModel();
            InitLevelSaveModel();
        }

        private const string IsgameInitialized = "IsGameInitialized";

        public static bool IsGameInitialized()
        {
            // The flag is stored as 1, so a missing key gives the default 0 and the result is
            // false.
            return Repository.GetInt(IsgameInitialized, 0) == 1;
        }

        public static void InitGame()
        {
            Repository.SetInt(IsgameInitialized, 1);
        }

        private const string ScoreIncreaseLevel = "ScoreIncreaseLevel";

        public static int GetScoreIncreaseLevel()
        {
            return Repository.GetInt(ScoreIncreaseLevel, 0);
        }

        /// <summary>
        /// Записывает на диск уровень статьи "прирост очков"
        /// </summary>
        /// <param name="value">значение уровня статьи</param>
        public static void SaveScoreIncreaseLevel(int value)
        {
            Repository.SetInt(ScoreIncreaseLevel, value);
        }

        private const string VillageHealthLevel = "VillageHealthLevel";

        /// <summary>
        /// Возвращает уровень статьи "здоровье базы"
        /// </summary>
        public static int GetVillageHealthLevel()
        {
            return Repository.GetInt(VillageHealthLevel, 0);
        }

        /// <summary>
        /// Записывает на диск уровень статьи "здоровье базы"
        /// </summary>
        /// <param name="value">значение уровня статьи</param>
        public static void SaveVillageHealthLevel(int value)
        {
            Repository.SetInt(VillageHealthLevel, value);
        }

        private const string MoneyByKillLevel = "MoneyByKillLevel";

        /// <summary>
        /// Возвращает уровень статьи "Увеличение прибыли от убийства"
        /// </summary>
        public static int GetMoneyByKillLevel()
        {
            return Repository.GetInt(MoneyByKillLevel, 0);
        }

        /// <summary>
        /// Записывает на диск уровень статьи "Увеличение прибыли от убийства"
        /// </summary>
        /// <param name="value">значение уровня статьи</param>
        public static void SaveMoneyByKillLevel(int value)
        {
            Repository.SetInt(MoneyByKillLevel, value);
        }

        /// <summary>
        /// Inverted flag: 0 or missing means ads should be shown, and TurnOffShowAds stores 1.
        /// </summary>
        private const string NeedShowAds = "NeedShowAds";


        public static int GetMoney()
        {
            return Repository.GetMoney(StaticParams.SelectedSide);
        }

        private const string DecelerationAreaEffectLevel = "DecelerationAreaEffectLevel";

        public static int GetDecelerationAreaEffectLevel()
        {
            return Repository.GetInt(DecelerationAreaEffectLevel, 0);
        }

        public static void SaveDecelerationAreaEffectLevel(int value)
        {
            Repository.SetInt(DecelerationAreaEffectLevel, value);
        }

        private const string PlayerRageAreaEffectLevel = "PlayerRageAreaEffectLevel";

        public static int GetPlayerRageAreaEffectLevel()
        {
            return Repository.GetInt(PlayerRageAreaEffectLevel, 0);
        }

        public static void SavePlayerRageAreaEffectLevel(int value)
        {
            Repository.SetInt(PlayerRageAreaEffectLevel, value);
        }

        private const string DiscordAreaEffectLevel = "DiscordAreaEffectLevel";

        public static int GetDiscordAreaEffectLevel()
        {
            return Repository.GetInt(DiscordAreaEffectLevel, 0);
        }

        public static void SaveDiscordAreaEffectLevel(int value)
        {
            Repository.SetInt(DiscordAreaEffectLevel, value);
        }

        private const string FXVolume = "FXVolume";

        public static float GetFXVolume()
        {
            // Returns 0.6 until a value is saved; music volume uses 0.4 the same way.
            return Repository.GetFloat(FXVolume, 0.6f);
        }

        public static void SaveFXVolume(float value)
        {
            Repository.SetFloat(FXVolume, value);
        }

        private const string MusicVolume = "MusicVolume";

        public static float GetMusicVolume()
        {
            return Repository.GetFloat(MusicVolume, 0.4f);
        }

        public static void SaveMusicVolume(float value)
        {
            Repository.SetFloat(MusicVolume, value);
        }

        private const string Language = "Language";

        public static int GetLanguage()
        {
            // Falls back to a language derived from the system language only while no choice has
            // been saved.
            return Repository.GetInt(
                Language,
                GetDefaultLanguage()
            );
        }

        /// <summary>
        /// A system language outside the map falls back to English. A French system, for example,
        /// gives index 1.
        /// </summary>
        private static int GetDefaultLanguage()
        {
            return _langMap.ContainsKey(Application.systemLanguage)
                ? _langMap[Application.systemLanguage]
                : _langMap[SystemLanguage.English];
        }

        public static void SaveLanguage(int value)
        {
            Repository.SetInt(Language, value);
        }

        private static SystemLanguage GetSystemLanguage(int value)
        {
            // Enumerable.First throws InvalidOperationException when no entry has this value, so
            // only 0 and 1 can be turned back into a SystemLanguage.
            return _langMap.First(l => l.Value == value).Key;
        }

        public static SystemLanguage GetSystemLanguage()
        {
            return GetSystemLanguage(GetLanguage());
        }
        
        /// <summary>
        /// An unknown level gets a fresh, unsaved record. Its FuncShift and FuncLength are 0, which
        /// LevelInfo's getters turn into 1.5 and 2.2.
        /// </summary>
        public static LevelSaveModel.LevelInfo GetLevelInfo(int level)
        {
            if (_levels.ContainsKey(level))
            {
                return _levels[level];
            } else
            {
                return new LevelSaveModel.LevelInfo
                {
                    Level = level,
                    IsPerfect = false,
                    LevelPointInSec = 0
                };
            }
        }

        /// <summary>
        /// Возвращает значение, показывающее нужно ли показывать рекламу или нет
        /// </summary>
        public static bool GetNeedShowAds()
        {
            return Repository.GetInt(NeedShowAds, 0) == 0;
        }

        /// <summary>
        /// Выключение флага, нужно ли показывать рекламу или нет
        /// </summary>
        public static void TurnOffShowAds()
        {
            Repository.SetInt(NeedShowAds, 1);
        }

        private const string IsTutorialComplete = "IsTutorialComplete";

        /// <summary>
        /// Возвращает значение, показывающее пройдено ли обучение
        /// </summary>
        public static bool GetIsTutorialComplete()
        {
            return Repository.GetInt(IsTutorialComplete, 0) == 1;
        }

        /// <summary>
        /// Отмечает обучение как пройденное
        /// </summary>
        public static void SetIsTutorialComplete()
        {
            Repository.SetInt(IsTutorialComplete, 1);
        }

        /// <summary>
        /// Every Set* helper ends here, so both the key and the value are stored as Base64 of their
        /// UTF-8 text.
        /// </summary>
        private static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(Encoder.Base64Encode(key), Encoder.Base64Encode(value));
        }

        private static string GetString(string key)
        {
            // A missing key makes PlayerPrefs return an empty string, which decodes to an empty
            // string.
            return Encoder.Base64Decode(PlayerPrefs.GetString(Encoder.Base64Encode(key)));
        }

        private static string GetString(string key, string defaultValue)
        {
            // The default is encoded as well, so found and missing keys both go through the same
            // decode. An unsaved "FXVolume" with default 0.6 returns the encoded "0.6", which
            // decodes back to "0.6".
            var value = PlayerPrefs.GetString(Encoder.Base64Encode(key), Encoder.Base64Encode(defaultValue));

            return Encoder.Base64Decode(value);
        }

        private static void SetInt(string key, int value)
        {
            // Numbers are stored as their decimal text and parsed back by GetInt and GetFloat.
            SetString(key, value.ToString());
        }

        private static int GetInt(string key)
        {
            var value = GetString(key);
            // With no default, a missing key gives an empty string, and int.Parse throws
            // FormatException. Use this only for keys that are known to be written.
            return int.Parse(value);
        }

        private static int GetInt(string key, int defaultValue)
        {
            var value = GetString(key, defaultValue.ToString());
            // Example: a never-saved "ScoreIncreaseLevel" returns the default text "0", which
            // parses to 0.
            return int.Parse(value);
        }

        private static void SetFloat(string key, float value)
        {
            SetString(key, value.ToString());
        }

        private static float GetFloat(string key)
        {
            var value = GetString(key);
            return float.Parse(value);
        }

        private static float GetFloat(string key, float defaultValue)
        {
            var value = GetString(key, defaultValue.ToString());
            return float.Parse(value);
        }

        private const string IsFirstStart = "IsFirstStart";

        public static bool GetIsFirstStart()
        {
            // Defaults to 1, so it reports true until FirstStartComplete stores 0.
            return GetInt(IsFirstStart, 1) == 1;
        }

        public static void FirstStartComplete()
        {
            SetInt(IsFirstStart, 0);
        }

    }
}
