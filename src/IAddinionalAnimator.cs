/// <summary>
/// Представляет интерфейс, который описывает метод, который производит анимацию юнита
/// </summary>
public interface IAddinionalAnimator
{
    /// <summary>
    /// Вызывает начало анимации
    /// </summary>
    void Animate();
}
