namespace Assets.Scripts
{
    /// <summary>
    /// Представляет интерфейс, инкапсулирующий алгоритм порождений врагов
    /// </summary>
    public interface IEnemyCreateStaregy
    {
        /// <summary>
        /// Создает врага, если надо
        /// </summary>
        /// <param name="deltaTime">дельта-времени, за которое происходит проверка необходимости порождения врага</param>
        void CreateIfNeed(float deltaTime);

        /// <summary>
        /// Спавнит тестовый юнит
        /// </summary>
        void CreateTestUnit();

    }
}
