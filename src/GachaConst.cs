/// <summary>
/// Lookup tables of eight per-set roll costs and stuffing multipliers, indexed by set, and six
/// rarity multipliers indexed by item rarity, all read by GachaCalc.
/// </summary>
public class GachaConst
{
    internal static int[] ROLL_COST = new int[] { 
        1, 
        2, 
        5, 
        10, 
        25, 
        100, 
        250, 
        1000 };

    internal static int[] SET_STUFF_MULTI = new int[]{
        1 * 10, 
        1 * 25, 
        1 * 65, 
        1 * 140, 
        1 * 400, 
        1 * 1750, 
        1 * 4500, 
        1 * 20000 
    };

    internal static int[] RARITY_STUFF_MULTI = new int[]{
        1,
        2,
        3,
        4,
        5,
        10
    };
}
