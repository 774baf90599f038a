namespace Assets.Scripts
{
    public interface IEnemyCreateStaregy
    {
        void CreateIfNeed(float deltaTime);

        void CreateTextUnit();

    }
}
