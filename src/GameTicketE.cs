/*
 * Runs a scratch ticket where each element hides one prize tier chosen when it is created. On
 * reveal the point base keeps only the best tier found, since it takes the maximum of the revealed
 * values rather than their sum. Tier 0 is the jackpot and counts toward the shared three-jackpot
 * award instead of points.
 */
using Godot;
using System;
using System.Numerics;
using System.Collections.Generic;

public partial class GameTicketE : GameTicketInterface
{
    [Export]
    public Texture2D[] prizeTex;

    private List<int> chosenPrizeIndexList = new List<int>();

    private const int TICKET_INDEX = 4;
    private double currentPointsBase;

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
        int index = GetPrizeIndex();
        chosenPrizeIndexList.Insert(elementIndex, index);
        // A -1 index yields no picture and pays nothing on reveal.
        if (index == -1) 
        {
            return new Texture2D[0];
        }

       
        return new Texture2D[1]{prizeTex[index]};
    }

    public override bool RevealTile(int elementIndex, Godot.Vector2 position)
    {
        int index = chosenPrizeIndexList[elementIndex];
        if (index < 0)
        {
            return true;
        }

        if (index == 0)
        {
            JackpotFound();
            if (ticketJackpotsFound < 3)
            {
                AudioManager.PlayAudio(ticketJackpotsFound == 1 ? Sfx.SCRATCH_JACKPOT_1 : Sfx.SCRATCH_JACKPOT_2);
            }
            return true;
        }

        double prevPointsBase = currentPointsBase;

        // Tier values grow by factors of 2.3: index 1 gives 1000 × 2.3 = 2300.
        double resultBase = Math.Floor(1000 * Math.Pow(2.3d, index));
        // This takes the maximum, not the sum: a lower tier revealed after a higher one leaves the
        // base unchanged and plays the plain symbol sound.
        currentPointsBase = Math.Max(currentPointsBase, resultBase);

        AudioManager.PlayAudio(currentPointsBase > prevPointsBase ? Sfx.SCRATCH_GOOD_SYMBOL : Sfx.SCRATCH_SYMBOL);

        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, 1);
        // Experience gets only the score increase since the previous reveal.
        TicketCompleteManager.instance.MaybeAddExp(TICKET_INDEX, score - prevPoints);
        prevPoints = score;

        return true;
    }

    int GetPrizeIndex()
    {
        long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();
        // The jackpot roll comes first, and only while this ticket's jackpot is unawarded and the
        // jackpot upgrade is owned.
        if(!PlayerDataManager.HasGotJackpot(TICKET_INDEX) && upgradeLevels[(int)UpgradeIndex.ScratchJackpot] > 0)
        {
            float jackPotRoll = ScratchCalc.GetJackpotChance(TICKET_INDEX);
            if (GD.Randf() < jackPotRoll)
            {
                return 0;
            }
        }
        int firstIndex = 1 + (int)upgradeLevels[(int)UpgradeIndex.ScratchE_Tiles];
        long oddsBin = upgradeLevels[(int)UpgradeIndex.ScratchE_Luck];
        
        // Adding 1 keeps slot results clear of 0, which is reserved for the jackpot.
        return (1 + Utils.TicketSlotFunction(firstIndex, oddsBin));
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
