/*
 * Computes a pachinko score by multiplying a base attribute by a power of ten for the ball type,
 * the pin levels, a bucket exponent, the best card hand, three mini-game multipliers, a gacha item
 * bonus and a universal multiplier, then rounds up to a BigInteger.
 */
using Godot;
using System;
using System.Numerics;

public class PachiCalc
{
	public static BigInteger GetScore(double ballType, double pinLevelSum, double bucketType)
	{
		double val = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BASE_VAL);
		val *= Math.Pow(10, ballType);

		// Each pin level adds 1%, so a pinLevelSum of 50 gives a factor of 1.5.
		val *= 1 + 0.01 * pinLevelSum;
		val *= Math.Pow(PachiConst.BUCKET_BASE_EXP, bucketType);
		val *= PlayerDataManager.GetAttribute(AttributeIndex.PACHI_BASE_MUL);

		int bestHand = PlayerDataManager.GetBestHand();
		// A negative best hand skips the hand multiplier.
		if (bestHand >= 0)
			val *= CardScore.handMulti[bestHand];

		for (int i = 0; i < 3; i++)
		{
			val *= PlayerDataManager.GetMiniGameMulti(i);
		}

		val *= 1 + GachaOwnedIems.TotalCount * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_ITEMS_TO_TICKETS);
		val *= AllCalc.GetUniversalMuli(2);

		return new BigInteger(Math.Ceiling(val));
	}


	internal static double GetMultiFromPoints(double x)
	{
		if (x <= 0) return 1;
		// For x = 1: c = ceil(100)/10000 = 0.01 and b = 0, so r = 1.01 and 1.01 is returned.
		double c = Math.Ceiling(100 * Math.Pow(x, 0.85)) / 10000;
		double b = 5 * Math.Log(x) / 100;
		double r = 1 + c + b;
		return Math.Ceiling(100 * r) / 100;
	}

	internal static BigInteger GetSecretVal(double baseValue)
	{
		return new BigInteger(baseValue * PlayerDataManager.GetAttribute(AttributeIndex.PACHI_SECRET_MUL));
	}
}
