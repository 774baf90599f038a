/// <summary>
/// Two upgrade strategy kinds, Power then Dexterity, valued zero, one.
/// </summary>
public enum UpgradeSrategyTypeEnum
{
    Power,
    Dexterity
}
