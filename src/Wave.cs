using UnityEngine;

/// <summary>
/// Представляет класс волны врагов в игре
/// </summary>
public class Wave : MonoBehaviour
{
    /// <summary>
    /// Игровые объекты - префабы юнитов
    /// </summary>
    public GameObject[] Units;
    /// <summary>
    /// Промежутки между порождением противника в волне
    /// </summary>
    public float[] UnitCreateIntervals;
    /// <summary>
    /// Кол-во воспроизведения волны
    /// </summary>
    public int RepeatCount;
    /// <summary>
    /// Повторять ли волну когда враги в ней закончились
    /// </summary>
    public bool RepeateWhenAllDie;
    /// <summary>
    /// Интервал между волнами
    /// </summary>
    public float WaveRepeateInterval;
    /// <summary>
    /// Дельта-интервала между волнами
    /// </summary>
    public float WaveRepeateDeltaInterval;
    /// <summary>
    /// Начинать волну когда враги предыдущей закончились
    /// </summary>
    public bool StartWhenAllDie;
    /// <summary>
    /// Интервал между началом этой волны и предыдущей
    /// </summary>
    public float WaveStartInterval;
}
