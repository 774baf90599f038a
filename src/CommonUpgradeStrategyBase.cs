using Assets.Scripts;
using Assets.Scripts.UI;
using Assets.Scripts.Repository;

/// <summary>
/// Base for upgrades that are not tied to a single unit: inspector data (name, image, localization
/// keys, start price, max level) plus abstract pricing, level and upgrade operations for
/// subclasses.
/// </summary>
public abstract class CommonUpgradeStrategyBase : UnityEngine.MonoBehaviour
{
    public string Name;
    public UnityEngine.Sprite Image;
    public string Description;
    public string MaxLevelDescription;
    public int StartPrice;
    public int MaxLevel;
    private GameScope _gameScope;

    public abstract void InitCurrentValue();
    public abstract float GetNextValue();
    public abstract int GetUpgradePrice();
    public abstract bool IsNotMaxLevel();
    public abstract void Upgrade();

    public abstract float GetCurrentValue();
    public abstract int GetCurrentLevel();

    public abstract int GetAttackCount(int? level = null);



    /// <summary>
    /// Compares the stored money with the subclass's current upgrade price.
    /// </summary>
    public bool IsEnoughMoney()
    {
        var upgradePrice = GetUpgradePrice();
        return Repository.GetMoney() >= upgradePrice;
    }


    protected GameScope GameScope
    {
        get
        {
            // Looks up the GameScope instance on first access and reuses it afterwards.
            if (_gameScope == null)
            {
                _gameScope = GameScope.GetInstance();
            }
            return _gameScope;
        }
    }

    public virtual string GetDescription()
    {
        return LocalizationProvider.GetLocalization(Description);
    }
}
