/// <summary>
/// Two races, People and Undead, valued zero and one.
/// </summary>
public enum Race
{
    People,
    Undead
}
