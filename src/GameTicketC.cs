/*
 * Runs a gem-scratching ticket in which each tile's prize is rolled when the tile is created and
 * scored when it is revealed. Init merges the four exported texture arrays into one lookup and
 * records where the master gem, jail and jackpot regions start. CreatePrize stores the rolled
 * index and row at each element index, and RevealTile reads them back to change base points, the
 * multiplier or lives. After each reveal it pushes the score to the UI and experience tracking.
 * Init must run before CreatePrize, because the region offsets are set there.
 */
using System;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;
using Godot;

public partial class GameTicketC : GameTicketInterface
{
    const int TICKET_INDEX = 2;
    [Export] public Texture2D[] prizeTex;
    [Export] public Texture2D[] masterGemTex;
    [Export] public Texture2D[] jailTex;
    [Export] public Texture2D[] jackpotTex;

    Texture2D[] comboArray;

    [Export] public PackedScene hitPopupScene;
    [Export] public PackedScene blockPopupScene;

    static Color LOW_HP_COLOR = new Color(1, 0.3f, 0.2f, 1);
    static Color NO_HP_COLOR = new Color(0.5f, 0.2f, 0.1f, 1);

    List<int> chosenPrizeIndexList = new List<int>();
    List<int> rowYList = new List<int>();

    double currentPointsBase = 0;
    double currentPointsMult = 1;
    int lives = 3;

    int MASTER_GEM_INDEX;
    int JAIL_INDEX;
    int JACKPOT_INDEX;

    /// <summary>
    /// Base value of a normal gem for each row, indexed by rowY, so rows 0 to 5 are covered.
    /// </summary>
    long[] gemValueList = new long[] {60, 150, 300, 600, 2000, 7000};
    /// <summary>
    /// Filled in Init with powers of 1.3, so index 0 is 1, index 1 is 1.3 and index 2 is 1.69.
    /// </summary>
    double[] facetBonus = new double[11];
    /// <summary>
    /// One flag per row, cleared in Init, marking that the row's single blocked jail has been used.
    /// </summary>
    bool[] firstFreeUsed = new bool[6];

    public override void Init()
    {
        ScratchUiDisplay.instance.SelectGame(TICKET_INDEX);
        lives = (int)PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_C_LIVES);
        for (int i = 0; i < firstFreeUsed.Length; ++i) {
            firstFreeUsed[i] = false;
        }

        double currentValue = 1;
        for (int i = 0; i < facetBonus.Length; ++i) {
            facetBonus[i] = currentValue;
            currentValue *= 1.3;
        }

        // Layout is prize, then master gem, then jail, then jackpot textures. For example, with 66
        // prize and 6 master gem textures, MASTER_GEM_INDEX is 66 and JAIL_INDEX is 72.
        comboArray = new Texture2D[prizeTex.Length + masterGemTex.Length + jailTex.Length + jackpotTex.Length];
        int arrayCount = 0;
        Array.Copy(prizeTex, 0, comboArray, arrayCount, prizeTex.Length);
        arrayCount += prizeTex.Length; 
        MASTER_GEM_INDEX = arrayCount;

        Array.Copy(masterGemTex, 0, comboArray, arrayCount, masterGemTex.Length);
        arrayCount += masterGemTex.Length; 
        JAIL_INDEX = arrayCount;

        Array.Copy(jailTex, 0, comboArray, arrayCount, jailTex.Length);
        arrayCount += jailTex.Length; 
        JACKPOT_INDEX = arrayCount;


        Array.Copy(jackpotTex, 0, comboArray, arrayCount, jackpotTex.Length);
    }

    public override void ReActivate()
    {
        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
        ScratchUiDisplay.instance.SelectGame(TICKET_INDEX);
        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, lives);

    }

    public override Texture2D[] CreatePrize(int x, int y, int elementIndex)
    {

        int prizeIndex = GetPrizeIndex(y);
        // Both lists are written at the same position, and RevealTile reads them with the same
        // elementIndex.
        chosenPrizeIndexList.Insert(elementIndex, prizeIndex);
        rowYList.Insert(elementIndex, y);

        // A negative index shows no texture, and RevealTile then adds no points.
        if (prizeIndex == -1) {
            return Array.Empty<Texture2D>();
        }

        return new Texture2D[1]{comboArray[prizeIndex]};
    }

    /// <summary>
    /// The checks run in priority order: jackpot, master gem, normal gem, then jail as the
    /// fallback. A later check is reached only when every earlier roll fails. Region offset plus
    /// rowY selects a texture for that row.
    /// </summary>
    int GetPrizeIndex(int rowY) {
        long[] upgradeLevels = PlayerDataManager.GetAllUpgradeLevels();

        // jackpot
        if (!PlayerDataManager.HasGotJackpot(TICKET_INDEX)) {
            if (upgradeLevels[85] > 0) {
                float jackpotProb = ScratchCalc.GetJackpotChance(TICKET_INDEX);
                if (GD.Randf() < jackpotProb) {
                    return JACKPOT_INDEX + rowY;
                }
            }
        }
    
        // master gem
        if (upgradeLevels[62] > 0) {
            double prob = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_C_MASTER_GEM_CHANCE);

            if (GD.Randf() < prob) {
                return MASTER_GEM_INDEX + rowY;
            }
        }

        double gemProb = GemChanceForRow(rowY, upgradeLevels[63 + rowY]);
        if (GD.Randf() < gemProb) {
            int gemSlot = 0;

            if (upgradeLevels[70] > 0) {
                // The upgrade level plus one decides the facet slot. The returned index is 11 *
                // rowY + gemSlot, and RevealTile recovers the slot with % 11.
                gemSlot = Utils.TicketSlotFunction((int)upgradeLevels[70] + 1, 0);
            }

            int iconIndex = 11 * rowY + gemSlot;
            return iconIndex;
        }

       return JAIL_INDEX+rowY;
    }


    /// <summary>
    /// Each row has a base chance plus a growing bonus, and deeper rows start lower. Any row
    /// outside 0 to 5 gets a flat 0.1.
    /// </summary>
    public static double GemChanceForRow(int rowY, long currentLevel) {
        if (rowY == 0) {
            return 0.5 + Utils.asymptoteFunc(0.4, currentLevel, 20);
        }
        else if (rowY == 1) {
            return 0.3 + Utils.asymptoteFunc(0.5, currentLevel, 30);
        }
        else if (rowY == 2) {
            return 0.2 + Utils.asymptoteFunc(0.5, currentLevel, 40);
        }
        else if (rowY == 3) {
           return 0.15 + Utils.asymptoteFunc(0.45, currentLevel, 50);
        }
        else if (rowY == 4) {
           return 0.1 + Utils.asymptoteFunc(0.4, currentLevel, 50);
        }
        else if (rowY == 5) {
            return 0.05 + Utils.asymptoteFunc(0.25, currentLevel, 50);
        }
        return 0.1;
    }

    public override bool RevealTile(int elementIndex, Vector2 position)
    {
        int chosenPrizeIndex = chosenPrizeIndexList[elementIndex];
        int rowY = rowYList[elementIndex];

        if (chosenPrizeIndex >= 0) {
            // The regions are contiguous and ascending, so testing from the highest start downward
            // assigns each index to exactly one region.
            if (chosenPrizeIndex >= JACKPOT_INDEX) {
                JackpotFound();

                if (ticketJackpotsFound < 3) {
                    AudioManager.PlayAudio(ticketJackpotsFound == 1 ? Sfx.SCRATCH_JACKPOT_1 : Sfx.SCRATCH_JACKPOT_2);
                }
            }          
            else if (chosenPrizeIndex >= JAIL_INDEX) {
                // Only with upgrade 61 owned is the first jail in each row blocked without losing
                // a life.
                if (PlayerDataManager.GetAllUpgradeLevels()[61] > 0 && !firstFreeUsed[rowY]) {
                    firstFreeUsed[rowY] = true;
                    MakePopup(1, position);
                }
                else {
                    lives--;

                    MakePopup(0, position);
                    AudioManager.PlayAudioWithInfo(Sfx.SCRATCH_GEM_FAIL, Utils.clampI(lives, 0, 2));
                }

            }
            else if (chosenPrizeIndex >= MASTER_GEM_INDEX) {
                // Master gems stack multiplicatively, so two of them give a multiplier of 4.
                currentPointsMult *= 2;
                AudioManager.PlayAudio(Sfx.SCRTACH_GEM_MASTER);
            }
            else {
                // For example, a row 2 gem at facet slot 2 adds 300 * 1.69 = 507 to the base.
                double jewelValue = gemValueList[rowY];
                int facetIndex = chosenPrizeIndex % 11;

                currentPointsBase += jewelValue * facetBonus[facetIndex];
                AudioManager.PlayAudioWithInfo(Sfx.SCRATCH_GEM_FIND, rowY);

            }
        }

        BigInteger score = ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());


        ScratchUiDisplay.instance.SetPointsAndLives(TICKET_INDEX, score, lives);

        // Only the score gained since the previous reveal is passed on, so experience is not
        // counted twice.
        TicketCompleteManager.instance.MaybeAddExp(TICKET_INDEX, (score - prevPoints));
        prevPoints = score;

        // Returning false signals that the ticket has run out of lives.
        return lives > 0;
    }


    BigInteger GetPrizeAmount() {
        // The product is floored, so a base of 507.5 with a multiplier of 2 gives 1015.
        return new BigInteger(Math.Floor(currentPointsBase * currentPointsMult));
    }

    public override BigInteger GetWinnings() {
        return ScratchCalc.GetScore(TICKET_INDEX, (double)GetPrizeAmount());
    }


    public override int GetTicketIndex() { return TICKET_INDEX; }

    public void MakePopup(int type, Vector2 position) {
        // Type 1 places a block popup offset from the tile. Any other type places a ticket-sized
        // hit popup at the parent's origin.
        if (type == 1) { // jail
            position += new Vector2(30, 25);
            Node2D popup = blockPopupScene.Instantiate<Node2D>();
            GetParent().AddChild(popup);
            popup.Position = position;
        }
        else { // hit
            HitPopup popup = hitPopupScene.Instantiate<HitPopup>();
            popup.SetSize(ticketSize);
            GetParent().AddChild(popup);
            popup.Position = new Vector2(0,0);
            popup.Start();
        }
    }
}
