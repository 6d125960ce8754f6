/*
 * Checks the save file's life: a first start writes it, a full game state survives a save and a
 * later start, the autosaver writes only when its tick count is reached, and the first byte acts
 * as a version that is refused when too new and read without the newer fields when older. Each
 * test works on the save file in the user folder through SavePath.
 */
using System;
using System.IO;
using System.Numerics;
using Godot;
using Xunit;

namespace Game.Tests;

public class SaveTests : GameTest
{
    private string SavePath => UserPath("save_game.sav");

    [Fact]
    public void AFirstStartWritesANewSave()
    {
        // Adding a GameInitializer writes save_game.sav and no LM.sav, and the loaded data is
        // fresh: no gold and not started.
        Add(new GameInitializer());

        Assert.True(File.Exists(SavePath));
        Assert.False(File.Exists(UserPath("LM.sav")));
        PlayerDataManager.SetDataForGame(false);
        Assert.Equal(BigInteger.Zero, PlayerDataManager.GetCurrency(0));
        Assert.False(PlayerDataManager.IsGameStarted());
    }

    [Fact]
    public void ASavedGameComesBackAtTheNextStart()
    {
        StartGame();
        // A value far beyond 64 bits, so the round trip covers big integers.
        BigInteger gold = BigInteger.Parse("123456789012345678901234567890");
        PlayerDataManager.AddCurrency(0, gold);
        PlayerDataManager.AddSecretCurrency(2, 77);
        PlayerDataManager.LevelUp((int)UpgradeIndex.ScratchA_MoreNum);
        PlayerDataManager.MarkGameStarted();
        PlayerDataManager.UnlockWorld(2);
        PlayerDataManager.AwardJackpot(3);
        PlayerDataManager.TimerIncreaseFrame();
        PlayerDataManager.SaveGame(false);

        // The next start of the game reads the file back.
        PlayerDataManager.AddCurrency(0, 1);
        Add(new GameInitializer());
        PlayerDataManager.SetDataForGame(false);

        Assert.Equal(gold, PlayerDataManager.GetCurrency(0));
        Assert.Equal(77, PlayerDataManager.GetSecretCurrency(2));
        Assert.Equal(1, PlayerDataManager.GetUpgradeLevel(UpgradeIndex.ScratchA_MoreNum));
        Assert.True(PlayerDataManager.IsGameStarted());
        Assert.Equal(2, PlayerDataManager.GetUnlockedWorlds());
        Assert.True(PlayerDataManager.HasGotJackpot(3));
        Assert.False(PlayerDataManager.HasGotJackpot(2));
        Assert.Equal(1, PlayerDataManager.GetTimer());
    }

    [Fact]
    public void TheAutosaverSavesAfterItsTicks()
    {
        StartGame();
        Add(new Autosaver());
        PlayerDataManager.AddCurrency(1, 500);

        // After 60 × 150 − 1 ticks the file still holds no currency 1; the next tick writes the
        // 500.
        Ticks(60 * 150 - 1);
        Assert.Equal(BigInteger.Zero, SaveLoad.LoadMainPlayerData().currencyArray[1]);
        Ticks(1);
        Assert.Equal(new BigInteger(500), SaveLoad.LoadMainPlayerData().currencyArray[1]);
    }

    [Fact]
    public void ASaveFromANewerVersionIsRefused()
    {
        Add(new GameInitializer());
        byte[] bytes = File.ReadAllBytes(SavePath);
        // A first byte of 8 must make the next start throw with the message "Unexpected version".
        bytes[0] = 8;
        File.WriteAllBytes(SavePath, bytes);

        Exception refused = Assert.Throws<Exception>(() => Add(new GameInitializer()));
        Assert.Equal("Unexpected version", refused.Message);
    }

    [Fact]
    public void AVersion6SaveLoadsWithoutTheZenithFields()
    {
        Add(new GameInitializer());
        PlayerData data = SaveLoad.LoadMainPlayerData();
        // Older fields get values to check after the cut, while the zenith rank of 3 must come
        // back as 0.
        data.frameTimer = 4321;
        data.autoscratchOn = true;
        data.zenithGemRank = 3;
        SaveLoad.WritePlayerData(true, data);
        // Version 6 files end before the zenith rank, count, 40 levels and cooldown.
        byte[] bytes = File.ReadAllBytes(SavePath);
        // Removes 8 + 8 + 40 × 4 + 4 = 180 bytes from the end, and the loaded data still has a
        // 40-entry zenith level array.
        Array.Resize(ref bytes, bytes.Length - (8 + 8 + 40 * 4 + 4));
        bytes[0] = 6;
        File.WriteAllBytes(SavePath, bytes);

        PlayerData loaded = SaveLoad.LoadMainPlayerData();

        Assert.Equal(4321, loaded.frameTimer);
        Assert.True(loaded.autoscratchOn);
        Assert.Equal(0, loaded.zenithGemRank);
        Assert.Equal(40, loaded.zenithLevels.Length);
    }
}
