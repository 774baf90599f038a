using System;

/// <summary>
/// Представляет состояние (модель) игры
/// </summary>
[Serializable]
public struct SaveModel
{
    /// <summary>
    /// Состояния юнитов
    /// </summary>
    public UnitModel[] Units;

    /// <summary>
    /// Представляет состояние (модель) для юнита
    /// </summary>
    [Serializable]
    public struct UnitModel
    {
        /// <summary>
        /// Название класса юнита
        /// </summary>
        public string Name;
        /// <summary>
        /// Стратегии, улучшающие характеристики юнита
        /// </summary>
        public UpdateStrategyModel[] UpdateStrategies;
    }

    /// <summary>
    /// Представляет состояние (модель) для стратегии
    /// </summary>
    [Serializable]
    public struct UpdateStrategyModel
    {
        /// <summary>
        /// Название класса стратегии
        /// </summary>
        public string Name;
        /// <summary>
        /// Уровень стратегии (уровень характеристики юнита)
        /// </summary>
        public int Level;
    }
}
