/// <summary>
/// Multiplies the multipliers of five fixed attribute indices by a bonus for each of the two wheel
/// wins that is set. With both set, each of those multipliers is scaled by 2 × 1 = 2.
/// </summary>
public class MiscAttribEffects
{
    private static double[] wheelBonus = new double[] { 2, 1 };
    private static int[] CURRENCY_GAIN_ATTRIB = { 3, 30, 63, 78, 54 };

    public static void ApplyMiscAttribEffects(PlayerData activeData, double[] attributeLevels,
        double[] attributeMuls)
    {
        // Apply toggle effects.
        for (int i = 0; i < 2; i++) {
            if (!activeData.wheelWin[i])
                continue;
            for (int j = 0; j < CURRENCY_GAIN_ATTRIB.Length; j++) {
                attributeMuls[CURRENCY_GAIN_ATTRIB[j]] *= wheelBonus[i];
            }
        }
    }
}
