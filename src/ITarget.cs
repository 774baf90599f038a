using UnityEngine;

/// <summary>
/// Предствляет интерфейс, который описывает методы, которые должен реализовать
/// потенциальный кандидат на наводку
/// </summary>
public interface ITarget
{
    /// <summary>
    /// Уменьшает уровень здоровья
    /// </summary>
    /// <param name="damage">кол-во урона</param>
    void DecreaseCurrentHealth(float damage);
    /// <summary>
    /// Уменьшает уровень брони
    /// </summary>
    /// <param name="damage">кол-во урона</param>
    void DecreaseArmor(float damage);
    /// <summary>
    /// Возвращает текущее значение здоровья
    /// </summary>
    /// <returns>текущее значение</returns>
    float GetCurrentHealth();
    /// <summary>
    /// Возврашает максимальное значение здоровья
    /// </summary>
    /// <returns>максимальное значение</returns>
    float GetMaxHealth();
    /// <summary>
    /// Возвращает значение брони
    /// </summary>
    /// <returns>значение брони</returns>
    float GetArmor();
    /// <summary>
    /// Возвращает кооринаты в поле боя
    /// </summary>
    /// <returns>координаты</returns>
    Vector2 GetCurrentPosition();
    /// <summary>
    /// Уменьшает скорость передвижения
    /// </summary>
    /// <param name="deceleration">кол-во</param>
    /// <param name="decelerationDuration">промежуток, в течении которого уменьшать скорость</param>
    void DecreaseSpeed(float deceleration, float decelerationDuration);
    /// <summary>
    /// Устанавливает максимальный уровень здоровья
    /// </summary>
    /// <param name="getCurrentValue">значение</param>
    void SetMaxHealth(float getCurrentValue);
    /// <summary>
    /// Возвращает востановленное здоровье
    /// </summary>
    /// <returns>значение</returns>
    float GetRestoredHealth();
    /// <summary>
    /// Возвращает признак, находится ли юнит в движении/битве
    /// </summary>
    /// <returns>признак</returns>
    bool IsOnAfightField();
}
