/*
 * Runs a scratch ticket in which each cell's prize is rolled when the cell is created and stored,
 * then applied when it is revealed. Index 0 is a jackpot, 1 to 5 are monsters that cost lives
 * unless a block roll succeeds, and 6 upward are treasures that add to a base point total.
 * CreatePrize must run for an element before RevealTile reads that element's stored index. After
 * each reveal the score is recomputed, shown with the lives, and the gain since the last reveal is
 * passed on as experience.
 */
using Godot;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;

/// <summary>
/// Monsters - Each block deals 1, 1, 2, 2 ,3 damage
/// Treasures - add to point prize
/// </summary>
public partial class GameTicketB : GameTicketInterface
{

    /// <summary>
    /// Holds the rolled prize index per element, with -1 for an empty cell; Insert past the current
    /// count throws, so elements are expected to be created in ascending order.
    /// </summary>
    private List<int> chosenPrizeIndexList = new List<int>();


    internal static double GetPrizeVal(long originalLevel) { return originalLevel + 1; }
    /// <summary>
    /// RevealTile feeds in the level of the block upgrade for the revealed monster and compares the
    /// result against a uniform random float.
    /// </summary>
    internal static double GetBlockChance(long currentLevel) {
        return Utils.asymptoteFunc(1d, currentLevel, 25d);
        
    }


    /// <summary>
    /// Indexed by prize index minus one: monsters 1 and 2 cost one life, 3 and 4 cost two, and 5
    /// costs three.
    /// </summary>
    private static int[] MONSTER_DMG = new int[]
    { 1, 1, 2, 2, 3};

    private const int TICKET_INDEX = 1;
    /// <summary>
    /// Prize indexes at or above this are treasures, and their tier is the index minus this value.
    /// </summary>
    private const int REWARD_START = 6;



    [Export]
    public Texture2D[] prizeTex;


    [Export]
    public PackedScene hitPopupScene;

    [Export]
    public PackedScene blockPopupScene;

    private double currentPointsBase;
    /// <summary>
    /// The prize is floor(base * mult), so with mult 1 a base of 7.5 gives 7.
    /// </summary>
    private double currentPointsMult = 1;


    private int lives;


    public override void Init()
    {
        ScratchUiDisplay.instance.SelectGame(1);
        lives = (int)PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_B_LIVES);

    }

    public override void ReActivate()
    {
        // Recomputes the shown score from the kept totals without rolling anything new.
        BigInteger value = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());

        ScratchUiDisplay.instance.SelectGame(1);
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, value, lives);
        

    }

    public override Texture2D[] CreatePrize(int x, int y, int elementIndex)
    {
        int index = GetPrizeIndex(x, y);
        chosenPrizeIndexList.Insert(elementIndex, index); //Save RNG for next load

        if (index == -1)
        {
            return new Texture2D[0];
        }
        else
        {
            return new Texture2D[1] { prizeTex[index] };
        }


    }

    private int GetPrizeIndex(int x, int yDist)
    {
        long[] levels = PlayerDataManager.GetAllUpgradeLevels();

        // The middle column is floor(width / 2); a width of 5 gives 2, so column 0 has xDist 2.
        int middle = Mathf.FloorToInt(PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_B_SIZE_X) * 0.5f);
        int xDist = Mathf.Abs(x - middle);

        //Jackpot
        if (!PlayerDataManager.HasGotJackpot(TICKET_INDEX) && levels[(int)UpgradeIndex.ScratchJackpot] > 0)
        {
            float value = ScratchCalc.GetJackpotChance(TICKET_INDEX);
            // The jackpot roll comes first and overrides every other outcome, but only while this
            // ticket index has no jackpot and the jackpot upgrade is owned.
            if (GD.Randf() < value)
            {
                return 0;
            }

        }
        float mod;
        //Blocks
        if ((xDist + yDist) > 0)
        {
            // The center cell (distance 0) never gets a monster; every other cell has a 33.2%
            // chance.
            if (GD.Randf() < 0.332)
            {
                // Monster tier rises with distance and is capped so the index stays 1 to 5; xDist
                // 3 and yDist 2 give floor(1 + 1 + up to 0.5) = 2, which is index 3.
                return 1 + Mathf.Min(4, Mathf.FloorToInt((xDist / 3f) + (yDist * 0.5f) + GD.Randf() * 0.5f));
            }
        }

        // Each step of distance adds 0.06 to the treasure chance, so at mod 9 it reaches 1.04 and
        // a treasure is certain.
        mod = xDist + yDist;
        //Treasure
        if (GD.Randf() < (0.5f + 0.06f * mod))
        {
            // The treasure tier also rises with distance, then is clamped to the ScratchB_NewTreasure
            // level, so new tiers unlock one per upgrade level. For example, mod 5 gives floor(1.7
            // + up to 0.6), which is 1 or 2.
            int treasureValueIndex = Mathf.FloorToInt(0.6 * GD.Randf() + mod * 0.34f);

            int max = (int)levels[(int)UpgradeIndex.ScratchB_NewTreasure];

            return REWARD_START + Utils.clampI(treasureValueIndex, 0, max);


        }

       

        // An empty cell; CreatePrize then returns no textures.
        return -1;

    }

    //Return true if the ticket can continue / false to stop.
    public override bool RevealTile(int elementIndex, Vector2 position)
    {
        long[] levels = PlayerDataManager.GetAllUpgradeLevels();

        int chosenPrizeIndex = chosenPrizeIndexList[elementIndex];

        if (chosenPrizeIndex < 0)
        {
            //Do nothing
            AudioManager.PlayAudio(Sfx.SCRATCH_SYMBOL);

        }
        else if (chosenPrizeIndex == 0)
        {
            //Jackpot
            JackpotFound();
            // Sound plays only for counts 1 and 2, each with its own clip.
            if (ticketJackpotsFound < 3)
            {
                AudioManager.PlayAudio(ticketJackpotsFound == 1 ? Sfx.SCRATCH_JACKPOT_1 : Sfx.SCRATCH_JACKPOT_2);
            }

        }
        else if (chosenPrizeIndex < 6)
        {
            // The monster index selects both the damage and the block upgrade, found by offsetting
            // from ScratchB_Block1.
            int monsterIndex = chosenPrizeIndex - 1;
            //Monster
         
            double value = GetBlockChance(levels[(int)(UpgradeIndex.ScratchB_Block1 + monsterIndex)]);


            GD.Print("Block Chance: ", value, " / 1");

            if (GD.Randf() < value)
            {
                MakePopup(1, position);
            }
            else
            {
                MakePopup(0, position);
                // Lives can drop below zero, which the final lives > 0 check treats as the end.
                lives -= MONSTER_DMG[monsterIndex];

                AudioManager.PlayAudio(Sfx.SCRATCH_B_FAIL);
            }


        }
        else
        {
            long treasureIndex = chosenPrizeIndex - REWARD_START;
            long valueBase = (long)PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_B_BASE_VAL);
            // Tier t adds (t + 1) times the base value; tier 2 with base 10 adds 30.
            currentPointsBase += (treasureIndex + 1) * valueBase;

            long levelNewTreasure = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchB_NewTreasure);

            // Because the tier is clamped to this level, only the newest unlocked tier gets the
            // good sound, once at least one level is owned.
            if (treasureIndex >= levelNewTreasure && levelNewTreasure > 0)
            {
                AudioManager.PlayAudio(Sfx.SCRATCH_GOOD_SYMBOL);
            }
            else
            {
                AudioManager.PlayAudio(Sfx.SCRATCH_SYMBOL);
            }
        }





        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, lives);
        // Only the gain since the previous reveal is passed on, so prevPoints must be updated
        // afterwards.
        TicketCompleteManager.instance.MaybeAddExp(TICKET_INDEX, score - prevPoints);

        prevPoints = score;

        

        return lives > 0;


    }

    private BigInteger GetPrizeAmount()
    {
        return new BigInteger(System.Math.Floor(currentPointsBase * currentPointsMult ));


    }

    public override BigInteger GetWinnings() {
        return ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
    }

    public override int GetTicketIndex() { return TICKET_INDEX; }

    public void MakePopup(int type, Vector2 position)
    {
        //type 0 - normal

        if (type == 1)
        {
            //Blocks
            position += new Vector2(20, 20);
            Node2D popup = blockPopupScene.Instantiate<Node2D>();
            GetParent().AddChild(popup);
            popup.Position = position;
            return;
        }
        // Unlike the block popup, the hit popup ignores the reveal position; it is sized to the
        // ticket and placed at the origin.
        var newPopup = hitPopupScene.Instantiate<HitPopup>();

        newPopup.SetSize(ticketSize);
        GetParent().AddChild(newPopup);
        newPopup.Position = new Vector2(0, 0);
        newPopup.Start();


    }

}
