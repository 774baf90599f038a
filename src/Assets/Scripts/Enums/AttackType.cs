namespace Assets.Scripts.Enums
{
    /// <summary>
    /// Представляет собой тип атаки для оружия
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// Ближний бой
        /// </summary>
        CloseInFighting,
        /// <summary>
        /// Град
        /// </summary>
        Wind,
        /// <summary>
        /// Пуля
        /// </summary>
        Shot,
        /// <summary>
        /// Эффект на объекте
        /// </summary>
        TargetEffect
    }
}
