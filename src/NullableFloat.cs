/// <summary>
/// Boxes a float so that a null reference can mean no value.
/// </summary>
public class NullableFloat
{
    public float Value;

    public NullableFloat(float value)
    {
        Value = value;
    }
}
