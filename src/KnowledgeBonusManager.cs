/*
 * Turns per-sushi knowledge levels into game attribute bonuses and into the matching description
 * text. Each sushi index maps through knowledgeAttributeForSushiIndex to one of five bonus kinds,
 * and that kind picks both the attribute slot and the description template. GetKnowledgePower
 * computes the raw strength. GetBonusDescription turns it into UI text, and applyAttributes folds
 * it into caller-owned value and multiplier arrays.
 */
using System;
using Godot;

public class KnowledgeBonusManager {
	// Bonus types
	const int SUSHI_BASE_BONUS = 0;
	const int FUEL_GAIN_BONUS = 1;
	const int FUEL_MAX_BONUS = 2;
	const int SUSHI_COST_BONUS = 3;
	const int PERFECTO_CHANCE_BONUS = 4;

	private static AttributeIndex[] knowledgeAttributeArray = new AttributeIndex[] { AttributeIndex.SUSHI_BASE_MUL, AttributeIndex.SUSHI_FUEL_MULTI, AttributeIndex.SUSHI_FUEL_MAX_FROM_RATE, AttributeIndex.SUSHI_COST_REDUCTION, AttributeIndex.PERFECTO_CHANCE_MUL };
	private static string[] descriptionBase = new string[] { "+$0% extra Ribbon gain", "+$0% extra Fuel per minute", "+$0% Max Fuel", "$0% cheaper upgrades for Sushi Shop", "$0x higher chance to Perfecto all sushi" };
	private static int[] comboTypeArray = new int[] { 0, 0, 0, 0, 0 };
	private static int[] knowledgeAttributeForSushiIndex = new int[] { 0, 1, 0, 1, 2, 0, 1, 0, 1, 2, 3, 0, 1, 2, 0, 1, 0, 1, 0, 2, 0, 4, 3, 0, 1, 2, 3, 0, 1, 2, 1, 0, 3, 0, 4, 1, 2, 1, 0, 3, 0, 1, 0, 4, 0, 2, 1, 0, 1, 0, 1, 2, 0, 3, 1, 4, 2, 0, 1, 0, 1, 2, 3, 0, 1, 0, 1, 2, 3, 4, 0, 1, 2, 3, 0, 1, 0, 1, 2, 3 };

	private static double GetKnowledgePower ( int type, long level, bool isPerfecto, double perfectoMulti ) {
		// The per-level step grows by 1% every ten sushi: type 8 gives floor(0.9)+1 = 1, so level
		// 50 is 0.5, while type 9 gives floor(1.0)+1 = 2, so level 50 is 1.0.
		double power = ((double) level) * (Math.Floor(((double) (type + 1)) / 10.0) + 1.0) / 100.0;
		// Clamping makes a type past the table reuse its last entry. Cost-reduction power is kept
		// a hundred times larger than the other kinds.
		if ( knowledgeAttributeForSushiIndex[Utils.clampI(type, 0, knowledgeAttributeForSushiIndex.Length - 1)] == SUSHI_COST_BONUS ) {
			power *= 100.0;
		}
		if ( isPerfecto ) {
			power *= perfectoMulti;
		}

		return power;
	}

	public static string GetBonusDescription ( int type, long level, bool isPerfecto ) {
		int bonusType = knowledgeAttributeForSushiIndex[type];
		double power = GetKnowledgePower(type, level, isPerfecto, PlayerDataManager.GetAttribute(AttributeIndex.PERFECTO_MULTI));
		if ( bonusType == SUSHI_COST_BONUS ) {
			// Converts the cost power into the fraction saved: power 100 gives 1 - 1/2 = 0.5,
			// shown as 50% cheaper.
			power = 1.0 - 1.0 / (1.0 + power / 100.0);
		}
		if ( bonusType == PERFECTO_CHANCE_BONUS ) {
			// Chance bonuses are shown as a total multiplier, so power 0.5 reads as 1.5x.
			power++;
		}
		// "$0%" must be replaced before "$0", or the second replace would consume its prefix and
		// leave the value unscaled.
		return descriptionBase[bonusType].Replace("$0%", NumberFormat.TwoDecimalsMax(power * 100.0) + "%").Replace("$0", NumberFormat.TwoDecimalsMax(power));
	}

	public static void applyAttributes ( long[] sushiLevels, double[] attributeVals, double[] attributeMuls ) {
		for ( int i = 0; i < sushiLevels.Length; i++ ) {
			int sushiCuto = knowledgeAttributeForSushiIndex[Utils.clampI(i, 0, knowledgeAttributeForSushiIndex.Length - 1)];
			AttributeIndex knowlAttribute = knowledgeAttributeArray[sushiCuto];
			// The perfecto multiplier is read from the arrays being filled, so its own entries
			// must already be set before this runs.
			double perfMulti = attributeVals[(int)AttributeIndex.PERFECTO_MULTI] * attributeMuls[(int)AttributeIndex.PERFECTO_MULTI];
			double power = GetKnowledgePower(i, sushiLevels[i], PlayerDataManager.IsPerfecto(i), perfMulti);
			// With every comboTypeArray entry 0, all kinds take the additive path below.
			if ( comboTypeArray[sushiCuto] == 1 ) {
				attributeMuls[(int)knowlAttribute] *= 1.0 + power;
				continue;
			}
			attributeVals[(int)knowlAttribute] += power;
		}
	}
}
