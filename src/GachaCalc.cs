/*
 * Computes gacha payouts by multiplying doubles and rounding the product to a BigInteger. GetScore
 * chains set and rarity tables, player attributes, an optional janitor factor, an owned-item bonus
 * and a universal multiplier. GetSecretVal scales the roll cost by 100 and an attribute.
 */
using System;
using System.Numerics;

public class GachaCalc
{
	internal static BigInteger GetScore(int set, int item)
	{
		double val = GachaConst.SET_STUFF_MULTI[set] * GachaConst.RARITY_STUFF_MULTI[GachaItemManager.itemRarities[item]];
		val *= PlayerDataManager.GetAttribute(AttributeIndex.GACHA_BASE_VAL);
		val *= PlayerDataManager.GetAttribute(AttributeIndex.GACHA_BASE_MUL);
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorGachaGain) > 0)
            val *= PlayerDataManager.GetJanitorMulti();
        // The bonus grows linearly with TotalCount, which UpdateItems sets; 10 items at 0.05 gives
        // ×1.5.
        val *= (1 + GachaOwnedIems.TotalCount * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_ITEMS_TO_STUFFING));
        val *= AllCalc.GetUniversalMuli(4);
        return new BigInteger(Math.Round(val));
	}

    internal static BigInteger GetSecretVal(int currentSet)
    {
        var val = 100 * GachaConst.ROLL_COST[currentSet] * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_SECRET_MUL);
        return new BigInteger(Math.Round(val));
    }
}
