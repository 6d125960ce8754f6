/// <summary>
/// Applies gacha set bonuses by scaling entries in an attribute multiplier array, and builds
/// localization keys for set bonus descriptions. A set bonus counts as active only when the
/// GachaTrashGoose upgrade level is above zero and the set at that index is marked complete in
/// GachaOwnedIems.allCompleteSets.
/// </summary>
public class SetCollectionCalc
{
    public const int SET_BONUS_INDEX_RED_DICE_BOOST_FUEL_GEN = 0; // RED
    public const int SET_BONUS_INDEX_BLUE_DICE_BOOST_PACHI_GEN = 2; // BLUE
    public const int SET_BONUS_INDEX_GREEN_DICE_BOOST_TOKEN_GEN = 4; // GREEN
    public const int SET_BONUS_INDEX_SECRET_SHOP_COST_REDUCTION = 3;
    public const int SET_BONUS_INDEX_FREE_PULL_CHANCE = 5;

    private const int SET_BONUS_ATTRIB_MAGIC = 1;

    private const int SET_BONUS_ATTRIB_CURRENCY = 6;

    private const int SET_BONUS_ATTRIB_RATTLING = 7;


    public static string GetDescription(int setIndex)
    {
        // The index is appended as is, so set 3 gives GACHA_SET_BONUS_Desc3.
        return "GACHA_SET_BONUS_Desc" + setIndex;
    }

    /// <summary>
    /// Only attributeMuls is changed. Each active bonus multiplies its slot, so it compounds with
    /// any other factor already in that slot; a slot holding 1.5 becomes 3 under the magic bonus.
    /// </summary>
    public static void applyAttributes(double[] attributeVals, double[] attributeMuls)
    {
        if (IsSetBonusActive(SET_BONUS_ATTRIB_MAGIC))
        {
            attributeMuls[(int)AttributeIndex.DARTS_FIRE_EFFECT] *= 2;
        }
        if (IsSetBonusActive(SET_BONUS_ATTRIB_CURRENCY))
        {
            attributeMuls[(int)AttributeIndex.DARTS_PERCENT_GOLD] *= 2;
        }
        if(IsSetBonusActive(SET_BONUS_ATTRIB_RATTLING))
        {
            attributeMuls[(int)AttributeIndex.DARTS_GATTLING_GOOBER_SPEED] *= 1.5f;
        }
    }

    public static bool IsSetBonusActive(int setIndex)
    {
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaTrashGoose) <= 0)
        {
            return false;
        }
        return GachaOwnedIems.allCompleteSets[setIndex];
    }
}
