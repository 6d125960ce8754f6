/*
 * Groups tuning values for scratch tickets as constants and one static array.
 */
using Godot;

public class ScratchConst {
    public const int TOUCH_RADIUS_B = 15;
    public const int TOUCH_RADIUS_C = 22;
    internal const double ticketExpBaseXp = 1.75;
    internal const double ABBACUS_MULTI_PER_LEVEL = 0.1;
    public const double FACET_EXP_BASE = 1.30;
    internal const float GOLD_BACKING_CHANCE = 0.05f;
    internal const double BASE_SECRET = 100.0;

    internal const float TICKET_COOLDOWN_SECONDS = 42f;
    internal const int TICKET_STOCK = 4;

    internal const long TICKET_D_BASE_VAL = 250;


    internal const double TICKET_E_EXP_BASE = 2.3;
    internal const double TICKET_E_BASE_VAL = 1000.0;


    internal const double GOLDEN_DISTRIBUTION_BOOST = 1.1;
    internal const double GOLDEN_SPEED_BOOST = 1.2;


    /// <summary>
    /// Unlike the constants above, this five-entry array is static but not readonly, so its entries
    /// can be changed at runtime.
    /// </summary>
    public static double[] ticketBaseXp = {
        10000, 12500, 20000, 50000, 4000000
    };
}
