namespace Assets.Scripts
{
    /// <summary>
    /// Предстаяет режимы поведения при встрече юнита с врагом
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// Атака
        /// </summary>
        Attack,
        /// <summary>
        /// Удержание позиции
        /// </summary>
        HoldPosition,
        /// <summary>
        /// Отступление
        /// </summary>
        Retreat
    }
}
