/*
 * Computes dart rewards and damage from player data. GetScore multiplies base gold by a chain of
 * factors, including the flight table lookup and the shop bonus, then rounds up to a BigInteger of
 * at least 1. GetDmg builds dart damage from attributes and shadow realm state. GetPlat scales a
 * base platinum value by an attribute and rounds it.
 */
using System;
using System.Numerics;

public class DartCalc
{
    /// <summary>
    /// The table is indexed directly by upgrade level, so valid levels run from 0 to 15.
    /// </summary>
    static double[] flightUpgrades = new double[] {  1,
											     1.5,
											       2, 
											     2.5,
											       3,
											       4,
											       5,
											       7,
											      10,
											      15,
											      25,
											      50,
											     100, 
											     200,
											     500,
											    1000
												};
    public static BigInteger GetScore(double typeAndHitMul)
	{
		long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();
		double score = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BASE_GOLD);
		score *= PlayerDataManager.GetAttribute(AttributeIndex.DARTS_PERCENT_GOLD);
		score *= typeAndHitMul;
		// The level stored in slot 16 picks the multiplier from flightUpgrades; for example, level
		// 8 multiplies the score by 10.
		score *= FlightsOfFancy(upgradeLevels[16]);
		var yeOldeCurrentLevel = upgradeLevels[13];
		if(yeOldeCurrentLevel > 0)
		{
			score *= YeOldeShoppeCalc(yeOldeCurrentLevel, upgradeLevels);
		}
		score *= PlayerDataManager.GetSkeletonMulti();
		score *= PlayerDataManager.GetTrialMulti();
		score *= 1 + (GachaOwnedIems.TotalCount * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_ITEMS_TO_GOLD));
		score *= AllCalc.GetUniversalMuli(0);
		// The ceiling plus the floor of 1 means any hit earns at least one gold.
		return new BigInteger(Math.Max(1, Math.Ceiling(score)));
	}
	public static double YeOldeShoppeCalc(long currentLevel, long[] upgradeLevels)
	{
		long totalUpgrades = 0;
		for(int i =0; i < UpgradeDatabase.endIndex[0]; i++)
		{
			totalUpgrades += upgradeLevels[i];
		}
		// Adds 1% per upgrade level summed over the first endIndex[0] slots; for example, 50 total
		// levels gives a multiplier of 1.5.
		return 1 + 0.01 * totalUpgrades;
	}
	public static double FlightsOfFancy(long currentLevel)
	{
		return flightUpgrades[currentLevel];
	}
    internal static long GetDmg(ShadowRealmManager shadowRealmManager, double dmgBonus)
	{
		double dmg = PlayerDataManager.GetAttribute(AttributeIndex.DARTS_DMG) + dmgBonus;
		var magicrank = PlayerDataManager.GetMagicRank();
		if(magicrank > 0)
		{
			var mrpc = magicrank * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_DMG_MUL_MAGIC_RANK);
			// For example, rank 4 with a per-rank attribute of 0.1 multiplies damage by 1.4.
			dmg *= 1d + mrpc;
		}
		if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.SushiJanitorDmg) > 0)
		{
			dmg *=  PlayerDataManager.GetJanitorMulti();
		}
		dmg *= shadowRealmManager.GetPoisonEffect();
		var wellRested = shadowRealmManager.activeMarks * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_WELL_RESTED_MULTI_PER_STACK);
		// Each active mark adds the per-stack attribute once to this multiplier.
		dmg *= 1 + wellRested;
		return (long)Math.Round(dmg);
	}

	internal static BigInteger GetPlat(float baseVal)
	{
		return new BigInteger(Math.Round(baseVal * PlayerDataManager.GetAttribute(AttributeIndex.DARTS_SECRET_MUL)));
	}
}
