/*
 * Holds one session's save state as mutable fields. The parameterless constructor fills in the
 * defaults for a new save. The full-argument constructor stores each value exactly as it is
 * passed, with no checks. Some array lengths come from PlayerDataArraySizes constants. Others are
 * literals that happen to equal those constants, so the two must be kept in step by hand. Neither
 * constructor sets _preventSaving, so it always starts false.
 */
using Godot;
using BI = System.Numerics.BigInteger;
using Message = System.Collections.Generic.List<object>;
using Messages = System.Collections.Generic.List<System.Collections.Generic.List<object>>;

/// <summary>
/// The save data that gets loaded and saved at each session.
/// </summary>
public class PlayerData
{
    //--------------------VIRTUAL CURRENCIES-------------------
    public BI[] currencyArray;                                  //0: Cash, 1: Petals, 2: Marbles, 3: Pearls, 4: Soles, 5: Berries
    public BI[] secretCurrencyArray;                            //0: Jester Pass: 1: Wheel Tokens

    //-----------------FUNCTIONAL LEVEL DATA-------------------
    public long[] upgradeLevels;
    internal long[] secretShopLevels;
    public long magicRank;
    public BI magicXP;
    public long[] magicStats;
    public double trialMulti;
    public long shadowRealmSkeletons;
    public bool[] jackpotGot;
    public BI[] bestTicketWin;
    public long[] ticketLevel;
    public BI[] ticketXp;
    public int[] ticketStock;
    internal int bestHand;
    public long[] pachiPinLevels;
    public BI[] pachiPinXp;
    public double[] costReductionAccumulation;
    
    public int highestSushiAchieved;
    public int[] sushiBoardType;
    public int[] sushiType;
    public long[] shakerUses;
    public bool[] perfecto;
    public long[] sushiLevel;
    public long[] sushiXP;
    public double greenShakeMulti;
    public bool[] wheelWin;
    public long wheelSpinCount;
    internal double[] miniGameMulti;
    public BI pachiBalls;
    public BI fuel;
    public BI tokens;
    public int[] tutorialCounters;
    internal int bottle;
    internal double janitorMulti;
    internal long[] gumballLevels;
    internal int unlockedWorlds;
    internal bool startedGame;
    internal bool completedGame;
    internal bool[] bodyguardSummoned;
    internal bool sushiSaved;
    internal int[] gachaItems;
    internal int wellRestedMarks;
    internal int pachiLeverState;
    
    internal bool isLethalMode;
    internal long NGPlus;
    internal long frameTimer;
    internal double scratchSize;
    internal int wheelPitySpins;
    internal bool autoscratchOn;

    internal long zenithGemRank;
    internal long zenithGemCount;
    internal int[] zenithLevels;
    internal int zenithCooldown;

    internal bool _preventSaving;

    /// <summary>
    /// Populates this new object with default values... used to create a new save file.
    /// </summary>
    public PlayerData()
    {
        // BigInteger elements default to zero, so every currency starts at 0. The length of 6
        // equals CURRENCY_COUNT.
        currencyArray = new BI[6];
        secretCurrencyArray = new BI[6];
        // The literal 232 equals UPGRADE_COUNT, and 20 on the next line equals SECRET_SHOP_LEVELS.
        // If a constant changes, these literals must change with it.
        upgradeLevels = new long[232];
        secretShopLevels = new long[20];
        magicRank = 0;
        magicXP = 0;
        // The length of 9 equals MAGIC_STAT_COUNT. The 5-length ticket arrays below match
        // TICKET_COUNT.
        magicStats = new long[9];
        trialMulti = 1;
        shadowRealmSkeletons = 0;
        jackpotGot = new bool[5];
        bestTicketWin = new BI[5];
        ticketLevel = new long[5];
        ticketXp = new BI[5];
        ticketStock = new int[5];
        // Every ticket type starts with a stock of 4 instead of the int default of 0.
        for(int i = 0; i < ticketStock.Length; i++) ticketStock[i] = 4;
        // The value -1 keeps a new save apart from any value of zero or more.
        bestHand = -1;

        // The 136 pins match MAX_PACHI_PIN_COUNT, which is (16 + 1) * 16 / 2 = 136, a triangle of
        // 16 rows. The XP array on the next line must have the same length so the two can be
        // indexed in parallel.
        pachiPinLevels = new long[136];
        pachiPinXp = new BI[136];
        // The explicit zeros give the same result as new double[5].
        costReductionAccumulation = new double[5] { 0, 0, 0, 0, 0};
        // Starts at -1, like bestHand, so a new save is distinct from any real index from 0 up.
        highestSushiAchieved = -1;
        sushiBoardType = new int[PlayerDataArraySizes.SUSHI_GRID_COUNT];
        sushiType = new int[PlayerDataArraySizes.SUSHI_GRID_COUNT];
        shakerUses = new long[PlayerDataArraySizes.SHAKER_COUNT];
        // Each of the SHAKER_COUNT (4) shakers starts with 3 uses.
        for(int i = 0; i < shakerUses.Length; i++) shakerUses[i] = 3;
        // The literal 70 equals SUSHI_TYPES_COUNT. Each of these three arrays is indexed by the
        // same sushi position.
        perfecto = new bool[70];
        sushiLevel = new long[70];
        sushiXP = new long[70];
        greenShakeMulti = 1;
        wheelWin = new bool[PlayerDataArraySizes.WHEEL_WIN_COUNT];
        // A new save begins with 2 wheel spins, and the pachi balls, fuel and tokens below also
        // start above zero.
        wheelSpinCount = 2;
        miniGameMulti = new double[PlayerDataArraySizes.MINI_GAME_COUNT];
        pachiBalls = 10;
        fuel = 10;
        tokens = 3;
        // The literal 21 equals TUTORIAL_COUNT.
        tutorialCounters = new int[21];
        bottle = 0;
        janitorMulti = 1;
        gumballLevels = new long[PlayerDataArraySizes.GUMBALL_COUNT];
        unlockedWorlds = 0;
        startedGame = false;
        completedGame = false;
        bodyguardSummoned = new bool[5];
        sushiSaved = false;
        gachaItems = new int[PlayerDataArraySizes.GACHA_ITEM_LIST_LENGTH];
        // Every slot of the 84-entry list is filled with -1 so that an empty slot can't be
        // mistaken for item 0. The constants' comment says the slots are 64 offset slots plus 20
        // pedestals.
        for(int i = 0; i < gachaItems.Length; i++) gachaItems[i] = -1;
        wellRestedMarks = 0;
        pachiLeverState = 0;
        isLethalMode = false;
        NGPlus = 0;
        frameTimer = 0;
        // The division runs in float precision and is then widened to double, so the stored value
        // is the float result of 2/17, not the double one.
        scratchSize = 2f/17f;
        wheelPitySpins = 0;
        autoscratchOn = false;

        zenithGemRank = 0;
        zenithGemCount = 0;
        zenithLevels = new int[PlayerDataArraySizes.ZENITH_UPG_COUNT];
        zenithCooldown = 0;
    }

    /// <summary>
    /// Each argument is assigned by reference, with no null or length check. Arrays are therefore
    /// shared with the caller, and later changes on either side show up in both. The parameter
    /// order matches the field order, so a caller must pass all 54 values in that sequence.
    /// </summary>
    public PlayerData(BI[] currencyArray, BI[] secretCurrencyArray, long[] upgradeLevels, long[] secretShopLevels, long magicRank, BI magicXP, long[] magicStats, double trialMulti, long shadowRealmSkeletons, bool[] jackpotGot, BI[] bestTicketWin, long[] ticketLevel, BI[] ticketXp, int[] ticketStock, int bestHand, long[] pachiPinLevels, BI[] pachiPinXp, double[] costReductionAccumulation, int highestSushiAchieved, int[] sushiBoardType, int[] sushiType, long[] shakerUses, bool[] perfecto, long[] sushiLevel, long[] sushiXP, double greenShakeMulti, bool[] wheelWin, long wheelSpinCount, double[] miniGameMulti, BI pachiBalls, BI fuel, BI tokens, int[] tutorialCounters, int bottle, double janitorMulti, long[] gumballLevels, int unlockedWorlds, bool startedGame, bool completedGame, bool[] bodyguardSummoned, bool sushiSaved, int[] gachaItems, int wellRestedMarks, int pachiLeverState, bool isLethalMode, long NGPlus, long frameTimer, double scratchSize, int wheelPitySpins, bool autoscratchOn, long zenithGemRank, long zenithGemCount, int[] zenithLevels, int zenithCooldown)
    {
        this.currencyArray = currencyArray;
        this.secretCurrencyArray = secretCurrencyArray;
        this.upgradeLevels = upgradeLevels;
        this.secretShopLevels = secretShopLevels;
        this.magicRank = magicRank;
        this.magicXP = magicXP;
        this.magicStats = magicStats;
        this.trialMulti = trialMulti;
        this.shadowRealmSkeletons = shadowRealmSkeletons;
        this.jackpotGot = jackpotGot;
        this.bestTicketWin = bestTicketWin;
        this.ticketLevel = ticketLevel;
        this.ticketXp = ticketXp;
        this.ticketStock = ticketStock;
        this.bestHand = bestHand;
        this.pachiPinLevels = pachiPinLevels;
        this.pachiPinXp = pachiPinXp;
        this.costReductionAccumulation = costReductionAccumulation;
        this.highestSushiAchieved = highestSushiAchieved;
        this.sushiBoardType = sushiBoardType;
        this.sushiType = sushiType;
        this.shakerUses = shakerUses;
        this.perfecto = perfecto;
        this.sushiLevel = sushiLevel;
        this.sushiXP = sushiXP;
        this.greenShakeMulti = greenShakeMulti;
        this.wheelWin = wheelWin;
        this.wheelSpinCount = wheelSpinCount;
        this.miniGameMulti = miniGameMulti;
        this.pachiBalls = pachiBalls;
        this.fuel = fuel;
        this.tokens = tokens;
        this.tutorialCounters = tutorialCounters;
        this.bottle = bottle;
        this.janitorMulti = janitorMulti;
        this.gumballLevels = gumballLevels;
        this.unlockedWorlds = unlockedWorlds;
        this.startedGame = startedGame;
        this.completedGame = completedGame;
        this.bodyguardSummoned = bodyguardSummoned;
        this.sushiSaved = sushiSaved;
        this.gachaItems = gachaItems;
        this.wellRestedMarks = wellRestedMarks;
        this.pachiLeverState = pachiLeverState;
        this.isLethalMode = isLethalMode;
        this.NGPlus = NGPlus;
        this.frameTimer = frameTimer;
        this.scratchSize = scratchSize;
        this.wheelPitySpins = wheelPitySpins;
        this.autoscratchOn = autoscratchOn;

        this.zenithGemRank = zenithGemRank;
        this.zenithGemCount = zenithGemCount;
        this.zenithLevels = zenithLevels;
        this.zenithCooldown = zenithCooldown;
    }
}
