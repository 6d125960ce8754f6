/// <summary>
/// How an AttributeModifier's value joins its attribute: added to the base, or multiplied in.
/// </summary>
public static class AttributeCombinationType
{
    public const int ADD = 0;
    public const int MUL = 1;
}
