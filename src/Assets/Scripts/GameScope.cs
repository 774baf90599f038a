/*
 * Per-scene battle controller. Awake loads settings and repositories, runs Init once, and picks an
 * enemy-creation strategy: Probability1 in test mode, Cooldown otherwise. It then points the
 * screen fader either at portal creation or at the camera-driven tutorial. Update holds play until
 * the tutorial clicks and IsGameCanPlay, spawns enemies until the boss is gone, and destroys the
 * portal after the boss leaves. FixedUpdate grows the score toward a cap and LateUpdate shows it.
 * EndGame runs once to save rewards, show the end panel and freeze time.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameObjects;
using Assets.Scripts.Repository;
using Assets.Scripts.UI;
using UnityEngine.UI;
using Assets.Scripts.UnitUpgradeStrategies.CommonUpgradeStrategies;
using UnityEngine;

namespace Assets.Scripts
{
    public class GameScope : MonoBehaviour 
    {
        /// <summary>
        /// Base value for Time.timeScale: FirstGameSpeed uses it as is and MegaGameSpeed uses ten
        /// times it, so 1.8 gives 18.
        /// </summary>
        public static float TimeScale = 1.8f;

        public GameObject UnitRepository;
        /// <summary>
        /// Copy of the repository's unit prefabs, handed to whichever enemy-creation strategy Awake
        /// builds.
        /// </summary>
        private List<GameObject> _enemies;
        private List<UnitLevelsDistributionItem> _unitLevelsDistribution;
        public List<ITarget> PlayerUnits = new List<ITarget>();
        public List<ITarget> EnemyUnits = new List<ITarget>();
        public GameObject PlayerStartPoint;
        public GameObject EnemyStartPoint;
        public GameObject PlayerAttackPoint;
        public GameObject EnemyAttackPoint;
        public GameObject BossPrefab;
        private bool _isGameEnded;
        private bool _isBossGone;
        public Text ScoreText;
        public GameObject EndGamePanel;
        private IEnemyCreateStaregy _probabilityEnemyCreateStaregy;
        private LevelEnemyCreateStaregy _levelEnemyCreateStaregy;
        public int CurrentWave;
        public int Level;

        /// <summary>
        /// Current money, kept as text through Encoder.Base64Encode; within this class it is only
        /// written by SetScore and IncScore and only read back through GetScore.
        /// </summary>
        private volatile string Score;
        [HideInInspector]
        public float KillScore = 0;

        public int Health;
        private Vector2 _playerAttackPoint;
        private Vector2 _enemyAttackPoint;
        private float _fixedDeltaTime;
        private static GameScope _gameScope;
        private float _playerRetreatPoint;
        /// <summary>
        /// Fixed at 1 by Init; the player retreat point is this many units left of DoorOpenPoint.
        /// </summary>
        private int _taTergetPointDelta;
        private List<DeacelerationAreaEffectButton> _deacelerationAreaEffect;
        private List<DiscordAreaEffectButton> _discordAreaEffect;
        private List<PlayerRageAreaEffectButton> _playerRageAreaEffect;
        private Vector3 _enemyStartPoint;
        private Vector3 _playerStartPoint;
        private ObjectPooler _objectPooler;
        private bool _init;
        /// <summary>
        /// Upper bound for the score, taken from ScoreIncreaseUpgradeStrategy and MaxMoneyByLevel;
        /// IncScore and FixedUpdate both clamp to it.
        /// </summary>
        private int _maxMoneyValue;
        public int ScoreIncreaseMaxLevel;
        public float ScoreIncKoef = 0;
        public float ScoreIncreaseTime = 0f;
        /// <summary>
        /// Countdown in fixed-step seconds until the next +1 score; Init sets it to 0, so the first
        /// playable FixedUpdate grants a point at once.
        /// </summary>
        private float _scoreIncreaseTime = 1;
        private bool _needUpdateScore;
        public float EnemyCreateInterval;
        private int _createdTestUnitCount;
        private GameObject _startMask;
        public GameObject Levels;
        public GameObject FlagPrefab;
        public GameObject DoorOpenPoint;
        public Button ButtonHoldPosition;
        public int[] MaxMoneyByLevel;

        [HideInInspector]
        public float MoneyByKillKoef;

        [HideInInspector]
        public GameMode GameMode;
        [HideInInspector]
        public NullableFloat HoldPositionPoint;

        [HideInInspector]
        public GameObject Flag;

        public GameObject Portal;
        public Text WaveNum;
        public GameObject PerfectStar;
        private PortalController _portal;
        public GameObject BossTutorialPanel;
        public GameObject VillageTutorialPanel;
        private GameObject _bossTutorialPanelInstance;
        private GameObject _villageTutorialPanelInstance;
        private Boss _bossInstance;
        private Camera _cameraMain;
        private Animator _cameraAnimator;
        private bool _isBossTutorialStarted;
        private bool _isBossTutorialComplete;
        public GameObject StoryPanel;
        private bool _isVillageTutorialStarted;
        private bool _isVillageTutorialComplete;
        private GameObject[] _levels;
        private AudioSource _audioSource;
        [HideInInspector]
        public int ScoreByAds = 0;
        [Space(20)]
        public bool IsTestMode;
        public bool IsTestCreateOnlyByButton;
        public GameObject GameMenuPanelPref;
        [HideInInspector]
        public GameObject GameMenuPanel;
        [HideInInspector]
        public Canvas Canvas;
        [HideInInspector]
        public bool IsShowAds;
        [HideInInspector]
        public bool IsGameCanPlay;
        [HideInInspector]
        public bool IsTutorialComplete;
        private bool _isLevelIncreased;
        private bool _isBossLeft;
        private bool _portalDestroyStarted;
        private bool _isVictory;
        private ScoreModel _resultScore;
        public AudioClip VictoryAudio;
        /// <summary>
        /// Guards the double-checked flag in Init so its body runs a single time.
        /// </summary>
        private object _lockObj = new object();

        private bool _isPerfectStarVisible = true;
        public System.Action<float> SuperAttackAction { get; set; }

        public List<UnitLevelsDistributionItem> GetUnitLevelsDistribution()
        {
            return _unitLevelsDistribution;
        }

        public bool WaiteFlag { get; set; }

        public bool SelectArea { get; set; }

        public ObjectPooler ObjectPooler
        {
            get { return _objectPooler; }
        }

        /// <summary>
        /// Init must run before the strategies are built, because it sets Level and
        /// _enemyStartPoint, which are passed to their constructors.
        /// </summary>
        void Awake()
        {
            GC.Collect();
            _audioSource = GetComponent<AudioSource>();
            _audioSource.volume = Repository.Repository.GetMusicVolume();
            Canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
            _levels = Levels.GetComponent<LevelRepository>().Levels;
            var unitRepository = UnitRepository.GetComponent<UnitRepository>();
            _enemies = new List<GameObject>(unitRepository.Units);
            _unitLevelsDistribution = unitRepository.UnitLevelsDistribution;
            Init();
            if (IsTestMode)
            {
                _probabilityEnemyCreateStaregy = new Probability1EnemyCreateStaregy(_enemies, _enemyStartPoint, this, EnemyUnits, SetBossCallState, Level);
            }
            else
            {
                _probabilityEnemyCreateStaregy = new CooldownEnemyCreateStaregy(_enemies, this, EnemyUnits, SetBossCallState, Level, WaveNum);
            }
            IsTutorialComplete = Repository.Repository.GetIsTutorialComplete();
            _cameraMain = Camera.main;
            _cameraAnimator = _cameraMain.GetComponent<Animator>();
            // A returning player skips the camera animation and starts at ten times speed, with
            // the fader ending by opening the portal. A new player gets the fader moving the
            // camera toward the boss instead.
            if (IsTutorialComplete)
            {
                _cameraAnimator.enabled = false;
                GetComponent<ScreenFader>().Action = CreatePortal;
                MegaGameSpeed();
            }
            else
            {
                GetComponent<ScreenFader>().Action = CameraMoveToBoss;
                FirstGameSpeed();
            }
        }

        /// <summary>
        /// Animator State 1 starts the camera move toward the boss; Update later sets State 2 once
        /// the boss tutorial is dismissed.
        /// </summary>
        private void CameraMoveToBoss()
        {
            _cameraAnimator.SetInteger("State", 1);
        }

        public void ShowBossTutorial()
        {
            _bossTutorialPanelInstance = Instantiate(BossTutorialPanel);
            _bossTutorialPanelInstance.transform.SetParent(Canvas.transform, false);// Pass "false" to assign the local position of the object to the local position of the prefab
            _bossTutorialPanelInstance.GetComponent<BossTutorialPanelController>().ShowPanel();
            _isBossTutorialStarted = true;
        }
        /// <summary>
        /// Reached from Update on the first mouse release after ShowBossTutorial.
        /// </summary>
        private void HideBossTutorial()
        {
            
            _bossTutorialPanelInstance.GetComponent<BossTutorialPanelController>().HidePanel();
        }

        public void ShowVillageTutorial()
        {
            _villageTutorialPanelInstance = Instantiate(VillageTutorialPanel);
            _villageTutorialPanelInstance.transform.SetParent(Canvas.transform, false);// Pass "false" to assign the local position of the object to the local position of the prefab
            _villageTutorialPanelInstance.GetComponent<BossTutorialPanelController>().ShowPanel();
            _isVillageTutorialStarted = true;
        }
        /// <summary>
        /// Saves completion to the repository, so a later Awake takes the tutorial-complete branch.
        /// </summary>
        private void HideVillageTutorial()
        {
            
            _villageTutorialPanelInstance.GetComponent<BossTutorialPanelController>().HidePanel();
            IsTutorialComplete = true;
            Repository.Repository.SetIsTutorialComplete();
        }

        public void CreatePortal()
        {
            _portal = Instantiate(Portal).GetComponent<PortalController>();
        }

        /// <summary>
        /// The boss spawns at EnemyStartPoint's x with y fixed at -1. Its first child holds the
        /// Boss component and becomes the enemy target. The player's main unit then takes the
        /// boss's Health as its max health.
        /// </summary>
        public void CreateBoss()
        {
            var instance = Instantiate(BossPrefab, new Vector2(EnemyStartPoint.transform.position.x, -1f), new Quaternion());
            var attackPoint = instance.transform.GetChild(0);
            _bossInstance = attackPoint.GetComponent<Boss>();
            EnemyUnits.Add(GetAttackPount(attackPoint.gameObject));
            GetPlayerMainUnit().SetMaxHealth(_bossInstance.Health);
        }

        /// <summary>
        /// Passed to both enemy strategies as a callback; _bossInstance is only set by CreateBoss,
        /// so that has to run first.
        /// </summary>
        public void SetBossCallState()
        {
            _bossInstance.SetBossCallState();
        }

        public void GameCanPlay()
        {
            IsGameCanPlay = true;
            FirstGameSpeed();
        }

        /// <summary>
        /// The flag is checked again inside the lock, so a second caller does nothing. Inside, the
        /// order matters: Level is read before InitLevelInfo uses it, and the start points are
        /// stored before ObjectPooler receives them.
        /// </summary>
        public void Init()
        {
            if (!_init)
            {
                lock (_lockObj)
                {
                    if (!_init)
                    {
                        _init = true;
                        InitAudioSources();
                        _deacelerationAreaEffect = new List<DeacelerationAreaEffectButton>();
                        _discordAreaEffect = new List<DiscordAreaEffectButton>();
                        _playerRageAreaEffect = new List<PlayerRageAreaEffectButton>();

                        var scoreIncreaseStrategy = new ScoreIncreaseUpgradeStrategy();
                        scoreIncreaseStrategy.InitCurrentValue();
                        // The strategy has to be initialised first because the cap and the ads
                        // score are read from its current value.
                        _maxMoneyValue = scoreIncreaseStrategy.GetMaxMoneyValue(MaxMoneyByLevel);
                        ScoreByAds = scoreIncreaseStrategy.GetScoreByAds();

                        var villageHealthUpgradeStrategy = new VillageHealthUpgradeStrategy();
                        villageHealthUpgradeStrategy.InitCurrentValue();

                        MoneyByKillKoef = StaticParams.MoneyByKillKoef;
                        var moneyByKillUpgradeStrategy = new MoneyByKillUpgradeStrategy();
                        moneyByKillUpgradeStrategy.InitCurrentValue();

                        InitFlag();

                        _playerAttackPoint = PlayerAttackPoint.transform.position;
                        // The enemies' target sits 0.1 units left of the EnemyAttackPoint object.
                        _enemyAttackPoint = new Vector2(EnemyAttackPoint.transform.position.x - 0.1f, EnemyAttackPoint.transform.position.y);
                        _taTergetPointDelta = 1;
                        // Example: a door at x = 10 gives a retreat point of 9.
                        _playerRetreatPoint = DoorOpenPoint.transform.position.x - _taTergetPointDelta;
                        _scoreIncreaseTime = 0;
                        _isGameEnded = false;
                        _isBossGone = false;
                        CurrentWave = 0;
                        PlayerUnits.Add(GetPlayerMainUnit());
                        // Gives Score a value before FixedUpdate or LateUpdate read it through
                        // GetScore.
                        SetScore(0);
                        // Level is chosen per StaticParams.SelectedSide and indexes _levels in
                        // InitLevelInfo, NeedShowStory and GetStoryText.
                        Level = Repository.Repository.GetLevel(StaticParams.SelectedSide);
                        InitLevelInfo();
                        _enemyStartPoint = EnemyStartPoint.transform.position;
                        _playerStartPoint = PlayerStartPoint.transform.position;
                        _objectPooler = new ObjectPooler(this, _playerStartPoint, _enemyStartPoint);
                    }
                }
            }
        }

        #region audio

        private List<AudioSource> _audioSources = new List<AudioSource>();

        /// <summary>
        /// Builds a pool of 30 separate objects, each with an AudioSource at the stored FX volume,
        /// so up to 30 clips can overlap.
        /// </summary>
        private void InitAudioSources()
        {
            for (int i = 0; i < 30; i++)
            {
                var gameobject = new GameObject();
                gameobject.AddComponent<AudioSource>();
                var audioSource = gameobject.GetComponent<AudioSource>();
                audioSource.volume = Repository.Repository.GetFXVolume();
                _audioSources.Add(audioSource);
            }
        }

        private readonly object _audioLock = new object();

        /// <summary>
        /// Reuses the scene's own music source for the victory clip, switching it to FX volume and
        /// turning looping off.
        /// </summary>
        public void PlayVictoryAudio()
        {
            _audioSource.Stop();
            _audioSource.volume = Repository.Repository.GetFXVolume();
            _audioSource.clip = VictoryAudio;
            _audioSource.loop = false;
            _audioSource.Play();
        }

        /// <summary>
        /// Plays on the first idle source in the pool; when all 30 are busy the clip is not played.
        /// </summary>
        public void PlayAudio(AudioClip clip)
        {
            lock (_audioLock)
            {
                foreach (var audioSource in _audioSources)
                {
                    if (!audioSource.isPlaying)
                    {
                        audioSource.clip = clip;
                        audioSource.Play();
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// A stored LevelPointInSec of 0 means the level's timing data was never saved. The timing
        /// values are then seeded from the Level component of the matching prefab, while the stored
        /// level number and perfect flag are kept.
        /// </summary>
        private void InitLevelInfo()
        {
            var levelInfo = Repository.Repository.GetLevelInfo(Level);
            if (levelInfo.LevelPointInSec == 0)
            { 
                var level = _levels[Level].GetComponent<Level>();
                Repository.Repository.SaveLevel(levelInfo.Level, levelInfo.IsPerfect, level.LevelPointsInSec
                    , level.FuncShift, level.FuncLength);
            }
        }

        /// <summary>
        /// A single flag instance is created hidden at the origin; RemoveFlag hides it again and
        /// re-enables the hold-position button.
        /// </summary>
        private void InitFlag()
        {
            Flag = Instantiate(FlagPrefab, new Vector3(0, 0, 0), new Quaternion());
            Flag.SetActive(false);
        }

        public ITarget GetPlayerMainUnit()
        {
            return GetAttackPount(PlayerAttackPoint);
        }

        /// <summary>
        /// An object tagged "Village" resolves to its Village component; any other tag resolves to
        /// a Boss component.
        /// </summary>
        public ITarget GetAttackPount(GameObject attackPoint)
        {
            return attackPoint.tag == "Village" ?
                (ITarget)attackPoint.GetComponent<Village>() : attackPoint.GetComponent<Boss>();
        }

        /// <summary>
        /// While a tutorial panel is shown, every frame returns early until a mouse release, so
        /// nothing spawns. Dismissing the boss panel moves the camera to State 2. Dismissing the
        /// village panel stops the animator and starts play at normal speed.
        /// </summary>
        void Update()
        {
            if (_isBossTutorialStarted && !_isBossTutorialComplete)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    _isBossTutorialComplete = true;
                    HideBossTutorial();
                    _cameraAnimator.SetInteger("State", 2);
                }
                else
                {
                    return;
                }
            }
            if (_isVillageTutorialStarted && !_isVillageTutorialComplete)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    _isVillageTutorialComplete = true;
                    HideVillageTutorial();
                    _cameraAnimator.enabled = false;
                    GameCanPlay();
                }
                else
                {
                    return;
                }
            }
            if (!IsGameCanPlay)
            {
                return;
            }
            if (!_isBossGone)
            {
                _probabilityEnemyCreateStaregy.CreateIfNeed(Time.deltaTime);
            }
            // The portal is kept while any enemy is still left of the enemy start x; once none
            // are, it is destroyed a single time.
            if (_isBossLeft && !_portalDestroyStarted)
            {
                foreach (var enemyUnit in EnemyUnits)
                {
                    if (enemyUnit.GetCurrentPosition().x < _enemyStartPoint.x)
                    {
                        return;
                    }
                }
                _portalDestroyStarted = true;
                _portal.DestroyPortal();
            }
            if (WaiteFlag)
            {
                
            }
        }

        public void RemoveFlag()
        {
            Flag.SetActive(false);
            ButtonHoldPosition.interactable = true;
        }

        /// <summary>
        /// Example: with ScoreIncreaseTime 0.5 and a fixed step of 0.02, a point is added every 25
        /// steps. Points are only added while the score is below the cap, and a score above the cap
        /// is pulled back down to it.
        /// </summary>
        void FixedUpdate()
        {
            if (!IsGameCanPlay || IsBossGone())
            {
                return;
            }
            _fixedDeltaTime = Time.fixedDeltaTime;
            _scoreIncreaseTime -= _fixedDeltaTime;
            var score = GetScore();
            if ((_scoreIncreaseTime <= 0) && (score < _maxMoneyValue))
            {
                _scoreIncreaseTime = ScoreIncreaseTime;
                IncScore(1);
                _needUpdateScore = true;
            }
            if (score > _maxMoneyValue)
            {
                SetScore(_maxMoneyValue);
            }
        }

        public void SetNeedUpdateScoreTrue()
        {
            _needUpdateScore = true;
        }

        public int GetMaxMoneyValue()
        {
            return _maxMoneyValue;
        }

        public bool IsBossGone()
        {
            return _isBossGone;
        }

        /// <summary>
        /// The label is refreshed at most once per frame and only when flagged; the value is
        /// truncated, so 12.7 shows as 12.
        /// </summary>
        void LateUpdate()
        {
            if (_needUpdateScore)
            {
                ScoreText.text = ((int) GetScore()).ToString();
                _needUpdateScore = false;
            }
        }

        /// <summary>
        /// Finds the object tagged "GameScope" on first use and caches it in the static field.
        /// </summary>
        public static GameScope GetInstance()
        {
            if (_gameScope == null)
            {
                _gameScope = GameObject.FindGameObjectWithTag("GameScope").GetComponent<GameScope>();
            }
            return _gameScope;
        }

        /// <summary>
        /// A time scale of 0 also stops FixedUpdate, so score growth halts with the pause.
        /// </summary>
        public void PauseGame()
        {
            GamePause = true;
            Time.timeScale = 0;
        }

        public bool GamePause { get; set; }

        public void FirstGameSpeed()
        {
            GamePause = false;
            Time.timeScale = TimeScale;
        }

        public void MegaGameSpeed()
        {
            GamePause = false;
            Time.timeScale = TimeScale * 10;
        }

        /// <summary>
        /// The flag is checked again under the lock, so only the first call ends the game. On the
        /// highest level reached, a victory saves the level, records whether it was perfect, and
        /// unlocks Level + 1 below StaticParams.MaxLevel. Replaying an earlier level can only
        /// upgrade it to perfect. The money saved is current money plus the result sum.
        /// </summary>
        public void EndGame(bool isVictory)
        {
            if (_isGameEnded)
            {
                return;
            }
            lock(this)
            {
                if (_isGameEnded)
                {
                    return;
                }
                _isVictory = isVictory;
                int maxLevel = Repository.Repository.GetMaxLevel(StaticParams.SelectedSide);
                _isGameEnded = true;
                var levelInfo = Repository.Repository.GetLevelInfo(Level);
                if (Level == maxLevel)
                {
                    _resultScore = isVictory ? GetWinScore(false) : GetLoseScore();
                    if (isVictory)
                    {
                        _isLevelIncreased = true;
                        Repository.Repository.SaveLevel(Level, IsPerfectVictory(), levelInfo.LevelPointInSec
                            , levelInfo.FuncShift, levelInfo.FuncLength);
                        if (Level < StaticParams.MaxLevel)
                        {
                            Repository.Repository.SaveCurrentLevel(StaticParams.SelectedSide, Level + 1);
                        }
                    }
                }
                else
                {
                    _resultScore = isVictory ? GetWinScore(levelInfo.IsPerfect) : GetLoseScore();
                    if (isVictory && IsPerfectVictory())
                    {
                        Repository.Repository.SaveLevel(Level, true, levelInfo.LevelPointInSec
                            , levelInfo.FuncShift, levelInfo.FuncLength);
                    }
                }
                // Kill reward is raised by 70 percent and truncated, e.g. 100 becomes 170.
                _resultScore.KillScore = (int)(_resultScore.KillScore * 1.7); 
                _resultScore.LevelBonusScore = _resultScore.LevelBonusScore;
                Repository.Repository.SaveMoney(StaticParams.SelectedSide, GetMoney() + _resultScore.GetSum());
                var panel = Instantiate(EndGamePanel);
                panel.transform.SetParent(Canvas.transform, false);
                panel.GetComponent<EndGamePanelController>().SetTexts(isVictory, _resultScore.KillScore, _resultScore.PerfectVictoryScore,
                    _resultScore.LevelBonusScore, StaticParams.SelectedSide);
                PauseGame();
            }
        }

        void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus && !_isGameEnded && !IsShowAds)
            {
                ShowGameMenuIfNeed();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && !_isGameEnded && !IsShowAds)
            {
                ShowGameMenuIfNeed();
                _gameScope.PauseGame();
            }
        }

        /// <summary>
        /// The null check keeps a single menu when both the pause and focus callbacks fire.
        /// </summary>
        private void ShowGameMenuIfNeed()
        {
            if (GameMenuPanel == null)
            {
                GameMenuPanel = Instantiate(GameMenuPanelPref);
                GameMenuPanel.transform.SetParent(Canvas.transform, false);
            }
        }

        private ScoreModel GetLoseScore()
        {
            return new ScoreModel
            {
                KillScore = (int) KillScore
            };
        }

        public void BossGone()
        {
            _isBossGone = true;
        }

        /// <summary>
        /// Example with Level 2: nextLevel 3 and a base of 150 × 3 = 450. On the highest level a
        /// perfect win gives 405 level bonus plus 90 perfect bonus (495 − 405), and a plain win
        /// gives 405. Replaying a level gives only kills if it was already perfect. A first perfect
        /// replay adds just the 90 difference.
        /// </summary>
        private ScoreModel GetWinScore(bool isPreviousTurnPerfect)
        {
            int nextLevel = Level + 1;
            if (Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) == Level)
            {
                if (IsPerfectVictory())
                {
                    return new ScoreModel
                    {
                        KillScore = (int) KillScore,
                        PerfectVictoryScore = (int) (GetLevelBonusWithoutKoef() * _winKoefPerfect - _levelInsScore * nextLevel * _winKoefNotPerfect),
                        LevelBonusScore = (int) (_levelInsScore * nextLevel * _winKoefNotPerfect)
                    };
                }
                return new ScoreModel
                {
                    KillScore = (int) KillScore,
                    LevelBonusScore = (int) (_levelInsScore * nextLevel * _winKoefNotPerfect)
                };
            }
            if (isPreviousTurnPerfect)
            {
                return new ScoreModel
                {
                    KillScore = (int)KillScore
                };
            }
            if (IsPerfectVictory())
            {
                return new ScoreModel
                {
                    KillScore = (int) KillScore,
                    PerfectVictoryScore = (int) (_levelInsScore * nextLevel * _winKoefPerfect - _levelInsScore * nextLevel * _winKoefNotPerfect)
                };
            }
            return new ScoreModel
            {
                KillScore = (int)KillScore
            };
        }

        /// <summary>
        /// 150 × (Level + 1), e.g. 450 for Level 2.
        /// </summary>
        private int GetLevelBonusWithoutKoef()
        {
            int nextLevel = Level + 1;
            return _levelInsScore * nextLevel;
        }
        /// <summary>
        /// 90 percent of the level bonus, e.g. 405 for Level 2; NeedShowAds compares a loss's
        /// reward against it.
        /// </summary>
        private int GetLevelBonusWithLoseKoef()
        {
            int nextLevel = Level + 1;
            return (int) (_levelInsScore * nextLevel  * _winKoefNotPerfect);
        }

        /// <summary>
        /// Uses exact equality, so any health still missing on the main unit at the end rules out a
        /// perfect victory.
        /// </summary>
        private bool IsPerfectVictory()
        {
            ITarget playerMainUnit = GetPlayerMainUnit();
            return playerMainUnit.GetCurrentHealth() == playerMainUnit.GetMaxHealth();
        }

        private double _winKoefPerfect = 1.1;
        private double _winKoefNotPerfect = 0.9;
        private int _levelInsScore = 150;
        public float LevelPointsInSec = 2f;

        public Vector2 GetPlayerAttackPoint()
        {
            return _playerAttackPoint;
        }

        public Vector2 GetEnemyAttackPoint()
        {
            return _enemyAttackPoint;
        }

        public int GetMoney()
        {
            return Repository.Repository.GetMoney();
        }

        public float GetPlayerRetreatPoint()
        {
            return _playerRetreatPoint;
        }

        /// <summary>
        /// Sorts the effect into one of three lists by runtime type; anything that is neither
        /// deceleration nor rage is cast to DiscordAreaEffectButton, so only these three types may
        /// be passed.
        /// </summary>
        public void AddAreaEffect(AreaEffectButton areaEffect)
        {
            var deacelerationAreaEffectButton = areaEffect as DeacelerationAreaEffectButton;
            if (deacelerationAreaEffectButton != null)
            {
                _deacelerationAreaEffect.Add(deacelerationAreaEffectButton);
                return;
            }
            var playerRageAreaEffectButton = areaEffect as PlayerRageAreaEffectButton;
            if (playerRageAreaEffectButton != null)
            {
                _playerRageAreaEffect.Add(playerRageAreaEffectButton);
                return;
            }
            _discordAreaEffect.Add((DiscordAreaEffectButton)areaEffect);
        }

        /// <summary>
        /// Mirrors AddAreaEffect; List.Remove drops the first matching entry and does nothing if it
        /// is absent.
        /// </summary>
        public void RemoveAreaEffect(AreaEffectButton areaEffect)
        {
            var deacelerationAreaEffectButton = areaEffect as DeacelerationAreaEffectButton;
            if (deacelerationAreaEffectButton != null)
            {
                _deacelerationAreaEffect.Remove(deacelerationAreaEffectButton);
                return;
            }
            var playerRageAreaEffectButton = areaEffect as PlayerRageAreaEffectButton;
            if (playerRageAreaEffectButton != null)
            {
                _playerRageAreaEffect.Remove(playerRageAreaEffectButton);
                return;
            }
            _discordAreaEffect.Remove((DiscordAreaEffectButton)areaEffect);
        }

        /// <summary>
        /// These getters return the lists themselves, so callers see later adds and removes.
        /// </summary>
        public List<DeacelerationAreaEffectButton> GetDeacelerationAreaEffects()
        {
            return _deacelerationAreaEffect;
        }

        public List<PlayerRageAreaEffectButton> GetPlayerRageAreaEffects()
        {
            return _playerRageAreaEffect;
        }

        public List<DiscordAreaEffectButton> GetDiscordAreaEffects()
        {
            return _discordAreaEffect;
        }

        public Vector3 GetEnemyStartPoint()
        {
            return _enemyStartPoint;
        }

        public Vector3 GetPlayerStartPoint()
        {
            return _playerStartPoint;
        }

        public bool IsGameEnded()
        {
            return _isGameEnded;
        }

        public void CreateTestUnit()
        {
            _probabilityEnemyCreateStaregy.CreateTestUnit();
            Debug.Log("CreateTestUnit " + (++_createdTestUnitCount));
        }

        /// <summary>
        /// Hides the star only on the first call.
        /// </summary>
        public void HidePerfectStar()
        {
            if (_isPerfectStarVisible)
            {
                _isPerfectStarVisible = false;
                PerfectStar.GetComponent<PerfectStarController>().Hide();
            }
        }

        /// <summary>
        /// True only after a victory that raised the player's level, and only when that level's
        /// prefab has story text.
        /// </summary>
        public bool NeedShowStory()
        {
            return _isLevelIncreased && !String.IsNullOrEmpty(_levels[Level].GetComponent<Level>().StoryText);
        }

        public string GetStoryText()
        {
            return LocalizationProvider.GetLocalization(_levels[Level].GetComponent<Level>().StoryText);
        }

        public void BossLeft()
        {
            _isBossLeft = true;
        }

        public GameObject[] GetLevels()
        {
            return _levels;
        }

        /// <summary>
        /// Example: with a cap of 100, a score of 95 plus 10 is stored as 100, while 95 plus 3 is
        /// stored as 98.
        /// </summary>
        public void IncScore(float value)
        {
            var score = GetScore();
            if (score + value > GetMaxMoneyValue())
            {
                SetScore(GetMaxMoneyValue());
            }
            else
            {
                Score = Encoder.Base64Encode((score + value).ToString());
            }
        }

        private void SetScore(int value)
        {
            Score = Encoder.Base64Encode(value.ToString());
        }

        public float GetScore()
        {
            return Single.Parse(Encoder.Base64Decode(Score));
        }

        /// <summary>
        /// Needs a max level above 9 and StaticParams agreement. Then either a victory, or a loss
        /// whose reward reaches the 90 percent level bonus; for Level 2 that is at least 405.
        /// </summary>
        public bool NeedShowAds()
        {
            return Repository.Repository.GetMaxLevel(StaticParams.SelectedSide) > 9 && StaticParams.NeedShowAds() &&
                   (_isVictory || _resultScore != null && GetLevelBonusWithLoseKoef() <= _resultScore.GetSum());
        }
    }

    /// <summary>
    /// The three parts of an end-of-game reward; GetSum is the amount added to saved money.
    /// </summary>
    class ScoreModel
    {
        public int KillScore { get; set; }
        public int PerfectVictoryScore { get; set; }
        public int LevelBonusScore { get; set; }

        public int GetSum()
        {
            return KillScore + PerfectVictoryScore + LevelBonusScore;
        }
    }

    [System.Serializable]
    public class UnitLevelsDistributionItem
    {
        public int levelFrom;
        public int Step;
    }
}
