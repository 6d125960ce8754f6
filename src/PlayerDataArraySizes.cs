/// <summary>
/// Used mostly to store array sizes that are helpful to consolidate in one place.
/// </summary>
public class PlayerDataArraySizes
{
    //Generic
    internal const int CURRENCY_COUNT = 6;
    internal const int UPGRADE_COUNT = 232;
    internal const int SECRET_SHOP_LEVELS = 20;
    internal const int TUTORIAL_COUNT = 21;

    //World
    internal const int WORLD_COUNT = 5;

    //Magic
    internal const int MAGIC_STAT_COUNT = 9;

    //Ticket
    internal const int TICKET_COUNT = 5;

    //PachiMachine
    internal const int MAX_PACHI_ROWS = 16;
    /// <summary>
    /// Triangular count of pins over sixteen rows: 17 * 16 / 2 = 136.
    /// </summary>
    internal const int MAX_PACHI_PIN_COUNT = (MAX_PACHI_ROWS + 1) * MAX_PACHI_ROWS / 2;

    //Mini Game
    internal const int MINI_GAME_COUNT = 3;

    //Sushi Machine
    internal const int SUSHI_TYPES_COUNT = 70;
    /// <summary>
    /// Size of the sushi board, separate from the seventy sushi types.
    /// </summary>
    internal const int SUSHI_GRID_COUNT = 102;
    internal const int SHAKER_COUNT = 4;

    //Boss Wheel
    internal const int WHEEL_WIN_COUNT = 2;

    //Gumball
    internal const int GUMBALL_COUNT = 8;
    public const int ZENITH_UPG_COUNT = 40;

    //Gacha
    internal static int GACHA_ITEM_LIST_LENGTH = 84; //pedestal offset = 64, 20 pedestals = 84
    internal static int GACHA_ITEM_PEDESTAL_OFFSET = 64;
    /// <summary>
    /// Earlier tutorial count, kept apart from TUTORIAL_COUNT for saves written with fewer tutorial
    /// entries.
    /// </summary>
    internal static int OLD_V1_TUTORIAL_COUNT = 13;
}
