/*
 * Stationary attack target whose health is drawn on a UI bar. Damage lowers health, hides the
 * perfect-star mark and redraws the bar, and once health is at or below zero EndGame(false) is
 * called on the game scope.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class Village : MonoBehaviour, ITarget
{
    public float Health;
    public float CurrentHealth;
    public float Armor;
    public ActionType ActionType;
    public int Level;
    public GameObject HealthBar;

    private GameScope _gameScope;

    private Animator _animator;
    private HealthBarDrawer _healthBarDrawer;
    private Vector2 _currentPosition;
    private Image _healthBar;

    void Awake()
    {
        ActionType = ActionType.Attack;
        // Health is the inspector-set maximum, and current health starts full.
        CurrentHealth = Health;
        _animator = (Animator) GetComponent(typeof (Animator));
        _healthBarDrawer = new HealthBarDrawer();
        _currentPosition = transform.position;
        _healthBar = HealthBar.GetComponent<Image>();
    }

    void Start()
    {
        _gameScope = GameScope.GetInstance();
        UpdateHealthBar();
    }

    void Update()
    {
        // Checked every frame, so EndGame(false) is called again on each frame while health stays
        // at or below zero.
        if (CurrentHealth <= 0)
        {
            _gameScope.EndGame(false);
        }
    }

    void UpdateHealthBar()
    {
        _healthBarDrawer.Draw(_healthBar, CurrentHealth, Health);
    }

    public void DecreaseCurrentHealth(float damage)
    {
        // Not clamped: for example, 30 health minus 50 damage leaves -20, which still triggers the
        // end check in Update.
        CurrentHealth -= damage;
        UpdateHealthBar();

        _gameScope.HidePerfectStar();
    }

    public void DecreaseArmor(float damage)
    {
        // Armor is not shown on the bar; the redraw uses current and max health only.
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
