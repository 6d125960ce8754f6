using Godot;
using System;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// Static facade over the active save slot. Every getter and setter reads or writes activeData, so
/// SetDataForGame or ApplyLoad must run before any of them is called.
/// </summary>
public class PlayerDataManager {

    private const int ZENITH_RESET_COOLDOWN = 99;

    /// <summary>
    /// Final stat values rebuilt by RecalculateAttributes. Indexed by AttributeIndex and shared by
    /// both modes, so after switching slots it only matches the new slot once a recalculation has
    /// run.
    /// </summary>
    public static double[] attributeLevels = new double[123];

    public static List<LevelUpListener> listeners = new List<LevelUpListener>();
    public static List<AbbacusListener> abbacusListeners = new List<AbbacusListener>();
    public static List<JackpotListener> jackpotListeners = new List<JackpotListener>();
    public static List<AttributeChangeListener> attributeChangeListeners = new List<AttributeChangeListener>();

    private static PlayerData activeData;
    private static PlayerData mainData; // always holds the regular game data
    /// <summary>
    /// Stays null until lethal mode is first chosen or reset. Code that reads it must allow for
    /// null.
    /// </summary>
    private static PlayerData maybeLethalModeData; //may hold lethal mode data or be null. Lazy initialize.

    public static void ApplyLoad(PlayerData mainData, PlayerData maybeLethalModeData) {
        PlayerDataManager.mainData = mainData;
        PlayerDataManager.maybeLethalModeData = maybeLethalModeData;
        // Loading always resumes on the regular game. Lethal mode only becomes active through
        // SetDataForGame.
        activeData = PlayerDataManager.mainData;
    }

    public static bool IsCurrentSaveLethalMode() {
        // Compares references, not content. Any slot that is not the mainData object counts as
        // lethal mode.
        return activeData != mainData;
    }

    /// <summary>
    /// The intention of this is to set the active player data to load from the game you intend to play.
    /// The player should have already selected a specific gamemode
    /// If it is lethal mode, the data is either pulled in from storage, or created on the fly. It will always exist
    /// after this point.
    /// </summary>
    public static void SetDataForGame(bool isLethalMode) {

        if(isLethalMode) {
            if (maybeLethalModeData == null) {
                maybeLethalModeData = SaveLoad.ResetAndReturnLethalMode();
            }
            activeData = maybeLethalModeData;
        } else {
            activeData = mainData;
        }

        // attributeLevels still hold the previous slot's values until this runs.
        RecalculateAttributes();
    }

    /// <summary>
    /// This should only be counted for the sake of achievements. Should not be used for any gameplay purposes.
    /// This count is always from the regular game despite if the current save is lethal mode or not. This is intentional.
    /// </summary>
    internal static bool Global_IsMainGameComplete() {
        return mainData.completedGame;
    }

    /// <summary>
    /// This is always from the regular game despite if the current save is lethal mode or not.
    /// </summary>
    internal static bool Global_IsMainGameStarted() {
        return mainData.startedGame;
    }

    public static long GetUpgradeLevel(UpgradeIndex upgradeIndex) {
        // Indexes the active slot, so the same upgrade can return different levels in the regular
        // game and in lethal mode.
        return activeData.upgradeLevels[(int)upgradeIndex];
    }

    public static double GetAttribute(AttributeIndex attAttributeIndex) {
        return attributeLevels[(int)attAttributeIndex];
    }

    public static long[] GetAllUpgradeLevels() {
        // Returns the live array rather than a copy. Writes to it change the save without
        // triggering a recalculation.
        return activeData.upgradeLevels;
    }

    internal static BigInteger GetCurrency(int v) {
        return activeData.currencyArray[v];
    }

    internal static void AddCurrency(int v, BigInteger score) {
        activeData.currencyArray[v] += score;
    }

    public static bool AttemptPurchaseUpgrade(int upgradeIndex) {
        long currentLevel = activeData.upgradeLevels[upgradeIndex];
        UpgradeContainer upgradeToBuy = UpgradeDatabase.upgradeDatabase[upgradeIndex];
        // CanUpgrade gets every level, so it can check prerequisites on other upgrades before any
        // currency is spent.
        if (!upgradeToBuy.CanUpgrade(currentLevel, activeData.upgradeLevels)){
            return false;
        }
        BigInteger cost = upgradeToBuy.GetCost(currentLevel);
        // Currency is deducted before LevelUp. A failed deduction leaves both the level and the
        // currency unchanged.
        if (AttemptPurchaseItem(upgradeToBuy.currencyType, cost)) {
            LevelUp(upgradeIndex);
            return true;
        } else {
            return false;
        }
    }

    public static bool AttemptPurchaseItem(int index, BigInteger cost){
        // An exact balance is enough, for example 100 against a cost of 100 succeeds and leaves 0.
        if (activeData.currencyArray[index].CompareTo(cost) < 0) {
            return false;
        }

        activeData.currencyArray[index] -= cost;

        return true;
    }

    public static bool CanAffordItem(int currencyIndex, BigInteger cost) {
        return activeData.currencyArray[currencyIndex].CompareTo(cost) >= 0;
    }

    /// <summary>
    /// This function needs to recalculate ALL values
    /// </summary>
    public static void RecalculateAttributes() {
        // anything that modifies the end level must be added here
        double[] multipliers = new double[attributeLevels.Length];
        // Every pass starts from the defaults with neutral multipliers of 1, so calling this
        // repeatedly gives the same result and never compounds.
        for (int i = 0; i < attributeLevels.Length; i++) {
            attributeLevels[i] = AttributeDefaults.value[i];
            multipliers[i] = 1;
        }

        // The upgrade loop count of 232 must match the length of upgradeLevels and the size of
        // UpgradeDatabase.
        for (int i = 0; i < 232; i++) {
            UpgradeDatabase.upgradeDatabase[i].applyAttributes(
                activeData.upgradeLevels[i],
                attributeLevels,
                multipliers
                );
        }

        for (int i = 0; i < 9; i++) {
            MagicDatabase.upgradeDatabase[i].applyAttributes(
                activeData.magicStats[i],
                attributeLevels,
                multipliers
                );
        }

        for (int i = 0; i < 20; i++) {
            SecretDatabase.upgradeDatabase[i].applyAttributes(
                activeData.secretShopLevels[i],
                attributeLevels,
                multipliers
                );
        }

        // The "higher bonuses" of the items and the secret shop are summed first, so every item
        // that they raise sees them, whatever its place in the list.
        double[] bonusLevels = (double[])attributeLevels.Clone();
        double[] bonusMultipliers = new double[multipliers.Length];
        for (int i = 0; i < ItemDatabase.itemList.Length; i++) {
            if (GachaEquippedItems.foundItemEffectsToPowerMap[i] > 0) {
                ItemDatabase.itemList[i].applyAttributes(GachaEquippedItems.foundItemEffectsToPowerMap[i], 1, bonusLevels, bonusMultipliers);
            }
        }

        for (int i = 0; i < ItemDatabase.itemList.Length; i++) {
            double itemEffectPower = GachaEquippedItems.foundItemEffectsToPowerMap[i];
            // Items with zero power are skipped, so unfound items contribute nothing.
            if (itemEffectPower > 0) {
                AttributeIndex bonus = ItemDatabase.itemList[i].isPassive ? AttributeIndex.GACHA_PASSIVE_BONUS : AttributeIndex.GACHA_ACTIVE_BONUS;
                ItemDatabase.itemList[i].applyAttributes(itemEffectPower, 1 + bonusLevels[(int)bonus], attributeLevels, multipliers);
            }
        }

        if (GetUpgradeLevel(UpgradeIndex.SushiBonusTab) > 0) {
            // The bound is inclusive. Every sushi bonus from index 0 up to the best sushi reached
            // applies, so a best sushi of 3 applies four entries.
            for (int i = 0; i <= GetBestSushi(); i++) {
                SushiBonusDatabase.itemList[i].applyAttributes(
                    1, attributeLevels, multipliers);
            }
        }

        if (GetUpgradeLevel(UpgradeIndex.SushiKnowledgeSystem) > 0) {
            KnowledgeBonusManager.applyAttributes(
                activeData.sushiLevel, attributeLevels, multipliers);
        }

        // do this before the multipliers are applied
        MiscAttribEffects.ApplyMiscAttribEffects(
            activeData, attributeLevels, multipliers);

        // this calculation should come before the multiplier row, and after additions, but before gem stuff
        SetCollectionCalc.applyAttributes(attributeLevels, multipliers);

        // Zenith bonuses only count once at least one NG+ cycle exists, even if zenith levels are
        // stored on the save.
        if (GetNewGamePlus() > 0) {
            for (int i = 0; i < 40; i++) {
                AttributeModifier.ApplyAllAttributes(
                    GetZenithUpgradeLevel(i), ZenithDatabase.zenithList[i], attributeLevels, multipliers);
            }
        }

        GumballBonusCalc.applyAttributes(
            activeData.gumballLevels, attributeLevels, multipliers);

        // Multipliers are applied once, after all additive sources. Sources added after this loop
        // would not be scaled. Example: base 10, +5 additive, ×2 multiplier gives 30.
        for (int i = 0; i < attributeLevels.Length; i++) {
            attributeLevels[i] *= multipliers[i];
        }

        // Listeners run after the final values are written, so they always see finished stats.
        foreach(AttributeChangeListener listeners in attributeChangeListeners) {
            listeners.OnAttributeUpdate();
        }
    }

    public static void AddListener(LevelUpListener listener) {
        listeners.Add(listener);
    }

    public static void AddAbbacusListener(AbbacusListener listener) {
        abbacusListeners.Add(listener);
    }

    public static void AddJackpotListener(JackpotListener listener) {
        jackpotListeners.Add(listener);
    }

    internal static void AddAttributeListener(AttributeChangeListener listeners) {
        attributeChangeListeners.Add(listeners);
    }

    public static void RemoveListener(LevelUpListener listener) {
        listeners.Remove(listener);
    }

    public static void RemoveAbbacusListener(AbbacusListener listener) {
        abbacusListeners.Remove(listener);
    }

    internal static void RemoveJackpotListener(JackpotListener jackpotListener) {
        jackpotListeners.Remove(jackpotListener);
    }

    internal static void RemoveAttributeListener(AttributeChangeListener listener) {
        attributeChangeListeners.Remove(listener);
    }

    public static long LevelUp(int index) {
        // The level is raised before the recalculation, so listeners see the new level and the new
        // stats.
        activeData.upgradeLevels[index]++;
        RecalculateAttributes();

        foreach (LevelUpListener listener in listeners) {
            listener.OnLevelUp(activeData.upgradeLevels);
        }

        return activeData.upgradeLevels[index];
    }

    public static void SaveGame(bool isAutoSave) {
        if(activeData == null) {
            return;
        }

        // Set on game completion or lethal game over, so the stale active object cannot overwrite
        // the freshly reset slot data.
        if (activeData._preventSaving) {
            GD.Print("Prevented Saving After GameOver/Win");
            return;
        }

        // Reference test that chooses the slot the file is written to. It has to agree with
        // IsCurrentSaveLethalMode.
        bool isRegularGame = activeData == mainData;
        SaveLoad.WritePlayerData(isRegularGame, activeData);

        if (isAutoSave) {
            GD.Print("Autosaved Game " + (isRegularGame ? "R" : "L"));
        } else {
            GD.Print("Saved Game " + (isRegularGame ? "R" : "L"));
        }
    }

    public static void AddSkeleton() {
        activeData.shadowRealmSkeletons++;
    }

    public static long GetSkeletons() {
        return activeData.shadowRealmSkeletons;
    }

    public static double GetSkeletonMulti() {
        // Each skeleton adds 0.5, so 4 skeletons give ×3.
        return 1 + activeData.shadowRealmSkeletons * .5;
    }

    internal static void MaybeUpdateTrialMulti(double realMulti) {
        // Keeps only the best multiplier. Lower results are ignored.
        if(realMulti > activeData.trialMulti) {
            activeData.trialMulti = realMulti;
        }
    }

    internal static double GetTrialMulti() {
        return activeData.trialMulti;
    }

    internal static bool MaybeUpdateBestTicketWin(int index, BigInteger points) {
        if(points > activeData.bestTicketWin[index]) {
            activeData.bestTicketWin[index] = points;
            AccountantUiManager.BestTicketWinsUpdated();
            return true;
        }
        return false;
    }

    internal static BigInteger GetBestTicketWin(int index) {
        return activeData.bestTicketWin[index];
    }

    internal static void UpdateTicketLevelXp(int index, long level, BigInteger xp) {
        activeData.ticketLevel[index] = level;
        activeData.ticketXp[index] = xp;

        foreach(AbbacusListener listener in abbacusListeners) {
            listener.OnTicketChange(index);
        }
    }

    internal static long GetTicketLevel(int index) {
        return activeData.ticketLevel[index];
    }

    internal static BigInteger GetTicketXp(int index) {
        return activeData.ticketXp[index];
    }

    public static bool HasGotJackpot(int ticketType) {
        return activeData.jackpotGot[ticketType];
    }

    internal static void AwardJackpot(int ticketType) {
        activeData.jackpotGot[ticketType] = true;
        foreach (JackpotListener listener in jackpotListeners) {
            listener.OnJackpot(ticketType);
        }
    }

    internal static bool MaybeUpdateBestHand(CardScore.PokerHands recentHand) {
        int indexHand = (int)recentHand;
        if (indexHand > activeData.bestHand) {
            activeData.bestHand = indexHand;
            return true;
        }
        return false;
    }

    public static int GetBestHand() {
        return activeData.bestHand;
    }

    public static long AddPachiPinXP(int pachiPinIndex, long xpToAdd) {
        activeData.pachiPinXp[pachiPinIndex] += xpToAdd;
        // Levels can rise several times in one call. Leftover XP carries over, and each step costs
        // 250·4.2^level.
        while (activeData.pachiPinXp[pachiPinIndex] >= GetReqPachiPinXp(activeData.pachiPinLevels[pachiPinIndex])) {
            activeData.pachiPinXp[pachiPinIndex] -= GetReqPachiPinXp(activeData.pachiPinLevels[pachiPinIndex]);
            activeData.pachiPinLevels[pachiPinIndex]++;
        }

        return activeData.pachiPinLevels[pachiPinIndex];
    }

    private static long GetReqPachiPinXp(long level) {
        // Level 0 needs 250, level 1 needs 1050, level 2 needs 4410.
        return (long)Math.Floor(250 * Math.Pow(4.2, level));
    }

    public static long[] GetPachiPinLevelArray() {
        return activeData.pachiPinLevels;
    }

    internal static void UpdateCostReductionAccumulation(AttributeIndex[] costReductionPerMinAttrib) {
        for (int i = 0; i < costReductionPerMinAttrib.Length; i++) {
            activeData.costReductionAccumulation[i] += GetAttribute(costReductionPerMinAttrib[i]);
        }
    }

    internal static double[] GetCostReductionAccumulation() {
        return activeData.costReductionAccumulation;
    }

    /// <summary>
    /// 0: Baseball
    /// 1: Tennis
    /// 2: Shuffleboard
    /// 3: Billiards
    /// 4: Pachi Ramp
    /// 5: AutoChip
    /// </summary>
    internal static void AddShakerUse(int i, int v) {
        activeData.shakerUses[i] += v;
    }
    internal static long GetShakerCount(int i) {
        return activeData.shakerUses[i];
    }

    internal static bool IsPerfecto(int activeSushiType) {
        return activeData.perfecto[activeSushiType];
    }

    internal static void MarkPerfecto(int activeSushiType) {
        activeData.perfecto[activeSushiType] = true;
        RecalculateAttributes();
    }

    internal static bool AddSushiXp(int sushiIndex, long xp) {
        bool levelledUp = false;
        activeData.sushiXP[sushiIndex] += xp;

        // The requirement is recomputed after each level-up because it grows with the level: 1, 6,
        // 11, and so on.
        long reqXP = GetSushiReqXp(sushiIndex);
        while (activeData.sushiXP[sushiIndex] >= reqXP) {
            activeData.sushiXP[sushiIndex] -= reqXP;
            activeData.sushiLevel[sushiIndex]++;
            reqXP = GetSushiReqXp(sushiIndex);
            levelledUp = true;
        }

        if (levelledUp) {
            // Sushi levels feed the knowledge bonus, so stats change only when a level is actually
            // gained.
            RecalculateAttributes();
        }

        return levelledUp;
    }

    internal static long GetSushiReqXp(int sushiIndex) {
        return activeData.sushiLevel[sushiIndex] * 5 + 1;
    }

    internal static long GetSushiLevel(int sushiIndex) {
        return activeData.sushiLevel[sushiIndex];
    }

    internal static long GetSushiXp(int sushiIndex) {
        return activeData.sushiXP[sushiIndex];
    }

    internal static bool MaybeUpdateBestSushi(int sushiType) {
        if (sushiType > activeData.highestSushiAchieved) {
            activeData.highestSushiAchieved = sushiType;
            RecalculateAttributes();
            return true;
        } else {
            return false;
        }
    }

    internal static int GetBestSushi() {
        return activeData.highestSushiAchieved;
    }

    internal static bool DoGreenShake() {
        // Randf lies in [0,1], so 1 minus it also lies in [0,1]. A zero result is replaced by 1.
        double rng = 1 - GD.Randf();
        if (rng == 0) { // not needed, but just in the very offchance it is.
            rng = 1;
        }

        double rollBonus = GetAttribute(AttributeIndex.SUSHI_SAFFRON_SHAKER_Q);
        // Ranges from 1 up to 1 plus twice the bonus, rounded to 2 decimals. With a bonus of 1 and
        // rng 1, the result is 3.00.
        double pseudoRng = Math.Round(1 + rollBonus * ((Math.Pow(rng, 13) + rng)), 2);

        // with the safety upgrade, a worse roll never replaces the current multiplier
        if (GetUpgradeLevel(UpgradeIndex.SushiShakerSafety) > 0 && pseudoRng < activeData.greenShakeMulti) {
            return false;
        }

        // just overwrite the previous. Yolo.
        activeData.greenShakeMulti = pseudoRng;

        return true;
    }

    internal static double GetGreenShakeMulti() {
        return activeData.greenShakeMulti;
    }

    internal static bool GetWheelWin(int i) {
        return activeData.wheelWin[i];
    }

    internal static void MarkWheelWin(int i) {
        activeData.wheelWin[i] = true;
        RecalculateAttributes();
    }

    internal static void AddSpins(int spinCount) {
        activeData.wheelSpinCount += spinCount;
    }

    internal static long GetSpinCount() {
        return activeData.wheelSpinCount;
    }

    internal static bool AddMagicXp(long xp) {
        bool levelledUp = false;
        activeData.magicXP += xp;

        long reqXP = GetMagicReqXp();
        // Magic XP does not trigger a recalculation. Points only affect stats once they are spent.
        while (activeData.magicXP >= reqXP) {
            activeData.magicXP -= reqXP;
            activeData.magicRank++;
            reqXP = GetMagicReqXp();
            levelledUp = true;
        }

        return levelledUp;
    }

    internal static long GetMagicReqXp() {
        // Rank 0 needs 3, rank 1 needs 4 (from 4.8), rank 2 needs 7 (from 7.68).
        return (long)Math.Floor(3 * Math.Pow(1.6, activeData.magicRank));
    }

    internal static long GetMagicRank() {
        // The stored rank is zero-based, while the displayed rank and point count are one-based.
        return activeData.magicRank + 1;
    }

    internal static BigInteger GetMagicXp() {
        return activeData.magicXP;
    }

    internal static long GetMagicUpgLevel(MagicUpgIndex upgIndex) {
        return activeData.magicStats[(int)upgIndex];
    }

    internal static void ResetMagic() {
        for(int i = 0; i < activeData.magicStats.Length; i++) {
            activeData.magicStats[i] = 0;
        }
        RecalculateAttributes();
    }

    internal static long GetMagicPoints() {
        // your upgrade points are your total rank, doubled once the first jackpot has been won
        long mult = HasGotJackpot(0) ? 2 : 1;
        // Example: stored rank 4 gives rank 5, doubled to 10 points after jackpot 0. Spending 7
        // leaves 3.
        long runningCount = GetMagicRank() * mult;

        // subtract each spent upgrade point from the rank
        for (int i = 0; i < activeData.magicStats.Length; i++) {
            runningCount -= activeData.magicStats[i];
        }
        return runningCount;
    }

    /// <summary>
    /// This function calculates if the player has enough unspent magic points to buy the upgrade.
    /// It then applies the upgrade if successful and returns a boolean.
    /// </summary>
    internal static bool AttemptPurchaseMagicUpgrade(int upgIndex) {
        // Only the point total is checked. There is no per-upgrade cap here.
        if(GetMagicPoints() > 0) {
            activeData.magicStats[upgIndex]++;
            RecalculateAttributes();
            return true;
        } else {
            return false;
        }
    }

    internal static bool MaybeUpdateMiniGameScores(int normalizedGameIndex, double currentPoints) {
        double multiRate = PachiCalc.GetMultiFromPoints(currentPoints);
        if(multiRate > activeData.miniGameMulti[normalizedGameIndex]) {
            activeData.miniGameMulti[normalizedGameIndex] = multiRate;
            return true;
        }
        return false;
    }

    internal static double GetMiniGameMulti(int normalizedGameIndex) {
        // Unplayed games store 0, and are floored to a neutral ×1.
        return Mathf.Max(1, activeData.miniGameMulti[normalizedGameIndex]);
    }

    public static bool AttemptSecretShopPurchase(int upgradeIndex) {
        long currentLevel = activeData.secretShopLevels[upgradeIndex];
        UpgradeContainer upgradeToBuy = SecretDatabase.upgradeDatabase[upgradeIndex];
        if (!upgradeToBuy.CanUpgrade(currentLevel, activeData.secretShopLevels)) {
            return false;
        }
        BigInteger cost = upgradeToBuy.GetCost(currentLevel);
        if (AttemptPurchaseSecret(upgradeToBuy.currencyType, cost)) {
            LevelUpSecret(upgradeIndex);
            return true;
        } else {
            return false;
        }
    }

    private static bool AttemptPurchaseSecret(int index, BigInteger cost) {
        if (activeData.secretCurrencyArray[index].CompareTo(cost) < 0) {
            return false;
        }

        activeData.secretCurrencyArray[index] -= cost;

        return true;
    }

    private static void LevelUpSecret(int index) {
        activeData.secretShopLevels[index]++;
        RecalculateAttributes();

        foreach (LevelUpListener listener in listeners) {
            // Fires the same level-up event as regular upgrades, passing upgradeLevels rather than
            // the secret levels.
            listener.OnLevelUp(activeData.upgradeLevels);
        }
    }

    public static long GetSecretShopLevel(int world, int i) {
        // Secret shop levels are grouped as 4 entries per world.
        return activeData.secretShopLevels[(world * 4) + i];
    }

    internal static BigInteger GetSecretCurrency(int currentWorld) {
        return activeData.secretCurrencyArray[currentWorld];
    }

    internal static void AddSecretCurrency(int v, BigInteger score){
        activeData.secretCurrencyArray[v] += score;
    }

    internal static BigInteger GetPachiBallCount() {
        return activeData.pachiBalls;
    }

    internal static void AdjustPachiBallCount(BigInteger change) {
        activeData.pachiBalls += change;
    }

    public static BigInteger GetFuel() {
        return activeData.fuel;
    }

    public static void AddFuel(long inc, long max) {
        BigInteger newFuel = activeData.fuel + inc;
        // The fuel cap is enforced only on adding. SpendFuel does not stop fuel going below zero.
        activeData.fuel = newFuel > max ? max : newFuel;
    }

    public static void SpendFuel(long cost) {
        activeData.fuel -= cost;
    }

    internal static void ResetFuel() {
        activeData.fuel = 0;
    }

    internal static BigInteger GetTokenCount() {
        return activeData.tokens;
    }

    internal static void AddTokens(long tokensToAdd) {
        activeData.tokens += tokensToAdd;
    }

    /*
     * This function is a bit of a misnomer in where it is used.
     * Currently the expectation is that this function is called AFTER
     * the tutorial counter has been incremented for the event.
     * This is important because the do not progress until specific values are met
     */
    internal static void UpdateTutCounter(TutorialCounter counter, int value) {
        activeData.tutorialCounters[(int)counter] = value;
    }

    internal static int GetTutCounter(TutorialCounter counter) {
        return activeData.tutorialCounters[(int)counter];
    }

    internal static int GetTicketStock(int ticket) {
        return activeData.ticketStock[ticket];
    }

	internal static void UseTicketStock(int ticket) {
        activeData.ticketStock[ticket]--;
    }

    internal static void ResetTicketStock(int ticket) {
        activeData.ticketStock[ticket] = 4;
    }

    internal static void IncBottle() {
        activeData.bottle++;
    }

    internal static int GetBottle() {
        return activeData.bottle;
    }

    internal static double GetJanitorMulti() {
        return activeData.janitorMulti;
    }

    internal static void SetJanitorMulti(double newMulti) {
        activeData.janitorMulti = newMulti;
        RecalculateAttributes();
    }

    internal static void ResetUpgrades(UpgradeIndex[] upgToReset) {
        for (int i = 0; i < upgToReset.Length; i++) {
            activeData.upgradeLevels[(int)upgToReset[i]] = 0;
        }
        // The first listed upgrade is put back to level 1 rather than 0. The array must not be
        // empty.
        activeData.upgradeLevels[(int)upgToReset[0]] = 1;

        RecalculateAttributes();

        foreach (LevelUpListener listener in listeners) {
            listener.OnLevelUp(activeData.upgradeLevels);
        }
    }

    internal static void UnlockWorld(int upcomingWorldIndex) {
        activeData.unlockedWorlds = upcomingWorldIndex;
    }

    internal static int GetUnlockedWorlds() {
        return activeData.unlockedWorlds;
    }

    internal static void AddGumball(int chosenGumball) {
        activeData.gumballLevels[chosenGumball]++;
        RecalculateAttributes();
    }

    internal static long GetGumballs(int chosenGumball) {
        return activeData.gumballLevels[chosenGumball];
    }

    internal static void MarkGameStarted() {
        activeData.startedGame = true;
    }

    internal static bool IsGameStarted() {
        return activeData.startedGame;
    }

    internal static void CompleteGame() {
        // Saving is blocked first, so the completed run is not written back over the fresh data
        // that SaveLoad returns.
        activeData._preventSaving = true;
        if(activeData == mainData) {
            // activeData still points at the old object, and only the stored slot is replaced.
            mainData = SaveLoad.CompleteMainGame(activeData.NGPlus);
        } else {
            maybeLethalModeData = SaveLoad.CompleteLethalGame();
        }
    }

    /// <summary>
    /// Sets the bodyguard's summoned state to true for the given world.
    /// </summary>
    internal static void MarkBodyguardSummoned(int worldIndex) {
        activeData.bodyguardSummoned[worldIndex] = true;
    }

    /// <summary>
    /// Returns whether the bodyguard has been summoned or not for the given world.
    /// </summary>
    internal static bool IsBodyguardSummoned(int worldIndex) {
        return activeData.bodyguardSummoned[worldIndex];
    }

    internal static bool IsSushiSaved() {
        return activeData.sushiSaved;
    }

    internal static void SaveSushiGrid(SushiGridNode[] nodeArray) {
        for (int i = 0; i < 102; i++) {
            activeData.sushiType[i] = nodeArray[i].sushiType;
            activeData.sushiBoardType[i] = nodeArray[i].boardType;
        }

        activeData.sushiSaved = true;
    }

    internal static int GetSushiBoard(int i) {
        return activeData.sushiBoardType[i];
    }

    internal static int GetSushi(int i) {
        return activeData.sushiType[i];
    }

    internal static void SaveGachaItems(DraggableItemContainer[] draggableItemList) {
        for (int i = 0; i < activeData.gachaItems.Length; i++) {
            activeData.gachaItems[i] = draggableItemList[i]?.itemIconIndex ?? -1;
        }
    }

    internal static int InitializeGachaItem(int trueIndex) {
        return activeData.gachaItems[trueIndex];
    }

    internal static void AddWellRestedMark() {
        activeData.wellRestedMarks++;
        // Marks are capped at 40.
        if(activeData.wellRestedMarks > 40) {
            activeData.wellRestedMarks = 40;
        }
    }

    internal static void ConsumeWellRestedMarks() {
        activeData.wellRestedMarks = 0;
    }

    internal static int GetWellRestedMarks() {
        return activeData.wellRestedMarks;
    }

    internal static void SetLeverState(int state) {
        activeData.pachiLeverState = state;
    }

    internal static int GetLeverState() {
        return activeData.pachiLeverState;
    }

    internal static bool IsLethalMode() {
        return activeData.isLethalMode;
    }

    internal static long GetNewGamePlus() {
        return activeData.NGPlus;
    }

    /// <summary>
    /// This is used for achievement purposes. 
    /// This number is always based on your REGULAR game count even if in lethal mode.
    /// It is a global call that ignores whether you are in lethal mode.
    /// </summary>
    internal static long Global_GetNewGamePlus() {
        return mainData.NGPlus;
    }

    internal static bool IsCompletedGame() {
        return activeData.completedGame;
    }

    internal static long GetTimer() {
        return activeData.frameTimer;
    }

    internal static void TimerIncreaseFrame() {
        activeData.frameTimer++;
    }

    internal static double GetScratchSize() {
        return activeData.scratchSize;
    }

    internal static void SetScratchSize(double scratchSize) {
        activeData.scratchSize = scratchSize;
    }

    internal static int GetWheelPity() {
        return activeData.wheelPitySpins;
    }

    internal static void AddWheelPity() {
        activeData.wheelPitySpins++;
    }

    internal static bool GetAutoScratchOn() {
        return activeData.autoscratchOn;
    }

    internal static void SetAutoScratchMode(bool shouldBeOn) {
        activeData.autoscratchOn = shouldBeOn;
    }

    internal static long GetZenithGemCount() {
        return activeData.zenithGemCount;
    }

    internal static BigInteger GetZenithGemCost() {
        if (activeData.zenithGemRank <= 0) {
            return 0;
        }

        else {
            // Rank 1 costs 1000, rank 2 costs 4000. Rank 0 or below is free, which lets the first
            // gem be bought at no cost.
            return new BigInteger(Math.Floor(250 * Math.Pow(4, activeData.zenithGemRank)));
        }
    }

    /// <summary>
    /// This attempts to purchase a zenith gem from the statue.
    /// Returns true or false if it was successful or not.
    /// </summary>
    internal static bool AttemptBuyZenithGem() {
        BigInteger cost = GetZenithGemCost();
        if (activeData.currencyArray[0].CompareTo(cost) < 0) {
            return false;
        }

        long newGamePlusCount = GetNewGamePlus();
        // The rank cap grows by 50 per NG+ cycle, so NG+1 allows 100.
        long gemMaxRank = 50 + newGamePlusCount * 50;

        activeData.currencyArray[0] -= cost;  
        // Each purchase grants NG+ count gems. At NG+0 payment succeeds but adds nothing.
        activeData.zenithGemCount += newGamePlusCount; //This adds one gem per NG+ cycle upon payment
        activeData.zenithGemRank += newGamePlusCount; //This adds one rank per NG+ cycle upon payment

        // The cap is applied after adding, so the final purchase can clip the rank but still give
        // full gems.
        if (activeData.zenithGemRank > gemMaxRank) {
            activeData.zenithGemRank = gemMaxRank;
        }

        return true;
    }

    /// <summary>
    /// This method attempts to upgrade a zenith upgrade using a gem. Does nothing if gemcount is below 1.
    /// Does nothing if the zenith upgrade is already at maximum level.
    /// Returns true or false whether it was successful or not.
    /// </summary>
    internal static bool AttemptZenithUpgrade(int upgradeIndex) {
        if (activeData.zenithGemCount <= 0) {
            return false;
        }

        // Each zenith upgrade is capped at level 5.
        if (activeData.zenithLevels[upgradeIndex] >= 5) {
            return false;
        }

        activeData.zenithGemCount--;
        activeData.zenithLevels[upgradeIndex]++;
        RecalculateAttributes();
        return true;
    }

    internal static int GetZenithUpgradeLevel(int upgradeIndex) {
        return activeData.zenithLevels[upgradeIndex];
    }

    internal static void ZenithReset() {
        for (int i = 0; i < 40; i++) {
            activeData.zenithLevels[i] = 0;
        }

        // Resetting refunds all gems, so the gem count equals the rank.
        activeData.zenithGemCount = activeData.zenithGemRank; //yes, max gem count = max gems. Ie: if you have 12 ranks, you will have 12 gems.
        activeData.zenithCooldown = ZENITH_RESET_COOLDOWN;
        RecalculateAttributes();
    }

    /// <summary>
    /// This internal method returns true if the player is ready to be shown the upgrades, otherwise returns false.
    /// </summary>
    internal static bool ZenithTutorialFinished() {
        return activeData.zenithGemRank > 0;
    }

    /// <summary>
    /// This method returns true if you have a maximum number of gems.
    /// </summary>
    internal static bool ZenithGemsMaxed() {
        long newGamePlusCount = GetNewGamePlus();
        long gemMaxRank = 50 + newGamePlusCount * 50;
        return activeData.zenithGemRank >= gemMaxRank;
    }

    internal static void ZenithCooldownMinusOne() {
        activeData.zenithCooldown--;
    }

    internal static int GetZenithCooldown() {
        return activeData.zenithCooldown;
    }

    internal static void MarkLethalModeGameOver() {
        activeData._preventSaving = true; //Prevents the following code from ruining the save data
        // Replaces the stored slot with a fresh lethal game, while activeData keeps the finished
        // run with saving disabled.
        maybeLethalModeData = SaveLoad.ResetAndReturnLethalMode();
    }

    /// <summary>
    /// This function clears all data that is stored across both the "main" data and the lethal mode data.
    /// </summary>    
    internal static void ClearAllData() {
        mainData = SaveLoad.ClearAllData_Regular();
        maybeLethalModeData = SaveLoad.ClearAllData_LethalMode();
        // Clearing always returns to the regular game.
        activeData = mainData; //Current data will return to your regular game data upon this occuring.
    }

    /// <summary>
    /// This function is used for clearing out the intro data if you
    /// beat the game ONCE. This is used for Lethal Mode. The rest of
    /// the game data is used for lethal mode at a base level.
    /// </summary>
    internal static void ClearIntroData() {
        activeData.bodyguardSummoned[0] = false;
    }
}
