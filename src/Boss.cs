/*
 * Controls a boss that moves its parent toward the enemy attack point, stops there, and then
 * either starts play or shows the boss tutorial. InitHealth raises its health with the selected
 * side's level. Once current health falls to a tenth of the maximum, the boss turns around and
 * walks back to the enemy start point, signalling GameScope every frame on the way and removing
 * itself on arrival. Each hit updates a UI health bar found by tag.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Repository;
using UnityEngine;
using UnityEngine.UI;

public class Boss : MonoBehaviour, ITarget
{
	public float Speed;
	public float Health;
	public float CurrentHealth;
	public float Armor;
	public float Damage;
	public ActionType ActionType;
	public int Level;
    public int ScoreByKilling;

    private GameScope _gameScope;
	private Animator _animator;
    private HealthBarDrawer _healthBarDrawer;
	/// <summary>
	/// Animator State values used here: 0 for boss call, 1 for stay, 2 for move.
	/// </summary>
	private string _stateAnimatorVariable = "State";
    protected Vector2 _currentPosition;
    private Image _healthBar;
    /// <summary>
    /// Set on first arrival; from then on GetFinishPointX targets the enemy start point instead.
    /// </summary>
    private bool _isInTheBossPoint;
    private float _bossPointX;
    private bool _isFlipped;


    public void Awake()
	{
		ActionType = ActionType.Attack;

        InitHealth();

        _gameScope = GameScope.GetInstance();
		_animator = (Animator)GetComponent(typeof(Animator));

        _healthBarDrawer = new HealthBarDrawer();

        _currentPosition = transform.position;

        // FindGameObjectWithTag returns null when no object has the tag, so the scene must contain
        // one or GetComponent throws.
        _healthBar = GameObject.FindGameObjectWithTag(HealthBarDrawer.BossHealthBarName).GetComponent<Image>();
    }

    public void Start()
    {
        UpdateHealthBar();

        _bossPointX = _gameScope.EnemyAttackPoint.transform.position.x;
    }

    /// <summary>
    /// Adds 200 health per level, weighted by the segment the level falls in, then subtracts 200.
    /// At level 30, levels 0 to 20 add 200 × 2 × 20 = 8000 and levels 20 to 30 add 200 × 5 × 10 =
    /// 10000, so Health grows by 17800.
    /// </summary>
    void InitHealth()
    {
        var levelIndex = Repository.GetLevel(StaticParams.SelectedSide);

        const int SegmentSize = 200;

        var difficultyPointsList = new List<KeyValuePair<int, int>>();
        difficultyPointsList.Add(new KeyValuePair<int, int>(0, 1));
        difficultyPointsList.Add(new KeyValuePair<int, int>(20, 2));
        difficultyPointsList.Add(new KeyValuePair<int, int>(40, 5));
        difficultyPointsList.Add(new KeyValuePair<int, int>(60, 10));
        difficultyPointsList.Add(new KeyValuePair<int, int>(80, 20));

        var summ = 0;
        for (var a = 0; a < difficultyPointsList.Count; a++)
        {
            var segment = difficultyPointsList[a];
            var upBorder = segment.Key;
            var prevUpBorder = a == 0 ? 0 : difficultyPointsList[a - 1].Key;
            var diffKoefficient = segment.Value;
            if (levelIndex >= upBorder)
            {
                var levelsInSegment = a == 0 ? 0 : upBorder - prevUpBorder;
                summ += SegmentSize * diffKoefficient * levelsInSegment;
            }
            else
            {
                var levelsInSegment = a == 0 ? levelIndex : levelIndex - prevUpBorder;
                var actualKoef = (a == 0 ? 1 : diffKoefficient);
                summ += SegmentSize * actualKoef * levelsInSegment;
            }
            if (levelIndex <= upBorder)
            {
                break;
            }
        }

        CurrentHealth = Health += summ - SegmentSize;
    }
    void Update()
    {
        _currentPosition = transform.position;

        if (!_isInTheBossPoint)
        {
            Move();
        }

        // Until GameScope allows play, only the approach walk runs.
        if (!_gameScope.IsGameCanPlay) return;

        // With Health 1000, the retreat starts at 100 or below; the flag limits the turn and the
        // victory sound to one time.
        if (CurrentHealth <= Health * 0.1)
        {
            if (!_isFlipped)
            {
                _isFlipped = true;
                transform.parent.Rotate(0,-180,0);
                _gameScope.PlayVictoryAudio();
            }
            Move();
        }
    }

    private void Move()
	{
        // Runs on every Move after arrival, which means every frame of the retreat.
        if (_isInTheBossPoint)
        {
            _gameScope.BossGone();
        }

        if (ActionType != ActionType.Move)
        {
            ActionType = ActionType.Move;
            _animator.SetInteger(_stateAnimatorVariable, 2);
        }

        var finishPointX = GetFinishPointX();

        var nearPoint = new Vector2(finishPointX, transform.position.y);
        var currentPosition = transform.parent.position;

        // Only x is compared, since the target keeps the parent's own y.
        if (Vector2.Distance(currentPosition, new Vector2(nearPoint.x, currentPosition.y))  > 0.0f) {
			transform.parent.position = Vector2.MoveTowards (currentPosition, new Vector2(nearPoint.x, currentPosition.y), Speed * Time.deltaTime);
		}
        else if (_isInTheBossPoint)
        {
            // Second arrival, at the enemy start point: notify GameScope and remove the boss.
            _gameScope.BossLeft();

            Destroy(transform.gameObject);
        }
        else
		{
		    // First arrival, at the boss point.
		    _isInTheBossPoint = true;
            ActionType = ActionType.Stay;
		    _animator.SetInteger(_stateAnimatorVariable, 1);
		    if (Repository.GetIsTutorialComplete())
		    {
		        _gameScope.GameCanPlay();
		    }
		    else
		    {
		        _gameScope.ShowBossTutorial();
            }
        }
	}

    float GetFinishPointX()
    {
        if (_isInTheBossPoint)
        {
            return _gameScope.GetEnemyStartPoint().x;
        }
        return _bossPointX;
    }

    public void SetBossCallState()
	{
		_animator.SetInteger (_stateAnimatorVariable, 0);
	}

	public void SetStayState()
	{
		_animator.SetInteger (_stateAnimatorVariable, 1);
	}

	public void DecreaseCurrentHealth(float damage)
	{
		CurrentHealth -= damage;
        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        _healthBarDrawer.Draw(_healthBar, CurrentHealth, Health);
    }

    public void DecreaseArmor(float damage)
    {
        Armor -= damage;
        UpdateHealthBar();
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

    public Vector2 GetCurrentPosition()
    {
        return _currentPosition;
    }

    public void DecreaseSpeed(float deceleration, float decelerationDuration)
    {
    }

    public void SetMaxHealth(float maxHealth)
    {
        Health = CurrentHealth = maxHealth;
    }

    public float GetRestoredHealth()
    {
        return 0;
    }

    public bool IsOnAfightField()
    {
        return true;
    }
}
