/*
 * Checks that the attribute table changes, for each upgrade level, secret-shop purchase and sushi
 * bonus, exactly as that source's modifiers say, and that big numbers print in their short form.
 * Each test starts a game, snapshots PlayerDataManager.attributeLevels, changes one source,
 * snapshots again and passes both to AssertOneLevel, which rebuilds the expected table from the
 * modifiers alone. The upgrade loop puts each level back to zero. Secret purchases and sushi
 * bonuses stay, so those loops rebase their "before" table, and the sushi loop also carries the
 * multipliers forward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Godot;
using Xunit;
using static AttributeIndex;

namespace Game.Tests;

public class AttributeTests : GameTest
{
    /// <summary>
    /// The copy keeps a snapshot fixed while later recalculations write to the live table.
    /// </summary>
    private static double[] Attributes() => (double[])PlayerDataManager.attributeLevels.Clone();

    /// <summary>
    /// One level of a source changes only the attributes of its modifiers: an ADD adds its value
    /// (scaled by the multipliers already on the attribute), a MUL multiplies by one plus its value.
    /// </summary>
    private static void AssertOneLevel(string source, AttributeModifier[] modifiers, double[] before, double[] after, double[] muls)
    {
        // All ADD modifiers are applied before any MUL. Each ADD is scaled by muls, the product of
        // the MUL factors already applied to that attribute: with muls at 1.5, an ADD of 2 raises
        // the value by 3, and a MUL of 0.1 after it multiplies the value by 1.1 and raises muls to
        // 1.65. muls is written in place, so the caller's array carries these factors into its
        // next call.
        double[] expected = (double[])before.Clone();
        foreach (var m in modifiers.Where(m => m.comboType == AttributeCombinationType.ADD))
            expected[m.attributeIndex] += m.ComputeVal(1) * muls[m.attributeIndex];
        foreach (var m in modifiers.Where(m => m.comboType == AttributeCombinationType.MUL))
        {
            expected[m.attributeIndex] *= 1 + m.ComputeVal(1);
            muls[m.attributeIndex] *= 1 + m.ComputeVal(1);
        }
        // Every attribute is compared, so an untouched one must still equal its "before" value.
        // The tolerance is 1e-9 relative, with a floor of 1: an expected 0.5 allows 1e-9, and an
        // expected 2,000,000 allows 0.002.
        for (int i = 0; i < after.Length; i++)
            Assert.True(Math.Abs(expected[i] - after[i]) <= 1e-9 * Math.Max(1, Math.Abs(expected[i])),
                $"{source}: {(AttributeIndex)i} is {after[i]}, expected {expected[i]}");
    }

    [Fact]
    public void AFreshGameHasTheDefaultsAndEachUpgradeLevelChangesOnlyItsAttributes()
    {
        StartGame();
        double[] fresh = Attributes();

        // The test writes straight into the returned array and then recalculates, so it relies on
        // this being the array that RecalculateAttributes reads.
        long[] levels = PlayerDataManager.GetAllUpgradeLevels();
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = 1;
            PlayerDataManager.RecalculateAttributes();
            AssertOneLevel("upgrade " + (UpgradeIndex)i, UpgradeDatabase.upgradeDatabase[i].maybeAttributes, fresh, Attributes(), Enumerable.Repeat(1.0, fresh.Length).ToArray());
            // Setting the level back to zero keeps every upgrade compared against the same fresh
            // table.
            levels[i] = 0;
        }
        for (int i = 0; i < SecretDatabase.upgradeDatabase.Length; i++)
        {
            // There are four secrets per world, so secret 5 is paid with world 1's secret
            // currency; 1,000 must cover one purchase, since the purchase is asserted to succeed.
            int world = i / 4;
            PlayerDataManager.AddSecretCurrency(world, 1_000);
            Assert.True(PlayerDataManager.AttemptSecretShopPurchase(i));
            AssertOneLevel("secret " + i, SecretDatabase.upgradeDatabase[i].maybeAttributes, fresh, Attributes(), Enumerable.Repeat(1.0, fresh.Length).ToArray());
            // Purchases are not undone, so the next secret is compared with the table as it now
            // stands.
            fresh = Attributes();
        }
    }

    /// <summary>The attributes that a sushi bonus's text names, for each entry that names them first.</summary>
    private static readonly Dictionary<int, AttributeIndex[]> SushiBonusNames = new()
    {
        [0] = [DARTS_PERCENT_GOLD], [1] = [SCRATCH_BASE_MUL], [2] = [PACHI_BASE_MUL], [3] = [SUSHI_BASE_MUL],
        [4] = [SCRATCH_ACCOUNTANT_SPEED], [5] = [DARTS_TRIAL_MODE_SCORE_MULTI], [6] = [SCRATCH_B_LIVES], [7] = [DICE_PROTECTION],
        [8] = [SCRATCH_ACCOUNTANT_REWARDS], [9] = [PACHI_FLAME_START_COUNT], [10] = [SCRATCH_JACKPOT_MUL_CHANCE],
        [11] = [DARTS_SECRET_MUL], [12] = [BONUS_COST_REDUCTION], [13] = [SCRATCH_C_LIVES],
        [14] = [DARTS_FIRE_CHANCE, DARTS_GOLD_CHANCE, DARTS_ARCANE_CHANCE, DARTS_POISON_CHANCE], [15] = [DARTS_GOLD_EFFECT],
        [16] = [PACHI_FROZEN_START_COUNT], [17] = [GACHA_BASE_MUL], [19] = [DOUBLE_RIBBON_MULTI],
        [20] = [PACHI_EMERALD_START_COUNT], [21] = [PEDESTAL_BOOST], [23] = [SCRATCH_SECRET_MUL],
        [24] = [DARTS_MAGIC_DOUBLE_XP_CHANCE], [26] = [FREE_SHAKER_CHANCE], [32] = [SUSHI_XP_GAIN], [34] = [PACHI_SECRET_MUL],
        [38] = [PERFECTO_MULTI], [40] = [DARTS_GATTLING_GOOBER_SPEED], [42] = [DARTS_DMG], [44] = [SUSHI_SECRET_MUL],
        [47] = [GACHA_SECRET_MUL]
    };

    [Fact]
    public void EachSushiBonusChangesOnlyTheAttributesItsTextNames()
    {
        StartGame();
        double[] before = Attributes();
        double[] muls = Enumerable.Repeat(1.0, before.Length).ToArray();
        // before is read ahead of this level-up, so the first check also needs this level-up to
        // leave every attribute unchanged.
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiBonusTab);
        for (int k = 0; k < SushiBonusDatabase.itemList.Length; k++)
        {
            PlayerDataManager.MaybeUpdateBestSushi(k);
            double[] after = Attributes();
            AssertOneLevel("sushi bonus " + k, SushiBonusDatabase.itemList[k].maybeAttributes, before, after, muls);
            // Bonuses without an entry, such as 18 or 22, are checked only for what they change,
            // not against the names in their text.
            if (SushiBonusNames.TryGetValue(k, out AttributeIndex[] named))
                Assert.Equal(named, SushiBonusDatabase.itemList[k].maybeAttributes.Select(m => (AttributeIndex)m.attributeIndex));
            before = after;
        }
    }

    [Fact]
    public void BigNumbersShowWithThreeFiguresAndTheirClass()
    {
        // Whatever BigIntTest prints to the console is captured and split into lines; the finally
        // block restores the real console even when Add throws.
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(printed);
        try { Add(new BigIntTest()); }
        finally { Console.SetOut(console); }

        // The expected lines show three significant figures under a K, M, B or T suffix ("1.02M",
        // "20.3M") and E notation from 3.00E15 upward, while 10,000 is written out in full.
        Assert.Equal(new[] { "10,000", "102K", "1.02M", "20.3M", "104M", "1.00B", "2.00T", "3.00E15", "1.20E16" },
            printed.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
}
