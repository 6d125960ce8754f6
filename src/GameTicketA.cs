/*
 * A scratch ticket game in which each tile holds a prize index: 0 is a jackpot, 1 to 4 pick a
 * multiplier, and 5 or more pick a base prize. Init plants hidden jackpot cells, CreatePrize
 * records each tile's index in order of element index, and RevealTile reads that record back to
 * update the running base and multiplier. The score shown and paid is floor(base × multiplier)
 * passed through ScratchCalc.GetScore.
 */
using Godot;
using System;
using System.Collections.Generic;

using BigInteger = System.Numerics.BigInteger;

[ScriptPath("res://src/Scratch/GameTicketA.cs")]
public partial class GameTicketA : GameTicketInterface
{
    private const int MUL_PRIZE_OFFSET = 1;
    private const int REG_PRIZE_OFFSET = 5;
    private const int TICKET_INDEX = 0;
    [Export]
    public Texture2D[] prizeTex;
    private double currentPointsBase = 0;
    private List<int> chosenPrizeIndexList = new List<int>();
    private double currentPointsMult = 1;
    private List<int> hiddenJackpots = new List<int>();
    /// <summary>
    /// Base prize table; indices past its end repeat it at higher tiers scaled by 1e6 per tier.
    /// </summary>
    private static long[] prizeList = {1, 2, 4, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 25000, 100000, 200000, 500000};
    private static double[] multiList = { 1.4, 2, 4, 8 };
    private static Color[] prizeColors = { new("#231620"), new("#e20014"), new("#df3eff"), 
                                            new("#1276ff"), new("#00963c")};
    private static int[] JACOUNTER_TESTING = {0, 0, 1, 0, 0, 1, 0, 2, 0, 0, 1, 3};

    /// <summary>
    /// Tier comes from integer division and entry from remainder, e.g. index 20 gives tier 1, entry
    /// 3, so 10 × 1e6 = 1e7.
    /// </summary>
    internal static double GetPrizeVal(long index)
	{
        int pow = Mathf.FloorToInt(index / prizeList.Length);
        long subIndex = index % prizeList.Length;
        return prizeList[subIndex] * Math.Pow(1e6, pow);
    }
    
    /// <summary>
    /// Indices past the end clamp to the last entry, so 5 gives 8.
    /// </summary>
    internal static double GetMultiVal(long index)
    {
        return multiList[index > multiList.Length - 1 ? multiList.Length - 1 : index];
    }

    public override void Init()
    {
        ScratchUiDisplay.instance.SelectGame(TICKET_INDEX);
        
        // The tutorial counter below only advances when both checks pass.
        if(PlayerDataManager.HasGotJackpot(TICKET_INDEX)) return; //Already got jackpot
        if(PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchJackpot) <= 0) return; //No JP upgrade. No JP

        int width = (int)PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_A_SIZE_X);
        int height = (int)PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_A_SIZE_Y);
        int total = width * height;
        int count = PlayerDataManager.GetTutCounter(TutorialCounter.TUTORIAL_JACKPOT);
        // The counter picks how many jackpots to hide, clamped to the table's last entry, e.g.
        // count 2 hides 1 and count 20 hides 3.
        int numHidden = JACOUNTER_TESTING[Utils.clampI(count, 0, JACOUNTER_TESTING.Length - 1)];

        for(int x = 0; x < numHidden; x++)
        {
            int hiddenIndex = Utils.RandomInt(total);
            // Collisions step to the next cell, wrapping at total, so each hidden cell is
            // distinct.
            while(hiddenJackpots.IndexOf(hiddenIndex) >= 0)
            {
                hiddenIndex = (hiddenIndex + 1) % total;
            }
            hiddenJackpots.Add(hiddenIndex);
        }
        PlayerDataManager.UpdateTutCounter(TutorialCounter.TUTORIAL_JACKPOT, count + 1);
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
        //Jackpot code
        if(hiddenJackpots.IndexOf(elementIndex) >= 0)
        {
            index = 0;
        }
        // Insert keeps list positions equal to element indices only when tiles are created in
        // ascending element order.
        chosenPrizeIndexList.Insert(elementIndex, index);
        if(index == -1) return Array.Empty<Texture2D>();
        int textureIndex = index;
        // Higher tiers reuse the same textures, e.g. index 22 folds to 5; GetTextureRecolor tells
        // the tiers apart by color.
        if(textureIndex >= REG_PRIZE_OFFSET)
        {
            textureIndex = (textureIndex - REG_PRIZE_OFFSET) % prizeList.Length + REG_PRIZE_OFFSET;
        }

        return new Texture2D[]{ prizeTex[textureIndex] };
    }

    public Color GetTextureRecolor(int elementIndex)
    {
        int prizeVal = chosenPrizeIndexList[elementIndex];
        if(prizeVal < REG_PRIZE_OFFSET) return Utils.DEFAULT_COLOR;
        // Tier counts whole passes through the prize table, and colors cycle every five tiers,
        // e.g. 22 gives tier 1, the second color.
        int mult = Mathf.FloorToInt((prizeVal - REG_PRIZE_OFFSET) / prizeList.Length);
        return prizeColors[mult % prizeColors.Length];
    }

    public override bool RevealTile(int elementIndex, Vector2 position)
    {
        int index = chosenPrizeIndexList[elementIndex];
        //Jackpot code
        if(index == 0)
        {
        	JackpotFound();
            // The first jackpot plays one sound and the second another; later jackpots play none.
            if(ticketJackpotsFound < 3) AudioManager.PlayAudio(ticketJackpotsFound == 1 ? Sfx.SCRATCH_JACKPOT_1 : Sfx.SCRATCH_JACKPOT_2);
        }
        else if(index < REG_PRIZE_OFFSET)
        {
            // Multipliers compound, e.g. slots 1 and 2 give 1.4 × 2 = 2.8.
            currentPointsMult *= GetMultiVal(index - MUL_PRIZE_OFFSET);
            AudioManager.PlayAudio(Sfx.SCRATCH_GOOD_SYMBOL);
        }
        else
        {
            currentPointsBase += GetPrizeVal(index - REG_PRIZE_OFFSET);
            long level = 1 + PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchA_MoreNum);
            // The better sound plays only for indices at or above the MoreNum level plus one, once
            // that level is above 2.
            AudioManager.PlayAudio(level > 2 && index >= level ? Sfx.SCRATCH_GOOD_SYMBOL : Sfx.SCRATCH_SYMBOL );
        }
        BigInteger newPoints = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        // Only the gain since the previous reveal is passed on as experience, so prevPoints must
        // be updated right after.
        TicketCompleteManager.instance.MaybeAddExp(TICKET_INDEX, newPoints - prevPoints);
        prevPoints = newPoints;
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, newPoints, 1);
        return true;
    }

    internal static double GetMultiChance(long upgradeLevel)
    {
        long count = 10 + upgradeLevel;
        return Utils.asymptoteFunc(0.1, count, 25);
    }

    private int GetPrizeIndex()
    {
        long[] upgrades = PlayerDataManager.GetAllUpgradeLevels();
        int prizeMultLevel = (int)upgrades[(int)UpgradeIndex.ScratchA_MoreMulti];
        if(prizeMultLevel > 0)
        {
            // Multiplier tiles are possible only once MoreMulti is unlocked; MultiLuck raises
            // their chance.
            if(Godot.GD.Randf() < GetMultiChance(upgrades[(int)UpgradeIndex.ScratchA_MultiLuck]))
            {
                return MUL_PRIZE_OFFSET + Utils.TicketMultiSlotFunction(prizeMultLevel);
            }
        }
        return REG_PRIZE_OFFSET + Utils.TicketSlotFunction(1 + (int)upgrades[(int)UpgradeIndex.ScratchA_MoreNum], 
                                                               upgrades[(int)UpgradeIndex.ScratchA_NumLuck]);
    }

    private BigInteger GetPrizeAmount()
    {
        // Flooring drops the fractional part, e.g. base 30 with multiplier 2.8 gives 84.
        return new BigInteger(Math.Floor(currentPointsBase * currentPointsMult));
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
