using Assets.Scripts;
using UnityEngine;

/// <summary>
/// Представляет базовый класс для стратегий улучшения характеристики юнита
/// </summary>
public class UpgradeStrategyBase : MonoBehaviour
{
    /// <summary>
    /// Имя характеристики
    /// </summary>
    public string Name;
    /// <summary>
    /// Изображение
    /// </summary>
    public Sprite Image;
    /// <summary>
    /// Описание
    /// </summary>
    public string Description;
    /// <summary>
    /// Цена
    /// </summary>
    public int Price;
    /// <summary>
    /// Начальная цена
    /// </summary>
    protected int StartPrice;
}
