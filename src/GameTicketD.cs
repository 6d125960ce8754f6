/*
 * Runs a scratch ticket where each element shows four random icons plus a prize picture and is
 * settled as a win or a loss when it is created. CreatePrize stores the per-element results in
 * three parallel lists at the element's position. RevealTile reads them back, counts jackpots and
 * adds wins to a point base, which ScratchCalc.GetScore turns into the score.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Numerics;

public partial class GameTicketD : GameTicketInterface
{
    [Export]
    public Texture2D[] iconTex;
    [Export]
    public Texture2D[] winTex;

    private const int TICKET_INDEX = 3;    

    /// <summary>
    /// RevealTile pays an element 250 times its tier value; GetPrizeVal extends the table beyond
    /// its last entry.
    /// </summary>
    private static double[] prizeVals = new double[17] { 1, 2, 4, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 25000, 100000, 200000, 500000 };

    private List<int> chosenPrizeIndexList = new List<int>();
    private List<bool> autoWinList = new List<bool>();
    private List<int> jackpotCountList = new List<int>();
    private double currentPointsBase;

    internal static double GetPrizeVal(long index)
    {
        // Each pass over the 17 tiers multiplies by a million: index 18 gives numTens 1 and
        // trueIndex 1, so 2 × 1,000,000 = 2,000,000.
        int numTens = (int)Mathf.FloorToInt((float)(index / prizeVals.Length));
        long trueIndex = index % prizeVals.Length;
        return prizeVals[trueIndex] * Math.Pow(1000000d, numTens);
    }

    public override void Init()
    {
        ScratchUiDisplay.instance.SelectGame(TICKET_INDEX);
    }

    public override void ReActivate()
    {
        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        ScratchUiDisplay.instance.SelectGame(TICKET_INDEX);
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, 1);
    }

    public override Texture2D[] CreatePrize(int x, int y, int elementIndex)
    {
        int[] result = new int[4];
        long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();

        int rareFirstIndex = 1 + (int)upgradeLevels[(int)UpgradeIndex.ScratchD_BigPrize];
        long rareOddsBin = upgradeLevels[(int)UpgradeIndex.ScratchD_PrizeUp];
        int rareChosenIndex = Utils.TicketSlotFunction(rareFirstIndex, rareOddsBin);

        bool hasAtLeastOne = false;
        bool isAutoWin = false;

        int numJackpotIcons = 0;

        for (int i = 0; i < result.Length; i++)
        {
            // Jackpot icons (icon 3) are only rolled while this ticket's jackpot is unawarded and
            // the jackpot upgrade is owned, and they take the slot before any other roll.
            if(!PlayerDataManager.HasGotJackpot(TICKET_INDEX) && upgradeLevels[(int)UpgradeIndex.ScratchJackpot] > 0)
            {
                float jackPotRoll = ScratchCalc.GetJackpotChance(TICKET_INDEX);
                if (GD.Randf() < jackPotRoll)
                {
                    result[i] = 3;
                    numJackpotIcons++;
                    continue;
                }
            }

            double winRoll = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_D_AUTOWIN_CHANCE);
            if ((upgradeLevels[(int)UpgradeIndex.ScratchD_UnlockInstaWin] > 0) && GD.Randf() < winRoll)
            {
                isAutoWin = true;
                result[i] = 2;
                continue;
            }

            // Icon 0 is harmless; the other 25% give icon 1, which blocks a win.
            if (GD.Randf() < 0.75)
            {
                result[i] = 0;
                continue;
            }
            result[i] = 1;
            hasAtLeastOne = true;
        }

        // The element pays if any slot was an instant win or no slot showed icon 1; with only
        // icons 0 and 1 in play, that chance is 0.75^4, about 32%.
        bool canWin = (isAutoWin || (!hasAtLeastOne));
        // Insert needs elementIndex to be no greater than the list count and shifts later entries,
        // so all three lists must be filled in the same order.
        chosenPrizeIndexList.Insert(elementIndex, canWin ? rareChosenIndex : -1);
        autoWinList.Insert(elementIndex, isAutoWin);
        jackpotCountList.Insert(elementIndex, numJackpotIcons);

        // The prize picture is shown even for losing elements.
        return new Texture2D[5] { iconTex[result[0]], iconTex[result[1]], iconTex[result[2]], iconTex[result[3]], winTex[rareChosenIndex] };
    }

    public override bool RevealTile(int elementIndex, Godot.Vector2 position)
    {
        // do jackpot stuff
        for (int i = 0; i < jackpotCountList[elementIndex]; i++)
        {
            JackpotFound();
        }

        // ticketJackpotsFound spans the whole ticket, and several icons can raise it at once; no
        // jackpot sound plays from 3 onward.
        if((jackpotCountList[elementIndex] > 0) && (ticketJackpotsFound < 3))
        {
            AudioManager.PlayAudio(ticketJackpotsFound == 1 ? Sfx.SCRATCH_JACKPOT_1 : Sfx.SCRATCH_JACKPOT_2);
        }

        int index = chosenPrizeIndexList[elementIndex];
        if (index < 0)
        {
            // play loss sound
            AudioManager.PlayAudio(Sfx.SCRATCH_BLUE_LOSS);
            return true;
        }

        AudioManager.PlayAudio(autoWinList[elementIndex] ? Sfx.SCRATCH_BLUE_INSTAWIN : Sfx.SCRATCH_GOOD_SYMBOL);

        // Wins accumulate: tier index 2 adds 4 × 250 = 1000.
        currentPointsBase += prizeVals[index] * 250;

        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, 1);

        TicketCompleteManager.instance.MaybeAddExp(TICKET_INDEX, score - prevPoints);
        prevPoints = score;

        return true;
    }


    BigInteger GetPrizeAmount()
    {
        return new BigInteger(Math.Floor(currentPointsBase));
    }

    public override BigInteger GetWinnings()
    {
        return ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
    }

    public override int GetTicketIndex()
    {
        return TICKET_INDEX;
    }
}
