/*
 * Derives scratch payouts and odds from player attributes. GetScore multiplies the base win by a
 * chain of factors, rounds up and clamps at zero before converting to BigInteger, while the other
 * two methods scale single attributes.
 */
using Godot;
using System;
using System.Numerics;

public class ScratchCalc {

    public static BigInteger GetScore(int ticketType, double baseWin)
    {
        baseWin *= PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_BASE_MUL);
        // A negative ticketType skips the per-ticket Abbacus multiplier.
        if (ticketType >= 0)
        {
            baseWin *= AbbacusUiManager.GetAbbacusMultiplierForTicket(ticketType);
        }
        baseWin *= 1 + PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_LEVEL_TO_MONEY_MUL) * AbbacusUiManager.GetTotalTicketLevel();
        baseWin *= 1 + GachaOwnedIems.TotalCount * PlayerDataManager.GetAttribute(AttributeIndex.GACHA_ITEMS_TO_DOLLARS);
        baseWin *= AllCalc.GetUniversalMuli(1);
        return new BigInteger(Math.Max(0, Math.Ceiling(baseWin)));
    }

    internal static float GetJackpotChance(int ticketIndex)
    {
        // The divisor grows with the ticket index, for example 35 for index 0 and 45 for index 1.
        return (float) PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_JACKPOT_MUL_CHANCE)
            / (35f + 10f * ticketIndex);
    }

    internal static BigInteger GetSecretVal()
    {
        return new BigInteger(100 * PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_SECRET_MUL));
    }
}
