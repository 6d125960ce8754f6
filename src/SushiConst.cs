/// <summary>
/// Holds sushi constants and builds display names: an index below 50 returns a key, and a higher
/// one returns name 49 translated plus a Roman numeral, so index 50 gets numeral 2.
/// </summary>
public class SushiConst
{
    public const int SUSHI_TYPES_COUNT = 70;
    private const int SUSHI_NAMES_LEN = 50;
    internal const long SHAKER_CURRENCY_MINUTES = 2;
    internal static long KNOWLEDGE_BOARD_GAIN_PER_MIN = 1;
    static internal string GetSushiName(int index)
    {
        if (index >= SUSHI_NAMES_LEN)
        {
            var suffix = index - (SUSHI_NAMES_LEN - 2);
            return Godot.TranslationServer.Translate("SUSHI_Name" + (SUSHI_NAMES_LEN - 1)) + " " + Utils.GetRomanNumeral(suffix);
        }
        return "SUSHI_Name" + index;
    }
}
