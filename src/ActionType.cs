/// <summary>
/// Names seven action kinds, valued from zero in declared order.
/// </summary>
public enum ActionType
{
    BossCall,
    Stay,
    Move,
    Attack,
    Die,
	Fight,
	Wait
}
