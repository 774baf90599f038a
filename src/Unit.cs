/*
 * Runs one fighter on the battlefield. Awake calls InitUnit, which sets up the unit, connects it
 * to the shared GameScope lists of player and enemy units, and puts it into the Wait animator
 * state. After that, Update picks one behaviour each frame: sink and return to the pooler, die,
 * regenerate, sleep, attack, move or stand. Target selection fills the public Targets list, which
 * AttackMode faces and MakeDamage consumes. Area effects are read from GameScope every frame and
 * scale damage, speeds and the point the unit moves to. Most mutations of frame state happen
 * inside DieLockObject.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Enums;
using Assets.Scripts.GameObjects;
using Assets.Scripts.SpriteReplacers;
using UnityEngine;
using System.Linq;
using System;
using Assets.Scripts.UI;

[Serializable]
public class Unit : MonoBehaviour, ITarget
{
    [Space(10)]
    public string Name;
    public string DisplayName;
    public int StartLevel;
    [Space(10)]
    public int UnlockPrice;
    public int Price;
    public int ScoreByKilling;
    [Space(10)]
    public float Health;
    public float CurrentHealth;
    [Space(10)]
    public AttackType AttackType;
    public float Power;
    public float Speed;
    public float AttackDistance;
    public float Mind;
    public float Armor;
    public float Weapon;
    /// <summary>
    /// Holds the value Weapon had when InitWeaponStartValue ran. InitDamage uses it to compute
    /// damage without weapon bonuses.
    /// </summary>
    private float _weaponStartValue;
    [Space(10)]
    public float Deceleration;
    public float DecelerationDuration;
	public float Regeneration;
	[Space(10)]
    public bool IsMultiTarget;
    public int MaxTargetCount;
    public bool IsClosreDamageReduction;
    /// <summary>
    /// When set, GetDamageByHealthKoef returns a multiplier above 1 as health drops, and AttackMode
    /// applies it to the fight animation speed.
    /// </summary>
    public bool IsIncreasedDamageByHealth;
    [Space(10)]
    public float CooldownTime;
    [HideInInspector]
    public float CooldownMaxTime;
    public int ClipSize;
    [Space(10)]
    public GameObject WindStartPoint;
    public UnityEngine.ParticleSystem ParticleEffect;

    [Space(10)]
    public float HealthIncStep;
    public float PowerIncStep;
    public float DexterityIncStep;
    public float MindIncStep;
    public float RegenerationIncStep;
    public float WeaponIncStep;
    public float ArmorIncStep;
    public float CooldownIncStep;

    [Space(10)]
    public int PowerMaxLevel;
    public int DexterityMaxLevel;
    public int MindMaxLevel;
    public int RegenerationMaxLevel;
    public int WeaponMaxLevel;
    public int ArmorMaxLevel;
    public int CooldownMaxLevel;
    public int CreateUnitMaxLevel;

    [Space(10)]
    public int PowerStartPrice;
    public int DexterityStartPrice;
    public int MindStartPrice;
    public int RegenerationStartPrice;
    public int WeaponStartPrice;
    public int ArmorStartPrice;
    public int CooldownStartPrice;
    public int CreateUnitnStartPrice;

    [Space(10)]
    public float PowerPriceIncKoef;
    public float DexterityPriceIncKoef;
    public float MindPriceIncKoef;
    public float RegenerationPriceIncKoef;
    public float WeaponPriceIncKoef;
    public float ArmorPriceIncKoef;
    public float CooldownPriceIncKoef;
    public float CreateUnitPriceIncKoef;

    [Space(10)]
    public float ArmorDamageKoef = 1; public float MeatDamageKoef = 1;

    [Space(10)]
    public UnitUpgradeStrategyBase[] UpgradeStrategies;

    [Space(10)]
    public float MovingSpeedKoef = 1;
    public Race Race;
    public bool IsPlayer;

    [HideInInspector]
    public List<ITarget> Targets = new List<ITarget>();

    /// <summary>
    /// Starts far off-field. InitCurrentPosition and every active Update overwrite it from the
    /// transform.
    /// </summary>
    protected Vector2 _currentPosition = new Vector2(-1000,1000);

    /// <summary>
    /// Base fight animation speed. SetFightAnimationSpeed changes it, and CheckPlayerRageAreaEffect
    /// copies it into _fightSpeedWithEffects each frame.
    /// </summary>
    private float _fightSpeed = 1f;
    /// <summary>
    /// Set by Randomize and used as the base walk animation speed.
    /// </summary>
    private float _walkSpeed = 1f;
    /// <summary>
    /// Countdown in seconds until the next regeneration tick; MakeRegeneration resets it to 1.
    /// </summary>
    private float _regenerationTime = 1f;
    /// <summary>
    /// Health below this counts as dead for attack, move and target-removal checks.
    /// </summary>
    private double _deadHealth = 0.01;

    public GameObject HealthBar;
    public GameObject HealthBarBack;

    public Sprite ButtonImage;

    public ActionType ActionType;
    public bool NeedFlip;
    public bool StopMode;
    [Space(10)]
    public float EfficiencyKoef;
    [Space(10)]
    public float ProbabilityKoef;
    private bool _facingRighat = true;

    private string _HealthBarIsShowAnimatorParamName = "IsShow";

    [Space(10)]
    public AudioClip[] DieAudios;
    [Space(10)]
    public AudioClip[] KickAudios;

    [HideInInspector]
    public UnityEngine.ParticleSystem ParticleEffectInstance;
    [HideInInspector]
    public Renderer ParticleEffectInstanceRenderer;
    [HideInInspector]
    public int SortingOrder;
    [HideInInspector]
    public int Index;
    public Direction Direction;

    [Space(20)]
    public bool UseSpriteReplacerIndex;
    public int SpriteReplacerIndex;

    /// <summary>
    /// Lock objects for the double-checked initialisation, score and death-audio blocks.
    /// </summary>
    private object _dieLockObj = new object();		private object _lockInitObj = new object();
    /// <summary>
    /// Held around the whole body of Update and around Wait in InitUnit, so the two never
    /// interleave.
    /// </summary>
    internal object DieLockObject = new object();
    private object _incScorelockObj = new object();
    private object _deadAudioLockObj = new object();
    /// <summary>
    /// While false (after SetFightStart), MoveMode only switches the animator state and does not
    /// move the unit.
    /// </summary>
    private bool _canFinishFightMode = true;
    protected GameScope GameScope;
    protected Vector2 _attackPoint;
    private float _damageByHealthKoef = 1;
    public bool OnFightField;

    protected float _damage;
    protected float _damageWithEffects;
    private float _reloadTime = 0f;
    private Animator _animator;
    private Animator _healthBarAnimator;
    /// <summary>
    /// Volatile because it is read and written from the locked Update body and from DieMode.
    /// </summary>
    private volatile bool _isDead;
    private bool _readyToDestroy;
    private float _fightSpeedWithEffects;
    private float _walkSpeedWithEffects;
    private float _speedWithEffects;

    private const string AnimatorState = "State";
    private const string AnimationVariant = "AnimationVariant";
    private float _decelerationTime;
    private float _speedDeceleration;
    /// <summary>
    /// Extra attack animations, keyed by AttackType. InitInternal registers only Wind and
    /// TargetEffect.
    /// </summary>
    Dictionary<AttackType, IAddinionalAnimator> _aditionalAnimators;
    private bool _isHealthBarHide;
    /// <summary>
    /// Seconds the health bar stays visible after ShowHealthBar.
    /// </summary>
    private const float HealthBarShowTimeConst = 2f;
    private float _healthBarShowTime;
    private float _deltaTime;
    /// <summary>
    /// References to GameScope's own lists, so units that GameScope adds or removes are seen at
    /// once. _aponents is the opposite side and _friends is this unit's side.
    /// </summary>
    List<ITarget> _aponents;
    List<ITarget> _friends;
    /// <summary>
    /// Set when health changes. The next active Update then calls ShowHealthBar.
    /// </summary>
    private bool _needReDrawHealth;
    /// <summary>
    /// Length of the first "fight" clip. It stays 0 if no clip matches.
    /// </summary>
    private float _fightAnimationLength;
    protected float _damageWithoutWeapon;
    /// <summary>
    /// True while the unit stands in a discord area. GetApponents and GetMoveTarget then treat both
    /// sides as opponents.
    /// </summary>
    private bool _inDiscord;
    private float _sleepTime;
    /// <summary>
    /// Accumulates time spent attacking a Boss or Village. CanAttack uses it to look for another
    /// target after 5 seconds.
    /// </summary>
    private float _bossAttackTime;
    private bool _init;
    private volatile bool _isScoreInc;
    private AudioSource _audioSource;
    private bool _isDeadAudioStart;
    /// <summary>
    /// Running total of healing, taken from negative values passed to DecreaseCurrentHealth.
    /// </summary>
    private float _restoredHealth;

    /// <summary>
    /// Damage per hit is Power times Weapon. For example, Power 10 and Weapon 1.5 give 15, and with
    /// a start weapon value of 1 the damage without weapon is 10.
    /// </summary>
    public virtual void InitDamage()
    {
        _damage = Power * Weapon;
        _damageWithoutWeapon = Power * _weaponStartValue;
    }

    /// <summary>
    /// Double-checked lock so the setup body runs once. _init is set first, so a unit in StopMode
    /// stays initialised after only fetching its AudioSource.
    /// </summary>
    private void InitInternal()
    {
        if (!_init)
        {
            lock (_lockInitObj)
            {
                if (!_init)
                {
                    _init = true;
                    _audioSource = GetComponent<AudioSource>();
                    if (StopMode)
                        return;
                    else
                    {
                        // A zero multiplier is treated as unset and replaced with 1.
                        if (EfficiencyKoef == 0) EfficiencyKoef = 1;
                        if (ProbabilityKoef == 0) ProbabilityKoef = 1;

                        _aditionalAnimators = new Dictionary<AttackType, IAddinionalAnimator>();
                        _aditionalAnimators.Add(AttackType.Wind, new WindAnimator(this));
                        _aditionalAnimators.Add(AttackType.TargetEffect, new TargetAnimator(this));

                        GameScope = GameScope.GetInstance();
                        _animator = GetComponent<Animator>();
                        _healthBarAnimator = HealthBarBack.GetComponent<Animator>();
                        HealthBarDrawer healthBarDrawer = new HealthBarDrawer();

                        // Players start facing right and enemies left. Flip and FlipIfNeed toggle
                        // from this value.
                        Direction = IsPlayer ? Direction.Right : Direction.Left;

                        InitCurrentPosition(transform.position);

                        // Init resets health and the per-life flags. InitAttackPoint then needs
                        // GameScope, which was fetched above.
                        Init();
                        InitAttackPoint();

                        // Without a GameScope the opponent lists, field state and sprite
                        // replacement are left uninitialised.
                        if (GameScope == null)
                            return;

                        _aponents = IsPlayer ? GameScope.EnemyUnits : GameScope.PlayerUnits;
                        _friends = !IsPlayer ? GameScope.EnemyUnits : GameScope.PlayerUnits;

                        InitOnFightField();
                        ReplaceSprites(transform);

                        if (NeedFlip)
                            StartFlip();
                    }
                }
            }
        }
    }

    /// <summary>
    /// InitUnit calls this before UnitCreator.ApplyUpgrades, so the recorded value is the
    /// pre-upgrade Weapon.
    /// </summary>
    public void InitWeaponStartValue()
    {
        _weaponStartValue = Weapon;
    }

    /// <summary>
    /// Restores full health and clears the death, score, audio, fight and discord flags. It also
    /// redraws the health bar.
    /// </summary>
    public void Init()
    {
        CurrentHealth = Health;
        UpdateDamageByHealthKoef();
        _readyToDestroy = false;
        _isDead = false;
        _isScoreInc = false;
        _isDeadAudioStart = false;
        _canFinishFightMode = true;
        _inDiscord = false;

        UpdateHealthBar();
    }

    /// <summary>
    /// The multiplier is recomputed only for units with IsIncreasedDamageByHealth. For others it
    /// stays at its initial 1.
    /// </summary>
    private void UpdateDamageByHealthKoef()
    {
        if (IsIncreasedDamageByHealth)
        {
            _damageByHealthKoef = GetDamageByHealthKoef();
        }
    }

    public void InitCurrentPosition(Vector2 position)
    {
        _currentPosition = position;
    }

    /// <summary>
    /// One hit lands per fight clip played at _fightSpeed. For example, 10 damage with a 2 s clip
    /// at speed 1 gives 5 per second. A zero clip length makes the float division yield infinity.
    /// </summary>
    public float GetDamagePerSecondWithoutWeapon()
    {
        return _damageWithoutWeapon / (_fightAnimationLength / _fightSpeed);
    }

    public float GetDamageInfo()
    {
        // Healers report their per-hit value as negative.
        return (this is Healer) ? _damage * -1 : _damage;
    }

    public float GetDamagePerSecond()
    {
        return _damage / (_fightAnimationLength / _fightSpeed);
    }

    public float GetAttackSpeed()
    {
        return GetAttackSpeed(_fightSpeed);
    }

    /// <summary>
    /// Attacks per minute. For example, a 1 s clip at speed 2 with TimeScale 1 gives 60 / 0.5 =
    /// 120.
    /// </summary>
    public float GetAttackSpeed(float fightSpeed)
    {
        return 60 / ((_fightAnimationLength / fightSpeed) / Assets.Scripts.GameScope.TimeScale);
    }

    public float GetUnitEfficiency()
    {
        return EfficiencyKoef;
    }

    /// <summary>
    /// DPS scaled by EfficiencyKoef, which InitInternal defaults to 1.
    /// </summary>
    public float GetDamagePerSecondPlas()
    {
        return GetDamagePerSecond() * EfficiencyKoef;
    }

    /// <summary>
    /// Current health raised by Armor as a percentage. For example, 100 health with 20 armor gives
    /// 120.
    /// </summary>
    public float GetHealthPlas()
    {
        return GetCurrentHealth() * (1 + Armor / 100);
    }

    public void Awake()
    {
        CooldownMaxTime = CooldownTime;
        InitUnit();
    }

    protected void Start()
    {
        // Runs after Awake, so Randomize adjusts Speed after upgrades are applied.
        Randomize(GameScope.GetInstance());
    }

    /// <summary>
    /// Takes the first clip whose lower-cased name contains "fight" and stops searching there.
    /// </summary>
    public void InitFightAnimationLength()
    {
        Animator animator = transform.GetComponent<Animator>();
        RuntimeAnimatorController ac = animator.runtimeAnimatorController;
        for (int i = 0; i < ac.animationClips.Length; i++)
        {
            if (ac.animationClips[i].name.ToLower().Contains("fight"))
            {
                _fightAnimationLength = ac.animationClips[i].length;
                break;
            }
        }
    }

    /// <summary>
    /// Walks the hierarchy depth-first. Each node's sprite replacer runs before its children. Its
    /// animation sprite replacers are initialised only after all children are processed.
    /// </summary>
    private void ReplaceSprites(Transform transform)
    {
        var spriteReplacer = transform.GetComponent<SpriteReplacerBase>();
        if (spriteReplacer != null)
        {
            spriteReplacer.ChangeSpriteIfNeed(this);
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            ReplaceSprites(transform.GetChild(i));
        }
        var animataionReplacers = transform.GetComponents<AnimationSpriteReplacerBase>();
        foreach (var item in animataionReplacers)
        {
            item.Init();
        }
    }

    /// <summary>
    /// Units start off the fight field. CheckOnFightField latches it to true once the unit passes
    /// between the two attack points.
    /// </summary>
    public virtual void InitOnFightField()
    {
        OnFightField = false;
    }

    public virtual void InitAttackPoint()
    {
        if (GameScope == null)
            return;
        // Players head for the enemy attack point and enemies for the player attack point.
        _attackPoint = IsPlayer ? GameScope.GetEnemyAttackPoint() : GameScope.GetPlayerAttackPoint();
    }



    /// <summary>
    /// Order matters here. Position and area effects are refreshed before the state branch, so
    /// AttackMode and MoveMode use this frame's speeds and targets.
    /// </summary>
    protected void Update()
    {
        if (GameScope == null || !GameScope.IsGameCanPlay) return;

        _deltaTime = Time.deltaTime;

        if (StopMode || ActionType == ActionType.Wait) return;

        _currentPosition = transform.position;

        lock (DieLockObject)
        {
            CheckDiscordAreaEffect();
            CheckPlayerRageAreaEffect();
            HideHealthBarIfNeed();

            // A unit marked dead whose health became positive again (and is not being destroyed)
            // is revived into Move.
            if (_isDead && !_readyToDestroy && CurrentHealth > 0)
            {
                _isDead = false;
                ActionType = ActionType.Move;
            }

            // Priority runs from sinking for destruction, to entering death, to idling while dead,
            // and only then to normal behaviour.
            if (_readyToDestroy)
            {
                MoveDownAndDestroy();
            }
            else if (CurrentHealth <= 0 && !_isDead)
            {
                DieMode();
            }
            else if (ActionType == ActionType.Die || CurrentHealth <= 0)
            {
                return;
            }
            else
            {
                MakeRegeneration();

                if (_needReDrawHealth)
                {
                    _needReDrawHealth = false;
                    ShowHealthBar();
                }

                CorrectDecelerationTime();

                // Sleep time comes from entering a discord area. The unit stands still until it
                // runs out.
                if (_sleepTime > 0)
                {
                    _sleepTime -= _deltaTime;
                    Stay();
                    return;
                }

                // Once the boss is gone, players stand still and enemies walk back to the enemy
                // start point.
                if (GameScope.IsBossGone())
                {
                    if (IsPlayer)
                        Stay();
                    else
                        MoveMode(GameScope.GetEnemyStartPoint().x);

                }
                else if (CanAttack())
                    AttackMode();
                else
                {
                    // A null move target makes the unit stand. Arriving at the target only calls
                    // Stay if the unit is not already standing.
                    NullableFloat nextCell = GetMoveTarget();
                    if (InTargetPosition(nextCell))
                    {
                        if (ActionType != ActionType.Stay)
                            Stay();
                    }
                    else if (nextCell != null)
                        MoveMode(nextCell.Value);

                    else
                        Stay();
                }
            }
        }
    }

    /// <summary>
    /// Every frame, the effect values are reset from their bases before any multipliers are
    /// applied, so effects never accumulate across frames. Only player units receive rage effects.
    /// </summary>
    private void CheckPlayerRageAreaEffect()
    {
        _damageWithEffects = _damage;
        _fightSpeedWithEffects = _fightSpeed;
        _walkSpeedWithEffects = _walkSpeed;
        _speedWithEffects = Speed;

        if (!IsPlayer)
            return;

        ApplyIfNeedPlayerRageAreaEffectsForUnit();
    }

    /// <summary>
    /// Splits max health into thirds. With Health 90, health of 60 or more gives 1, health between
    /// 30 and 60 gives 1.25, and health of 30 or less gives 1.5.
    /// </summary>
    public float GetDamageByHealthKoef()
    {
        if (IsIncreasedDamageByHealth)
        {
            float maxHealth = GetMaxHealth();
            float part = maxHealth / 3;
            if (CurrentHealth >= maxHealth - part)
                return 1;
            if (part < CurrentHealth && CurrentHealth < maxHealth - part)
                return 1.25f;
            if (CurrentHealth <= part)
                return 1.5f;
        }
        return 1;
    }

    /// <summary>
    /// Overlapping rage areas multiply. Two areas of 1.2 each scale damage and all speeds by 1.44.
    /// </summary>
    private void ApplyIfNeedPlayerRageAreaEffectsForUnit()
    {
        List<PlayerRageAreaEffectButton> playerRageAreaEffects = GameScope.GetPlayerRageAreaEffects();
        for (int i = 0; i < playerRageAreaEffects.Count; i++)
        {
            if (playerRageAreaEffects[i].IsUnitInArea(this))
            {
                _damageWithEffects *= playerRageAreaEffects[i].GetValue();
                _fightSpeedWithEffects *= playerRageAreaEffects[i].GetValue();
                _walkSpeedWithEffects *= playerRageAreaEffects[i].GetValue();
                _speedWithEffects *= playerRageAreaEffects[i].GetValue();
            }
        }
    }

    /// <summary>
    /// Only units already on the fight field are affected. Entering a discord area starts a
    /// one-second sleep and clears targets. Leaving clears targets again so selection restarts
    /// against the normal opponents.
    /// </summary>
    private void CheckDiscordAreaEffect()
    {
        if (!OnFightField)
            return;

        List<DiscordAreaEffectButton> discordAreaEffects = GameScope.GetDiscordAreaEffects();
        DiscordAreaEffectButton discordAreaEffect = null;
        for (int i = 0; i < discordAreaEffects.Count; i++)
        {
            if (discordAreaEffects[i].IsUnitInArea(this))
            {
                discordAreaEffect = discordAreaEffects[i];
                break;
            }
        }
        if (discordAreaEffect != null)
        {
            if (!_inDiscord)
            {
                _inDiscord = true;
                _sleepTime = 1f; 
                ResetTargets();
            }
        }
        else if (_inDiscord)
        {
            _inDiscord = false;
            ResetTargets();
        }
    }

    private void ResetTargets()
    {
        Targets.Clear();
    }

    /// <summary>
    /// After Stay the unit always ends up facing right.
    /// </summary>
    public virtual void Stay()
    {
        SetAnimatorState(ActionType.Stay, _fightSpeed);
        if (Direction == Direction.Left)
            Flip();
    }

    /// <summary>
    /// Toggles Direction and rotates the unit and the health bar background by 180 degrees around
    /// Y.
    /// </summary>
    protected void Flip()
    {
        if (Direction == Direction.Left)
        {
            Direction = Direction.Right;
            transform.Rotate(0, -180, 0);
            HealthBarBack.transform.Rotate(0, -180, 0);
        }
        else
        {
            Direction = Direction.Left;
            transform.Rotate(0, 180, 0);
            HealthBarBack.transform.Rotate(0, 180, 0);
        }
    }

    /// <summary>
    /// Mirrors the unit through a negative x scale. Each child named "HealthBar" is mirrored again,
    /// which cancels the parent's mirror for that child.
    /// </summary>
    protected void StartFlip()
    {
        Vector2 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name == "HealthBar")
            {
                _facingRighat = !_facingRighat;
                theScale = child.localScale;
                theScale.x *= -1;
                child.localScale = theScale;
            }
        }
    }

    /// <summary>
    /// Once per second, heals by Regeneration up to Health and plays the particle effect at the
    /// unit's sorting order. For example, Health 100, CurrentHealth 98 and Regeneration 5 clamp to
    /// 100. The particle instance is created on first use and then reused.
    /// </summary>
    private void MakeRegeneration()
    {
        if (Regeneration < 0.001 || CurrentHealth >= Health)
            return;

        if (_regenerationTime <= 0)
        {
            ShowHealthBar();
            if (ParticleEffectInstance == null)
                ParticleEffectInstance = Instantiate(ParticleEffect);
            ParticleEffectInstance.transform.position = new Vector2(_currentPosition.x, _currentPosition.y);
            if (ParticleEffectInstanceRenderer == null)
                ParticleEffectInstanceRenderer = ParticleEffectInstance.GetComponent<Renderer>();
            ParticleEffectInstanceRenderer.sortingOrder = SortingOrder;
            ParticleEffectInstance.Play();
            if (CurrentHealth + Regeneration > Health)
                CurrentHealth = Health;
            else
            {
                CurrentHealth += Regeneration;
                _needReDrawHealth = true;
            }
            UpdateDamageByHealthKoef();
            UpdateHealthBar();

            _regenerationTime = 1;
        }
        else
        {
            _regenerationTime -= _deltaTime;
        }
    }

    /// <summary>
    /// Scales the bar's x by the health ratio, so 25 of 100 health gives 0.25.
    /// </summary>
    private void UpdateHealthBar()
    {
        Transform healthBarTransform = HealthBar.transform;
        float koef = CurrentHealth / Health;
        healthBarTransform.localScale = new Vector2(koef, 1);
    }

    private void CorrectDecelerationTime()
    {
        if (_decelerationTime > 0)
        {
            _decelerationTime -= _deltaTime;
        }
    }

    /// <summary>
    /// Sinks the unit at 0.3 units per second until y reaches -8, then hands it to the object
    /// pooler for its side.
    /// </summary>
    private void MoveDownAndDestroy()
    {
        int downBorder = -8;
        if (_currentPosition.y > downBorder)
        {
            transform.position = Vector2.MoveTowards(_currentPosition, new Vector2(_currentPosition.x, downBorder), 0.3f * _deltaTime);
        }
        else
        {
            if (IsPlayer)
            {
                GameScope.ObjectPooler.EnqueuePlayer(this);
            }
            else
            {
                GameScope.ObjectPooler.EnqueueEnemy(this);
            }
        }
    }

    /// <summary>
    /// Single-target units keep their first valid target. While that target is a Boss or Village,
    /// time accumulates, and after 5 s FindSingleTarget looks for a different target, preferring
    /// regular units. Multi-target units rescan every frame, adding to the existing valid targets.
    /// </summary>
    private bool CanAttack()
    {
        if (!CheckOnFightField())
            return false;

        if (Targets.Count != 0)
            ExcludeBadTargets();

        if (!IsMultiTarget)
            for (int i = 0; i < Targets.Count; i++)
            {
                ITarget target = Targets[i];
                if ((target.IsOnAfightField()) && InAttackDistance(target) && AdditionalAttackCondition(target))
                {
                    if (target is Boss || target is Village)
                    {
                        if (_bossAttackTime > 5)
                        {
                            FindSingleTarget(target);
                            return true;
                        }
                        _bossAttackTime += _deltaTime;
                    }

                    return true;
                }
            }

        if (!IsMultiTarget)
            return FindSingleTarget(null);

        RescanTargets();

        return Targets.Count > 0;
    }

    private bool CheckOnFightField()
    {
        if (!OnFightField)
        {
            // The check is strict, so a unit standing exactly on an attack point is not on the
            // field.
            if (IsBetween(_currentPosition.x, GameScope.GetPlayerAttackPoint().x, GameScope.GetEnemyAttackPoint().x))
            {
                OnFightField = true;
            }
            else
                return false;
        }

        return true;
    }

    private bool IsBetween(float point, float border1, float border2)
    {
        float min = System.Math.Min(border1, border2);
        float max = System.Math.Max(border1, border2);
        return point > min && point < max;
    }

    /// <summary>
    /// The first valid opponent in list order fixes a band from this unit's x toward it, spanning
    /// AttackDistance. Later opponents are added only if inside that band. For example, at x 0 with
    /// AttackDistance 3 and a first target at x 2, the band is 0..3 and a target at -1 is skipped.
    /// </summary>
    private void RescanTargets()
    {
        List<ITarget> targets = GetApponents();
        float? endAttackArea = null;

        for (int i = 0; i < targets.Count; i++)
        {
            ITarget target = targets[i];
            if (target != null)
            {
                if (endAttackArea == null)
                {
                    if (InAttackDistance(target) && !Targets.Contains(target) && IsAlive(target) && AdditionalAttackCondition(target))
                    {
                        Targets.Add(target);
                        endAttackArea = (target.GetCurrentPosition().x > _currentPosition.x) ? _currentPosition.x + AttackDistance : _currentPosition.x - AttackDistance;
                    }
                }
                else
                {
                    if (InAttackArea(target, endAttackArea.Value) && !Targets.Contains(target) && IsAlive(target) && AdditionalAttackCondition(target))
                    {
                        Targets.Add(target);
                    }
                }
            }
        }
        // A MaxTargetCount of 0 means no limit. Otherwise random targets are dropped until the
        // count fits.
        while (MaxTargetCount != 0 && Targets.Count > MaxTargetCount)
            Targets.RemoveAt(UnityEngine.Random.Range(0, Targets.Count));
    }

    private bool InAttackArea(ITarget unit, float endAttackArea)
    {
        float targetX = unit.GetCurrentPosition().x;
        // The band is inclusive at both ends and works in either direction.
        return targetX >= _currentPosition.x && targetX <= endAttackArea || targetX >= endAttackArea && targetX <= _currentPosition.x;
    }

    /// <summary>
    /// The index advances only when a target is kept, so removals do not skip the next entry.
    /// </summary>
    private void ExcludeBadTargets()
    {
        int i = 0;
        ITarget target = null;
        while (i < Targets.Count)
        {
            target = Targets[i];
            if (target == null)
            {
                Targets.RemoveAt(i);
            }
            else if (!IsAlive(target) || !InAttackDistance(target))
            {
                Targets.Remove(target);
            }
            else
                i++;
        }
    }

    public Vector2 GetCurrentPosition()
    {
        return _currentPosition;
    }

    public static bool IsAlive(ITarget target)
    {
        // A target with 0.01 health or less counts as dead.
        return target.GetCurrentHealth() > 0.01f;
    }

    /// <summary>
    /// Regular opponents are preferred and one is picked at random. A Boss or Village is chosen
    /// only when no regular opponent qualifies, and the last one seen wins. A non-null argument is
    /// excluded from the search. Targets is left untouched when nothing qualifies.
    /// </summary>
    private bool FindSingleTarget(ITarget target)
    {
        _bossAttackTime = 0;
        List<ITarget> targetList = new List<ITarget>();
        ITarget bigTarget = null;
        List<ITarget> apponets = GetApponents();
        for (int i = 0; i < apponets.Count; i++)
        {
            ITarget item = apponets[i];
            if (item == null || item.GetCurrentHealth() <= 0)
                continue;
            var inAttackDistance = InAttackDistance(item);
            if (target == null && inAttackDistance || (target != null && target != item && inAttackDistance))
            {
                if (AdditionalAttackCondition(item))
                {
                    if (item is Boss || item is Village)
                        bigTarget = item;
                    else
                        targetList.Add(item);
                }
            }
        }
        if (targetList.Count == 0 && bigTarget == null)
            return false;

        ResetTargets();
        if (targetList.Count > 0)
        {
            Targets.Add(targetList[UnityEngine.Random.Range(0, targetList.Count)]);
            return true;
        }

        Targets.Add(bigTarget);
        return true;
    }

    protected virtual bool AdditionalAttackCondition(ITarget unit)
    {
        return true;
    }

    /// <summary>
    /// Compares x distance only. When the target is a Unit facing the same way and this unit is
    /// moving or standing, reach shrinks by 1, so AttackDistance 3 acts as 2.
    /// </summary>
    private bool InAttackDistance(ITarget unit)
    {
        float sub = 0f;
        Unit inThere = unit as Unit;
        if (inThere != null)
        {
            if (Direction == inThere.Direction)
            {
                if (ActionType == ActionType.Move || ActionType == ActionType.Stay)
                {
                    sub = 1f;
                }
            }
        }
        return Math.Abs(_currentPosition.x - unit.GetCurrentPosition().x) <= (AttackDistance - sub);
    }

    private bool InTargetPosition(NullableFloat x)
    {
        if (x == null)
            return false;

        // Arrival tolerance is 0.01 on x.
        return System.Math.Abs(x.Value - _currentPosition.x) < 0.01;
    }

    /// <summary>
    /// In discord, a new list holds both sides minus this unit and GameScope's two attack-point
    /// objects. Otherwise the shared opponent list itself is returned.
    /// </summary>
    protected virtual List<ITarget> GetApponents()
    {
        if (_inDiscord)
        {
            List<ITarget> allUnits = new List<ITarget>();
            allUnits.AddRange(_friends);
            allUnits.AddRange(_aponents);
            allUnits.Remove(this);
            allUnits.Remove(GameScope.GetAttackPount(GameScope.EnemyAttackPoint));
            allUnits.Remove(GameScope.GetAttackPount(GameScope.PlayerAttackPoint));
            return allUnits;
        }

        return _aponents;
    }

    /// <summary>
    /// The death sound and the score award each happen once per life, guarded by their flags and
    /// locks. An enemy awards ScoreByKilling times MoneyByKillKoef, so 10 times 1.5 gives 15.
    /// Either side is removed from its GameScope list. The Die state then blocks other states
    /// unless ignoreDie is passed.
    /// </summary>
    private void DieMode()
    {
        if (!_isDeadAudioStart)
        {
            lock (_deadAudioLockObj)
            {
                if (!_isDeadAudioStart)
                {
                    _isDeadAudioStart = true;
                    GameScope.PlayAudio(GetRandomAudio(DieAudios));
                }
            }
        }

        _isDead = true;
        _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, false);
        if (!IsPlayer)
        {
            if (!_isScoreInc)
            {
                lock (_incScorelockObj)
                {
                    if (!_isScoreInc)
                    {
                        _isScoreInc = true;
                        float earnedScore = ScoreByKilling * GameScope.MoneyByKillKoef;
                        GameScope.IncScore(earnedScore);
                        GameScope.SetNeedUpdateScoreTrue();
                        GameScope.KillScore += earnedScore;
                    }
                }
            }
            GameScope.EnemyUnits.Remove(this);
        }
        else
        {
            GameScope.PlayerUnits.Remove(this);
        }

        SetAnimatorState(ActionType.Die, 1f);
    }

    /// <summary>
    /// Counts down the display time. Once it reaches zero, the animator's show flag is cleared
    /// every frame.
    /// </summary>
    private void HideHealthBarIfNeed()
    {
        _healthBarShowTime -= _deltaTime;
        if (!_isHealthBarHide && _healthBarShowTime <= 0)
        {
            _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, false);
        }
    }

    /// <summary>
    /// Restarts the 2 s display window. Dead units keep the bar hidden.
    /// </summary>
    private void ShowHealthBar()
    {
        _healthBarShowTime = HealthBarShowTimeConst;
        if (!_isDead)
        {
            _healthBarAnimator.SetBool(_HealthBarIsShowAnimatorParamName, true);
        }
    }




    /// <summary>
    /// Die is sticky: other states apply only if the unit is not dying or ignoreDie is true. The
    /// animation variant is 1 or 2, since the integer Random.Range excludes its upper bound.
    /// Returns whether the state was applied.
    /// </summary>
    private bool SetAnimatorState(ActionType actionType, float speed, bool ignoreDie = false)
    {
        if (this.ActionType != ActionType.Die || ignoreDie)
        {
            this.ActionType = actionType;
            int animationVariant = UnityEngine.Random.Range(1, 3);

            _animator.SetInteger(AnimationVariant, animationVariant);
            _animator.SetInteger(AnimatorState, (int)actionType);
            _animator.speed = speed;

            return true;
        }
        return false;
    }

    public void Destroy()
    {
        _readyToDestroy = true;
    }

    public Animator GetAnimator()
    {
        return _animator;
    }

    private void AttackMode()
    {
        // Fight state is entered only by units that are still alive.
        if (ActionType != ActionType.Fight && CurrentHealth >= _deadHealth)
        {
            SetAnimatorState(ActionType.Fight, _fightSpeedWithEffects);
        }

        // For example, a rage-boosted fight speed of 1.2 at low health (multiplier 1.5) plays at
        // 1.8. The unit turns toward the first target, which CanAttack has just ensured exists.
        ActualizeAnimationSpeed(_fightSpeedWithEffects * _damageByHealthKoef);
        FlipIfNeed(Targets.FirstOrDefault().GetCurrentPosition().x);
    }

    /// <summary>
    /// Plays a kick sound, then hits every target still in reach. Out-of-range and null targets are
    /// removed. Targets killed below the dead threshold are removed without advancing the index.
    /// Shot attackers keep their targets here without dealing damage.
    /// </summary>
    private void MakeDamage()
    {
        GameScope.PlayAudio(GetRandomAudio(KickAudios));

        if (Targets.Count != 0)
        {
            int i = 0;
            ITarget target = null;
            while (i < Targets.Count)
            {
                target = Targets[i];
                if (target == null || !InAttackDistance(target))
                {
                    Targets.RemoveAt(i);
                }
                else
                {
                    if (AttackType != AttackType.Shot)
                    {
                        if (AdditionalAttackCondition(target))
                        {
                            AdditionaAttackAction();
                            DamageHelper.MakeDamage(target, this, _damageWithEffects, MeatDamageKoef, ArmorDamageKoef, Deceleration, DecelerationDuration);
                        }

                        if (target.GetCurrentHealth() < _deadHealth)
                        {
                            Targets.RemoveAt(i);
                            continue;
                        }
                    }
                    i++;
                }
            }
        }
    }

    protected virtual void AdditionaAttackAction()
    { }

    private AudioClip GetRandomAudio(AudioClip[] audioClips)
    {
        // Expects a non-empty array, since index 0 is picked even when the length is 0.
        return audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
    }

    /// <summary>
    /// Only AttackType values registered in _aditionalAnimators produce an extra animation.
    /// </summary>
    public void ShowAttackEffect()
    {
        if (Targets.Count > 0 && AdditionalAttackCondition(Targets[0]))
        {
            StartAdditionalAnimation();
        }
    }

    void StartAdditionalAnimation()
    {
        if (_aditionalAnimators.ContainsKey(AttackType))
        {
            _aditionalAnimators[AttackType].Animate();
        }
    }

    /// <summary>
    /// Applies deceleration areas to both the animation speed and the movement speed. While a fight
    /// is in progress (_canFinishFightMode false), it switches the state but does not move.
    /// </summary>
    public void MoveMode(float finishPountX, bool ignoreDie = false)
    {
        float effectK = GetDeacelerationAreaEffectsKoefForUnit();
        float walkSpeed = _walkSpeedWithEffects * effectK;

        if (ActionType != ActionType.Move && CurrentHealth > _deadHealth)
        {
            SetAnimatorState(ActionType.Move, walkSpeed, ignoreDie);
        }
       
        if (!_canFinishFightMode)
            return;

        ActualizeAnimationSpeed(walkSpeed);
        FlipIfNeed(finishPountX);

        float mooveSpeed = GetSpeed() * effectK;
        Vector2 target = new Vector2(finishPountX, _currentPosition.y);

        // Moves along x only, keeping the current y.
        if (Math.Abs(finishPountX - _currentPosition.x) > 0)
        {
            Vector2 position = Vector2.MoveTowards(_currentPosition, target, mooveSpeed * _deltaTime);
            transform.position = position;
        }
        else if (GameScope.IsBossGone() && !IsPlayer)
        {
            // Passing the GameObject calls Unity's static Destroy, not this unit's own Destroy
            // method. It applies only to enemies that have reached their point after the boss is
            // gone.
            Destroy(transform.gameObject);
        }
    }

    private void ActualizeAnimationSpeed(float animationSpeed)
    {
        if (_animator.speed != animationSpeed)
            _animator.speed = animationSpeed;
    }

    protected int GetOperationSignByPlayer()
    {
        return IsPlayer ? 1 : -1;
    }

    /// <summary>
    /// Flips only when the point lies on the side the unit is not facing. An equal x never flips.
    /// </summary>
    private void FlipIfNeed(float finishPountX)
    {
        if ((finishPountX > _currentPosition.x && Direction == Direction.Left) || (finishPountX < _currentPosition.x && Direction == Direction.Right))
        {
            Flip();
        }
    }

    /// <summary>
    /// In discord, the unit heads for the opponent nearest on x, and returns null when none are
    /// left. Enemies always head for their attack point. Players follow GameScope.GameMode.
    /// </summary>
    public virtual NullableFloat GetMoveTarget()
    {
        if (_inDiscord)
        {
            List<ITarget> discordAponents = GetApponents();
            ITarget nearesnTarget = discordAponents.FirstOrDefault();
            if (nearesnTarget == null)
                return null;
            float minDistance = Math.Abs(_currentPosition.x - nearesnTarget.GetCurrentPosition().x);
            for (int i = 1; i < discordAponents.Count; i++)
            {
                float currentDistance = Math.Abs(_currentPosition.x - discordAponents[i].GetCurrentPosition().x);
                if (currentDistance < minDistance)
                {
                    minDistance = currentDistance;
                    nearesnTarget = discordAponents[i];
                }
            }
            return new NullableFloat(nearesnTarget.GetCurrentPosition().x);
        }
        else
        {
            if (!IsPlayer)
            {
                return new NullableFloat(GetAttackPoint().x);
            }
            else
            {
                switch (GameScope.GameMode)
                {
                    case GameMode.Attack:
                        return new NullableFloat(GetAttackPoint().x);
                    case GameMode.HoldPosition:
                        // Players hold AttackDistance back toward their own side. A hold point of
                        // 5 with AttackDistance 2 gives 3.
                        return new NullableFloat(GameScope.HoldPositionPoint.Value - AttackDistance * GetOperationSignByPlayer());
                    case GameMode.Retreat:
                        return new NullableFloat(GameScope.GetPlayerRetreatPoint());
                }
            }
        }

        return new NullableFloat(GetAttackPoint().x);
    }

    protected Vector2 GetAttackPoint()
    {
        return _attackPoint;
    }

    protected Vector2 GetApponentAttackPoint()
    {
        return _attackPoint;
    }

    /// <summary>
    /// An active slowdown cuts speed by a percentage. For example, speed 4 with a 25 percent
    /// slowdown gives 3.
    /// </summary>
    public float GetSpeed()
    {
        float spped = _speedWithEffects * MovingSpeedKoef;
        if (_decelerationTime > 0)
        {
            return spped * (1 - _speedDeceleration / 100);
        }
        return spped;
    }

    /// <summary>
    /// Shifts Speed randomly by up to 12.5 percent either way. Speed 4 gives a delta of 0.5. The
    /// same offset also sets the walk animation speed.
    /// </summary>
    public void Randomize(GameScope gameScope)
    {
        float delta = Speed * 0.25f / 2;
        float speedKey = UnityEngine.Random.Range(-delta, delta);

        Speed += speedKey;
        _walkSpeed = (1 + 1 * speedKey) * MovingSpeedKoef;
    }

    /// <summary>
    /// Negative damage heals, and its magnitude is added to the restored-health total. Health is
    /// not clamped to the maximum here.
    /// </summary>
    public void DecreaseCurrentHealth(float damage)
    {
        if (damage < 0)
        {
            _restoredHealth -= damage;
        }

        ShowHealthBar();
        CurrentHealth -= damage;
        UpdateDamageByHealthKoef();
        _needReDrawHealth = true;
        UpdateHealthBar();
    }

    /// <summary>
    /// Armor never drops below zero, and armor already at zero is left alone.
    /// </summary>
    public void DecreaseArmor(float damage)
    {
        ShowHealthBar();
        if (Armor > 0)
        {
            Armor -= damage;
            if (Armor < 0)
                Armor = 0;
        }
    }

    public float GetCurrentHealth()
    {
        return CurrentHealth;
    }

    public float GetMaxHealth()
    {
        return Health;
    }

    public float GetArmor()
    {
        return Armor;
    }

    /// <summary>
    /// Restarts the slowdown when none is active, or when the stored percent differs from the
    /// incoming value by more than 0.001. The stored percent is reduced by this unit's Power, so 30
    /// against Power 10 slows by 20 percent.
    /// </summary>
    public void DecreaseSpeed(float deceleration, float decelerationDuration)
    {
        if (_decelerationTime <= 0 || (_decelerationTime > 0 && Math.Abs(_speedDeceleration - deceleration) > 0.001f))
        {
            _decelerationTime = decelerationDuration;
            _speedDeceleration = deceleration - Power;
        }
    }

    public void SetMaxHealth(float maxHealth)
    {
        // Sets both the maximum and the current health, so the unit is at full health afterwards.
        Health = CurrentHealth = maxHealth;
        UpdateDamageByHealthKoef();
        UpdateHealthBar();
    }

    public float GetRestoredHealth()
    {
        return _restoredHealth;
    }

    public bool IsOnAfightField()
    {
        return OnFightField;
    }

    public void SetFightAnimationSpeed(float speed)
    {
        _fightSpeed = speed;
    }

    public bool IsDead()
    {
        return _isDead;
    }

    /// <summary>
    /// A single covering area gives its own value. When several overlap, the first covering area's
    /// value is divided by the total number of areas. For example, with 3 areas, 2 of them covering
    /// the unit and a first value of 0.6, the result is 0.2.
    /// </summary>
    float GetDeacelerationAreaEffectsKoefForUnit()
    {
        float effectK = 1;
        List<DeacelerationAreaEffectButton> deacelerationEffects = GameScope.GetDeacelerationAreaEffects();
        int count = deacelerationEffects.Count;
        if (count == 0)
            return effectK;
        int effectsOnUnitCount = 0;
        for (int i = 0; i < deacelerationEffects.Count; i++)
        {
            if (deacelerationEffects[i].IsUnitInArea(this))
            {
                if (effectsOnUnitCount == 0)
                {
                    effectK = deacelerationEffects[i].GetValue();
                }
                effectsOnUnitCount++;
            }
        }
        if (effectsOnUnitCount > 1)
        {
            effectK /= count;
        }
        return effectK;
    }

    public void Wait()
    {
        // ignoreDie lets Wait replace even a Die state.
        SetAnimatorState(ActionType.Wait, _fightSpeed, true);
    }

    /// <summary>
    /// The order matters: the weapon value is recorded first, then strategies and upgrades are
    /// applied. The fight clip length is measured before InitInternal, and Wait runs under the die
    /// lock.
    /// </summary>
    public void InitUnit()
    {
        InitWeaponStartValue();

        UnitCreator.CreateStrategies(this);
        UnitCreator.ApplyUpgrades(this);

        InitFightAnimationLength();
        InitInternal();

        lock (DieLockObject)
        {
            Wait();
        }
    }

    /// <summary>
    /// MoveMode stops moving the unit until SetFightFinish is called.
    /// </summary>
    public void SetFightStart()
    {
        _canFinishFightMode = false;
    }

    public void SetFightFinish()
    {
        _canFinishFightMode = true;
    }
}
