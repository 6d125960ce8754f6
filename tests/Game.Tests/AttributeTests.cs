using System;
using System.IO;
using System.Linq;
using Godot;
using Xunit;

namespace Game.Tests;

public class AttributeTests : GameTest
{
    private static double[] Attributes() => (double[])PlayerDataManager.attributeLevels.Clone();

    /// <summary>
    /// One level of a source changes only the attributes of its modifiers: an ADD adds its value
    /// (scaled by the multipliers already on the attribute), a MUL multiplies by one plus its value.
    /// </summary>
    private static void AssertOneLevel(string source, AttributeModifier[] modifiers, double[] before, double[] after, double[] muls)
    {
        double[] expected = (double[])before.Clone();
        foreach (var m in modifiers.Where(m => m.comboType == AttributeCombinationType.ADD))
            expected[m.attributeIndex] += m.ComputeVal(1) * muls[m.attributeIndex];
        foreach (var m in modifiers.Where(m => m.comboType == AttributeCombinationType.MUL))
        {
            expected[m.attributeIndex] *= 1 + m.ComputeVal(1);
            muls[m.attributeIndex] *= 1 + m.ComputeVal(1);
        }
        for (int i = 0; i < after.Length; i++)
            Assert.True(Math.Abs(expected[i] - after[i]) <= 1e-9 * Math.Max(1, Math.Abs(expected[i])),
                $"{source}: {(AttributeIndex)i} is {after[i]}, expected {expected[i]}");
    }

    [Fact]
    public void AFreshGameHasTheDefaultsAndEachUpgradeLevelChangesOnlyItsAttributes()
    {
        StartGame();
        double[] fresh = Attributes();
        Assert.Equal(AttributeDefaults.value, fresh);
        Assert.Equal((int)AttributeIndex.___LEN, AttributeDefaults.value.Length);

        long[] levels = PlayerDataManager.GetAllUpgradeLevels();
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = 1;
            PlayerDataManager.RecalculateAttributes();
            AssertOneLevel("upgrade " + (UpgradeIndex)i, UpgradeDatabase.upgradeDatabase[i].maybeAttributes, fresh, Attributes(), Enumerable.Repeat(1.0, fresh.Length).ToArray());
            levels[i] = 0;
        }
        for (int i = 0; i < SecretDatabase.upgradeDatabase.Length; i++)
        {
            int world = i / 4;
            PlayerDataManager.AddSecretCurrency(world, 1_000);
            Assert.True(PlayerDataManager.AttemptSecretShopPurchase(i));
            AssertOneLevel("secret " + i, SecretDatabase.upgradeDatabase[i].maybeAttributes, fresh, Attributes(), Enumerable.Repeat(1.0, fresh.Length).ToArray());
            fresh = Attributes();
        }
    }

    [Fact]
    public void EachSushiBonusChangesOnlyItsAttributes()
    {
        StartGame();
        double[] before = Attributes();
        double[] muls = Enumerable.Repeat(1.0, before.Length).ToArray();
        PlayerDataManager.LevelUp((int)UpgradeIndex.SushiBonusTab);
        for (int k = 0; k < SushiBonusDatabase.itemList.Length; k++)
        {
            PlayerDataManager.MaybeUpdateBestSushi(k);
            double[] after = Attributes();
            AssertOneLevel("sushi bonus " + k, SushiBonusDatabase.itemList[k].maybeAttributes, before, after, muls);
            before = after;
        }
    }

    [Fact]
    public void BigNumbersShowWithThreeFiguresAndTheirClass()
    {
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(printed);
        try { Add(new BigIntTest()); }
        finally { Console.SetOut(console); }

        Assert.Equal(new[] { "10,000", "102K", "1.02M", "20.3M", "104M", "1.00B", "2.00T", "3.00E15", "1.20E16" },
            printed.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
}
