/// <summary>
/// How an AttributeModifier's value grows with the level; any type above HYPERBOLIC is
/// exponential.
/// </summary>
public static class AttributeScalingType
{
    public const int STATIC = 0;
    public const int LINEAR = 1;
    public const int HYPERBOLIC = 2;
}
