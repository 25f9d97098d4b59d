/// <summary>
/// Gives a value through Current that can be returned to its start by Reset.
/// </summary>
public interface Interpolation
{
    void Reset();
    float Current();
}
