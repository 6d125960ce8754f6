using System;
using System.Numerics;
using Godot;

// Class to handle all the player data that transcends a single play instance
//  (and doesn't need to write out to a file)
public class SaveLoad
{

    //Increment this whenever changes to data layout
    //Version 5 is the removal of the V1 tutorial mess, and better savefile converting in general.
    // Version 7 looked like the next best one to catch the savefile update with the new Wellrested update
    // (which I didn't include in a source control push).
    // I decided to also make the arrays for tutorial counters more clear when adding the new arrays to them

    //However, note that even though version is increased, old saves are still
    // supported. There's nothing wrong with the old ones.  Don't increment unless
    // its actually necessary for new data
    //The old save games were written out in the following way:
    // The binary save data was written out in the following style:
    //     1. Write out the version (4 byte int). Currently VERSION is 1.
    //     2. Write out the currency array as a loop. See SaveGameData.currencyArray
    //     3. Write out the upgrade array as a loop. See SaveGameData.upgrades
    //     4. Write out the magic XP stored as a string because all my efforts to binary write
    //          or count the digits of a BigInteger into a double and restore correctly
    //          ALWAYS fail to get at the correct precision
    //
    //This seems to have something to do with rounding errors when being cast out or read?
    // I fundamentally don't know, but it seems I have to specifically read out
    // and restore to a string as a way to prevent that error from happening

    // Updated for v2 2023! World two of the game. This game has internal versions that go
    // beyond these version numbers so its a little confusing, but you can see v2.5 Exists
    // but I mark it simply as v2, so that:
    // 1. The code for loading / saving data is as simple as possible
    // 2. In other words this number does not count patches, just updates that required a save
    //      compatibility update
    // 3: Reinstated VERSION as a 4 byte int, just so that I didn't have to revert to version 1
    // 4: Added new stuff for the tutorial, and global game completion and NG+
    const uint VERSION = 7;
    /// <summary>
    /// Regular slot. Each write picks this path or the lethal one by isRegularGame, so resetting
    /// one slot leaves the other file alone.
    /// </summary>
    const string SAVE_PATH = "user://save_game.sav";
    const string SAVE_PATH_LETHAL_MODE = "user://LM.sav";

    // Called by LaunchScreen to initialize or load player data
    public static PlayerData LoadMainPlayerData()
    {
        PlayerData returnValue;
        // A missing file means a first launch. A fresh regular game is built and written at once,
        // so the next launch takes the read branch.
        if (FileAccess.FileExists(SAVE_PATH))
        {
            returnValue = ReadPlayerData(SAVE_PATH);
        }
        else
        {
            returnValue = new();
            SaveExtraSetup.SetupRegularGame(returnValue);
            WritePlayerData(isRegularGame: true, returnValue);
        }

        // This runs on both paths after any write here, so these changes only reach the file when
        // something saves again.
        DebugChanges.ChangeForDebug(returnValue);
        return returnValue;
    }

    /// <summary>
    /// Returns null when there is no lethal save and never creates one, so callers must handle
    /// null.
    /// </summary>
    public static PlayerData MaybeLoadLethalModeData()
    {
        if (FileAccess.FileExists(SAVE_PATH_LETHAL_MODE))
        {
            return ReadPlayerData(SAVE_PATH_LETHAL_MODE);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Overwrites the lethal slot whether or not it exists. Write mode creates the file if it is
    /// missing.
    /// </summary>
    internal static PlayerData ResetAndReturnLethalMode()
    {
        PlayerData returnValue = new();
        SaveExtraSetup.SetupLethalMode(returnValue);
        WritePlayerData(isRegularGame: false, returnValue);
        return returnValue;
    }

    /// <summary>
    /// Replaces the regular save with fresh data set up for new game plus. Only the count passed in
    /// goes into the new data, and earlier progress is gone once the write finishes.
    /// </summary>
    internal static PlayerData CompleteMainGame(long currentNewGamePlusCount)
    {
        PlayerData returnValue = new();
        SaveExtraSetup.SetupNewGamePlus(returnValue, currentNewGamePlusCount);
        WritePlayerData(isRegularGame: true, returnValue);
        return returnValue;
    }

    /// <summary>
    /// Finishing lethal mode carries nothing forward; the lethal slot is simply reset.
    /// </summary>
    internal static PlayerData CompleteLethalGame()
    {
        return SaveLoad.ResetAndReturnLethalMode();
    }

    // Resets data, either because of debug button or because starting a new game plus completes the game.
    public static PlayerData ClearAllData_Regular()
    {
        PlayerData returnValue = new();
        SaveExtraSetup.SetupRegularGame(returnValue);
        WritePlayerData(isRegularGame: true, returnValue);
        return returnValue;
    }

    // This resets the Lethal Mode save, if one exists
    public static PlayerData ClearAllData_LethalMode()
    {
        // Unlike ResetAndReturnLethalMode, this only resets an existing lethal save and returns
        // null otherwise, so it never creates the file.
        if (FileAccess.FileExists(SAVE_PATH_LETHAL_MODE))
        {
            PlayerData lethalModeData = new();
            SaveExtraSetup.SetupLethalMode(lethalModeData);
            WritePlayerData(false, lethalModeData);
            return lethalModeData;
        }
        else
        {
            return null;
        }
    }

    // Writes the game save data all out to file with FileAccess
    // Don't change this code unless you have really good reason
    //  to update the VERSION
    public static void WritePlayerData(bool isRegularGame, PlayerData dataToWrite)
    {
        // Write mode truncates the file first. The layout has no tags or lengths: every value goes
        // out in a fixed order with fixed counts, and ReadPlayerData must read the same order and
        // counts, or every later field is misread.
        using (var saveGame = FileAccess.Open(isRegularGame ? SAVE_PATH : SAVE_PATH_LETHAL_MODE, FileAccess.ModeFlags.Write))
        {
            // 1. Version
            saveGame.Store32(VERSION); // Version

            // 2 Currency Save
            // Keep internally numbered for ease - to save form, store an exponent and a number converted
            //  into e format to save some digits - proposed saving style is to have an exponent store between
            //  0 and 99999, and a ListColor store between 0.0 and 9.99999 (as standard float format).
            //  This seems like it would be fine all round, but it incurs a very slight calculation time 
            //  load time on loading your ListColor into a BigInteger
            //  (and conversely saving it), although I believe not enough to be noticed in stopwatch calculation time.
            Save.SaveBigIntegerArray(saveGame, dataToWrite.currencyArray, 6);
            // Each array count here is repeated in the reader. Changing one on only one side, or
            // without a version check for older files, shifts every field after it.
            Save.SaveBigIntegerArray(saveGame, dataToWrite.secretCurrencyArray, 6);

            // 3. Upgrade Array save
            Save.SaveLongArray(saveGame, dataToWrite.upgradeLevels, 232);

            //// v2 Addition - Secret Shop Levels
            Save.SaveLongArray(saveGame, dataToWrite.secretShopLevels, 20);

            //// 5. Magic Rank save
            Save.SaveLong(saveGame, dataToWrite.magicRank);

            // 6. Magic XP save
            Save.SaveBigInteger(saveGame, dataToWrite.magicXP);

            // 7. Magic Stats save
            Save.SaveLongArray(saveGame, dataToWrite.magicStats, 9);

            // 8. Trial Multi Save
            Save.SaveDouble(saveGame, dataToWrite.trialMulti);

            // 9. Shadow Realm Skeleton Save
            Save.SaveLong(saveGame, dataToWrite.shadowRealmSkeletons);

            //// 10. Jackpot Got Save
            Save.SaveBoolArray(saveGame, dataToWrite.jackpotGot, 5);

            //// 11. Best ticket win on each ticket
            Save.SaveBigIntegerArray(saveGame, dataToWrite.bestTicketWin, 5);

            //// 12. Ticket Level for each ticket
            Save.SaveLongArray(saveGame, dataToWrite.ticketLevel, 5);

            //// 13. Ticket XP for each ticket
            Save.SaveBigIntegerArray(saveGame, dataToWrite.ticketXp, 5);

            //// 14. Ticket Stock, to track ticket collection progress
            Save.SaveIntArray(saveGame, dataToWrite.ticketStock, 5);

            //// 15. Best hand count
            Save.SaveInt(saveGame, dataToWrite.bestHand);

            //// 16. Pachispin levels
            Save.SaveLongArray(saveGame, dataToWrite.pachiPinLevels, 136);

            //// 17. Pachispin pinXP
            Save.SaveBigIntegerArray(saveGame, dataToWrite.pachiPinXp, 136);

            //// 18. Accountant Accumulation
            Save.SaveDoubleArray(saveGame, dataToWrite.costReductionAccumulation, ((int)AttributeIndex.SECRET_SALE_E - (int)AttributeIndex.SECRET_SALE_A) + 1);

            //// 19. Highest sushi achieved
            Save.SaveInt(saveGame, dataToWrite.highestSushiAchieved);

            //// 20. Board types
            Save.SaveIntArray(saveGame, dataToWrite.sushiBoardType, 102);

            //// 21. Sushi Types
            Save.SaveIntArray(saveGame, dataToWrite.sushiType, 102);

            //// 22. Shakers
            Save.SaveLongArray(saveGame, dataToWrite.shakerUses, 4);

            //// 23. Perfecto Array
            Save.SaveBoolArray(saveGame, dataToWrite.perfecto, 70);

            //// 24. Sushi Levels
            Save.SaveLongArray(saveGame, dataToWrite.sushiLevel, 70);

            //// 25. Sushi XP
            Save.SaveLongArray(saveGame, dataToWrite.sushiXP, 70);

            //// 26. Green Shake Multiplier
            Save.SaveDouble(saveGame, dataToWrite.greenShakeMulti);

            //// 27. Win spin history (2 max)
            Save.SaveBoolArray(saveGame, dataToWrite.wheelWin, 2);

            //// 28. Wheel Spin History Count
            Save.SaveLong(saveGame, dataToWrite.wheelSpinCount);

            //// 29. Mini-Game-Multiplier
            Save.SaveDoubleArray(saveGame, dataToWrite.miniGameMulti, 3);

            //// 30. Pachi Balls
            Save.SaveBigInteger(saveGame, dataToWrite.pachiBalls);

            //// 31. Fuel
            Save.SaveBigInteger(saveGame, dataToWrite.fuel);

            //// 32. Tokens
            Save.SaveBigInteger(saveGame, dataToWrite.tokens);

            //// 33 Tutorial Counters
            Save.SaveIntArray(saveGame, dataToWrite.tutorialCounters, 21);

            //// 34. Bottle
            Save.SaveInt(saveGame, dataToWrite.bottle);

            //// 35. Janitor Multi
            Save.SaveDouble(saveGame, dataToWrite.janitorMulti);

            //// 36. Gumball levels
            Save.SaveLongArray(saveGame, dataToWrite.gumballLevels, 8);

            //// v3 Addition - Unlocked Worlds
            Save.SaveInt(saveGame, dataToWrite.unlockedWorlds);

            //// v4 Addition - Disable Lethal Mode
            Save.SaveBool(saveGame, dataToWrite.startedGame);
            Save.SaveBool(saveGame, dataToWrite.completedGame);

            //// v7 addition - 
            // We'll be moving multiple blates around, so array is helpful
            Save.SaveBoolArray(saveGame, dataToWrite.bodyguardSummoned, 5);

            //v7 addition - The game looks for whether the sushi is in your #1 slot to determine
            // if a users has this save.  This makes it so that the game can remember when you put
            // it back - which you do have to accept that it can't know when/if you put it back
            Save.SaveBool(saveGame, dataToWrite.sushiSaved);

            // The length comes from a shared constant so the writer and reader agree. Changing it
            // makes files written with the old length misread from here on.
            Save.SaveIntArray(saveGame, dataToWrite.gachaItems, PlayerDataArraySizes.GACHA_ITEM_LIST_LENGTH);

            // v7 - The game works out if you've used the Wellrested by its cooldown
            //  but if you remove the tool it will just magically deploy
            //  if your save was stored with this fix wellrested can remember if you put it away
            Save.SaveInt(saveGame, dataToWrite.wellRestedMarks);

            // v7 - Some attributes initially flagged for adding this would get
            //   worse if you leave W2 in any way, so no bonuses for it until a major
            //   update to the game next, when I can actually merge the game to simplify it a lot
            Save.SaveInt(saveGame, (int)dataToWrite.pachiLeverState);

            // Everything is always written in the current layout, so loading an older save and
            // saving again rewrites it as VERSION.
            Save.SaveBool(saveGame, dataToWrite.isLethalMode);
            Save.SaveLong(saveGame, dataToWrite.NGPlus);
            Save.SaveLong(saveGame, dataToWrite.frameTimer);
            Save.SaveDouble(saveGame, dataToWrite.scratchSize);
            // The reader skips this field and the ones below for older versions. New fields must
            // be appended after zenithCooldown and gated the same way.
            Save.SaveInt(saveGame, dataToWrite.wheelPitySpins);
            Save.SaveBool(saveGame, dataToWrite.autoscratchOn);
            Save.SaveLong(saveGame, dataToWrite.zenithGemRank);
            Save.SaveLong(saveGame, dataToWrite.zenithGemCount);
            Save.SaveIntArray(saveGame, dataToWrite.zenithLevels, 40);
            Save.SaveInt(saveGame, dataToWrite.zenithCooldown);

            saveGame.Close();
        }
    }

    // Depending on version, different methods of saving/loading data
    //  and file layout
    static PlayerData ReadPlayerData(string saveGamePathToUse)
    {
        using (var saveGame = FileAccess.Open(saveGamePathToUse, FileAccess.ModeFlags.Read))
        {
            // Store32 in the writer and Get32 here both use four bytes, and the version is always
            // the first value in the file.
            uint savedVersion = saveGame.Get32();
            // Prevent stupid accidents by saving old codes on newer data
            //  which will undoubtably cause problems
            if (savedVersion > VERSION)
            {
                // A save from a newer build can't be matched to this layout, so loading stops.
                // Nothing here catches this, so LoadMainPlayerData fails as well.
                throw new Exception("Unexpected version");
            }

            // Web browser, sanity check
            GD.Print("Loaded File " + saveGamePathToUse + " Version " + savedVersion);

            // 2. Currency stuff from 5 versions ago (v1)
            // Load Currency Array from save
            var currencies = Save.LoadBigIntegerArray(saveGame, 6);
            var secretCurrencies = Save.LoadBigIntegerArray(saveGame, 6);

            // 3. Upgrade Array from 5 versions ago
            var upgradeLevels = Save.LoadLongArray(saveGame, 232);

            //// Inserted in v2
            var secretShopLevels = Save.LoadLongArray(saveGame, 20);
            // 5. MagicRank
            long magicRank = Save.LoadLong(saveGame);
            // 6. MagicXP
            BigInteger magicXp = Save.LoadBigInteger(saveGame);
            // 7. Magic Stats save
            var magicStats = Save.LoadLongArray(saveGame, 9);

            // 8. Trial Multi save - lazy to get doubles accurate at this point
            double trialMulti = Save.LoadDouble(saveGame);

            //Version v1.1 Addition
            // 9. Shadow Realm Skeletons
            long shadowRealmSkeletons = Save.LoadLong(saveGame);

            // Version v1.5 Addition
            //// 10 Jackpot Got Load
            var jackpotGotArray = Save.LoadBoolArray(saveGame, 5);

            // Version v3 Addition in issue
            // 11. best ticket win
            var bestTicketWinCount = Save.LoadBigIntegerArray(saveGame, 5);

            // Version v1.5 Addition
            //// 12. Ticket Level Save
            var ticketLevelArray = Save.LoadLongArray(saveGame, 5);

            //// 13. Ticket Xp Load
            var ticketXpArray = Save.LoadBigIntegerArray(saveGame, 5);

            // Version v2 addition
            //// 14. Ticket Stock
            var ticketStockArray = Save.LoadIntArray(saveGame, 5);

            // Version v1.5 Addition
            //// 15. BestHand
            int bestHand = Save.LoadInt(saveGame);

            // Version v1.5 Addition
            //// 18. Pachi Pin Levels
            var pachiPinLevelsArray = Save.LoadLongArray(saveGame, 136);

            // Version v1.5 Addition
            //// 19. Pachi Pin XP
            var pachiPinXPArray = Save.LoadBigIntegerArray(saveGame, 136);

            // Version v2 Addition
            //// 20. Accountant Accumulation
            var accumulation = Save.LoadDoubleArray(saveGame, (int)(AttributeIndex.SECRET_SALE_E - AttributeIndex.SECRET_SALE_A + 1));

            // Version v2 Addition
            //// 21. Sushi Data
            // Highest sushi Achieved
            int highestSushiSaved = Save.LoadInt(saveGame);
            //// 22. Sushi Board Type Saved
            var sushiBoards = Save.LoadIntArray(saveGame, 102);
            //// 23. Sushi Type Load
            var sushiTypes = Save.LoadIntArray(saveGame, 102);

            //// 24. Shaker Load
            var shakers = Save.LoadLongArray(saveGame, 4);
            //// 25 Perfecto Load
            var perfecto = Save.LoadBoolArray(saveGame, 70);

            //// 26. Sushi Levels Load
            var sushiLevels = Save.LoadLongArray(saveGame, 70);

            //// 27. Sushi XP Load
            var sushiXP = Save.LoadLongArray(saveGame, 70);

            //// 28. Green Shake Multiplier
            double greenShaker = Save.LoadDouble(saveGame);

            //// Version v2.5 Addition
            //// 29. Win spin (the first 2)
            var wins = Save.LoadBoolArray(saveGame, 2);
            //// 30. Win Spin History Count (NEW in V2.5)
            long wheelSpinCount = Save.LoadLong(saveGame);

            //// Version v2.5 Addition
            //// 31. Mini-Game Multiplier
            var miniGameMulti = Save.LoadDoubleArray(saveGame, 3);

            //// v2.5
            //// 32 Pachi Balls
            BigInteger pachiBalls = Save.LoadBigInteger(saveGame);

            //// v2.5
            //// 34. Fuel
            BigInteger fuel = Save.LoadBigInteger(saveGame);

            //// v2.5
            //// 35. Tokens
            BigInteger tokens = Save.LoadBigInteger(saveGame);

            //// v2.5
            //// 36. Tutorial Count
            int[] tutorialCounters = Save.HandleVersionArrayChange(
                    Save.LoadIntArray, saveGame, 1,
                    (int)PlayerDataArraySizes.OLD_V1_TUTORIAL_COUNT, 21,
                    savedVersion, 0);

            //// v2.5
            //// 37. Bottle
            int bottle = Save.LoadInt(saveGame);

            //// v2.5
            //// 38. Janitor Multi
            double janitorMulti = Save.LoadDouble(saveGame);

            //// v2.5
            //// 39. Gumball Levels
            var gumballLevels = Save.LoadLongArray(saveGame, 8);

            //// v3
            ////40. Unlocked Worlds
            int unlockedWorlds = Save.LoadInt(saveGame);

            //// v4
            //// 41 & 42 Started Game / Completed Game
            bool startedGame = Save.LoadBool(saveGame);
            bool completedGame = Save.LoadBool(saveGame);

            //// v6 - Added Ticket Stock + Ticket Level

            //// v7 Save Version

            //// 41: Bodyguards summoned
            var bodyguards = Save.LoadBoolArray(saveGame, 5);

            //// 42: Sushi saved
            bool saved = Save.LoadBool(saveGame);

            // Same shared length constant that the writer uses.
            int[] gachaList = Save.LoadIntArray(saveGame, PlayerDataArraySizes.GACHA_ITEM_LIST_LENGTH);

            // 43: Wellrested
            int wellRestedMarksStored = Save.LoadInt(saveGame);

            //45: Levers
            int levers = Save.LoadInt(saveGame);

            //47: IsLethalMode 
            bool isLethalMode = Save.LoadBool(saveGame);
            // These three are read for every version, unlike the gated fields below, so any file
            // this reader accepts must already contain them.
            long newGamePlusCount = Save.LoadLong(saveGame);
            long frameTimer = Save.LoadLong(saveGame);
            double scratchSize = Save.LoadDouble(saveGame);
            // Older files end before these fields, so defaults are used instead of reading past
            // the end. A version 5 file reads the autoscratch flag, then gets zero zenith rank,
            // zero count, a 40-entry array of zeros and zero cooldown.
            int wheelPitySpins = savedVersion >= 4 ? Save.LoadInt(saveGame) : 0;
            bool autoscratchOn = savedVersion >= 5 ? Save.LoadBool(saveGame) : false;

            long zenithGemRank = savedVersion >= 7 ? Save.LoadLong(saveGame) : 0L;
            long zenithGemCount = savedVersion >= 7 ? Save.LoadLong(saveGame) : 0L;
            int[] zenithLevelsArray = savedVersion >= 7 ? Save.LoadIntArray(saveGame, 40) : new int[40];
            int zenithCooldown = savedVersion >= 7 ? Save.LoadInt(saveGame) : 0;

            // Prevent dangling
            saveGame.Close();

            // The arguments are positional and must follow the PlayerData constructor's parameter
            // order. Neighbours of the same type, such as the many longs, compile fine when
            // swapped.
            return new(currencies,
                        secretCurrencies,
                        upgradeLevels,
                        secretShopLevels,
                        magicRank,
                        magicXp,
                        magicStats,
                        trialMulti,
                        shadowRealmSkeletons,
                        jackpotGotArray,
                        bestTicketWinCount,
                        ticketLevelArray,
                        ticketXpArray,
                        ticketStockArray,
                        bestHand,
                        pachiPinLevelsArray,
                        pachiPinXPArray,
                        accumulation,
                        highestSushiSaved,
                        sushiBoards,
                        sushiTypes,
                        shakers,
                        perfecto,
                        sushiLevels,
                        sushiXP,
                        greenShaker,
                        wins,
                        wheelSpinCount,
                        miniGameMulti,
                        pachiBalls,
                        fuel,
                        tokens,
                        tutorialCounters,
                        bottle,
                        janitorMulti,
                        gumballLevels,
                        unlockedWorlds,
                        startedGame,
                        completedGame,
                        bodyguards,
                        saved,
                        gachaList,
                        wellRestedMarksStored,
                        levers,
                        isLethalMode,
                        newGamePlusCount,
                        frameTimer,
                        scratchSize,
                        wheelPitySpins,
                        autoscratchOn,
                        zenithGemRank,
                        zenithGemCount,
                        zenithLevelsArray,
                        zenithCooldown);
        }
    }
}
