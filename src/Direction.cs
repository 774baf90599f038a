/// <summary>
/// Представляет направление юнита
/// </summary>
public enum Direction
{
    /// <summary>
    /// Влево
    /// </summary>
    Left,
    /// <summary>
    /// Вправо
    /// </summary>
    Right
}
