using System;
using BigInteger = System.Numerics.BigInteger;

/// <summary>
/// Upgrades that other classes look up by their role, rather than by their index.
/// </summary>
public static class GameConstants
{
    /// <summary>
    /// Each room's UnlockNext upgrade, the bodyguard's bribe, by world index.
    /// </summary>
    public static readonly int[] upgradeToPass = new int[] {
        (int)UpgradeIndex.DartsUnlockNext,
        (int)UpgradeIndex.ScratchUnlockNext,
        (int)UpgradeIndex.PachinkoUnlockNext,
        (int)UpgradeIndex.SushiUnlockNext,
        (int)UpgradeIndex.GachaUnlockNext
    };

    /// <summary>
    /// The five shop coupons; the reductions they give never lower their own cost.
    /// </summary>
    public static readonly int[] costReductionUpgrades = new int[] { 12, 93, 132, 175, 231 };

    /// <summary>
    /// The price of an upgrade's first level by upgrade index, read from the database when
    /// asked, as the price changes with New Game Plus. A price past a long's range is flagged in
    /// huge and held as long.MaxValue.
    /// </summary>
    public static readonly UpgradeLookup<long> totalCostForUnlock = new UpgradeLookup<long>(index =>
        (long)BigInteger.Min(UpgradeDatabase.upgradeDatabase[index].GetCost(0), long.MaxValue));

    public static readonly UpgradeLookup<int> huge = new UpgradeLookup<int>(index =>
        UpgradeDatabase.upgradeDatabase[index].GetCost(0) > long.MaxValue ? 1 : 0);

    public class UpgradeLookup<T>
    {
        private readonly Func<int, T> get;

        public UpgradeLookup(Func<int, T> get)
        {
            this.get = get;
        }

        public T this[int upgradeIndex] => get(upgradeIndex);
    }
}
