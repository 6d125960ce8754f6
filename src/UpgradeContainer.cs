/*
 * Defines one purchasable upgrade: its price curve, level cap, prerequisite, attribute modifiers
 * and localized text. GetCost prices a level from the base cost, a growth factor that steepens
 * with the New Game Plus count, and a reduction factor chosen by the upgrade's kind. CanUpgrade
 * checks the cap and the prerequisite. GetDescription fills translation placeholders with the
 * first modifier's value, or with game-specific calculations for particular indices. The
 * constructor flags non-secret bodyguard and cost-reduction upgrades so that they skip the shared
 * reduction.
 */
using System;
using System.Linq;
using System.Numerics;
using Godot;

public class UpgradeContainer
{
    public int upgradeIndex;
    public double descMod;
    public int currencyType;
    public double baseCost;
    public double costIncrease;
    public long maxLevel;
    public bool Important;
    public int requiredIndex;
    public bool canReduceCost = true; // Never apply to Jankmaxen upgrades.
    private bool isSecret;
    private bool isBodyguard;
    public AttributeModifier[] maybeAttributes;
    public UpgradeContainer(int upgradeIndex, string title, string desc, double descMod, int currencyType, double baseCost, double costIncrease, long maxLevel, bool Important, int requiredIndex, bool isSecret, AttributeModifier[] maybeAttributes)
    {
        this.upgradeIndex = upgradeIndex;
        this.descMod = descMod;
        this.currencyType = currencyType;
        this.baseCost = baseCost;
        this.costIncrease = costIncrease;
        this.maxLevel = maxLevel;
        this.requiredIndex = requiredIndex;
        this.maybeAttributes = maybeAttributes;
        this.Important = Important;
        this.isSecret = isSecret;
        // Only non-secret upgrades listed in upgradeToPass become bodyguards with a fixed,
        // level-independent price.
        if (!isSecret && GameConstants.upgradeToPass.Contains(this.upgradeIndex))
        {
            canReduceCost = false;
            isBodyguard = true;
        }
        // Non-secret upgrades listed in costReductionUpgrades keep their full price.
        if (!isSecret && GameConstants.costReductionUpgrades.Contains(this.upgradeIndex))
        {
            canReduceCost = false;
        }
    }

    public void applyAttributes(long currentLevel, double[] attributeVals, double[] attributeMuls)
    {
        AttributeModifier.ApplyAllAttributes(currentLevel, maybeAttributes, attributeVals, attributeMuls);
    }

    public BigInteger GetCost(long currentLevel)
    {
        long ngp = PlayerDataManager.GetNewGamePlus();
        long ngp2 = ngp * ngp;
        // A bodyguard costs 1,000,000 times 10 for each New Game Plus; for example, ngp 2 gives
        // 100,000,000.
        if (isBodyguard)
        {
            BigInteger bigNumber = new BigInteger(1_000_000);
            for (int i = 0; i < ngp; i++)
            {
                bigNumber *= 10;
            }
            return bigNumber;
        }
        // Regular upgrades use the per-currency factor from CostReductionManager, and secret
        // upgrades replace it entirely with their own factor.
        double costReductionMulti = canReduceCost ? CostReductionManager.costReductionArray[currencyType] : 1;
        if (isSecret)
        {
            costReductionMulti = SetCollectionCalc.IsSetBonusActive(3) ? 0.5 : 1; // Jewelry Box
            double bonus = PlayerDataManager.GetAttribute(AttributeIndex.NG_SECRET_COST_REDUCTION); // Queen Blessing
            // A bonus of 50 divides the price by 1.5; together with the active set bonus the
            // factor becomes 0.5 / 1.5 ≈ 0.333.
            costReductionMulti *= 1.0 / (1.0d + bonus / 100.0);
        }
        // A = 1 + (A - 1) * (1 + 0.25 * ngp^2)
        double actualCostIncrease = costIncrease;
        if (ngp > 0)
        {
            double actualCostIncrease1 = costIncrease - 1;
            // Only the growth above 1 is scaled. For example, costIncrease 1.2 at ngp 2 gives 1 +
            // 0.2 * (1 + 0.25 * 4) = 1.4.
            actualCostIncrease = 1 + actualCostIncrease1 * (1 + 0.25 * ngp2);
        }
        // Example: baseCost 100, factor 1.4, level 3 and no reduction give 100 * 2.744 = 274.4.
        // This is rounded to 274 as a double and then converted to BigInteger.
        return new(Math.Round(baseCost * Math.Pow(actualCostIncrease, currentLevel) * costReductionMulti));
    }
    public bool CanUpgrade(long currentLevel, long[] upgradeLevels)
    {
        // A maxLevel of -1 is treated as a cap of 10^18. A requiredIndex of -1 means no
        // prerequisite; otherwise that upgrade must have at least one level.
        long actualMaxLevel = maxLevel == -1 ? 1_000_000_000_000_000_000L : maxLevel;
        return currentLevel < actualMaxLevel && (requiredIndex == -1 || upgradeLevels[requiredIndex] > 0);
    }
    /// <summary>
    /// Type 1 and type 0 have their own prefixes, and any other type gets the UpgM_ prefix,
    /// matching GetDescription.
    /// </summary>
    public string GetTitleKey(int shopType)
    {
        if (shopType == 1) { return "UpgS_Name" + upgradeIndex; }
        if (shopType == 0) { return "Upg_Name" + upgradeIndex; }
        return "UpgM_Name" + upgradeIndex;
    }
    public string GetDescription(long currentLevel, long[] upgradeLevels, int shopType)
    {
        // logicalLevel keeps the real level for entries that must show level 0 distinctly.
        // currentLevel is raised to at least 1 so the preview isn't the 0 that ComputeVal returns
        // below level 1.
        long logicalLevel = currentLevel;
        if (currentLevel <= 0) { currentLevel = 1; } // Omg bad.
        string key;
        if (shopType == 1) { key = "UpgS_"; }
        else if (shopType == 0) { key = "Upg_"; }
        else { key = "UpgM_"; }
        string desc = (string)TranslationServer.Translate(key + upgradeIndex);
        // -1 marks an upgrade without modifiers; the cases below may overwrite it.
        double number = maybeAttributes.Length > 0 ? maybeAttributes[0].ComputeVal(currentLevel) : -1;
        if (shopType == 0)
        {
            if (upgradeIndex == 16) { number = DartCalc.FlightsOfFancy(currentLevel); }
            else if (upgradeIndex == 13) { number = DartCalc.YeOldeShoppeCalc(currentLevel, upgradeLevels); }
            else if (upgradeIndex == 17) { number = 25 / PlayerDataManager.GetAttribute(AttributeIndex.DARTS_AUTOTHROW_SPEED); }
            else if (upgradeIndex == 12 || upgradeIndex == 93 || upgradeIndex == 132 || upgradeIndex == 175 || upgradeIndex == 231)
            {
                // Turns a percentage bonus into the fraction it removes; 25 gives 1 - 1/1.25 =
                // 0.2, shown as 20%.
                number = 1 - 1.0d / (1.0d + number / 100.0d);
            }
            else if (upgradeIndex == 28) // Backdoor glitch
            {
                // Fills $1 with the magic rank times the modifier value, while $0 still shows the
                // per-rank value.
                double portionPer = PlayerDataManager.GetMagicRank() * number;
                desc = desc.Replace("$1%", NumberFormat.TwoDecimalsMax(100 * portionPer) + "%");
            }
            else if (upgradeIndex == 80)
            {
                double gold = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_ACCOUNTANT_REWARDS);
                double xpSpeed = PlayerDataManager.GetAttribute(AttributeIndex.SCRATCH_ACCOUNTANT_SPEED);
                if (PlayerDataManager.HasGotJackpot(1)) // Crit Manager
                {
                    gold *= 1.10;
                    xpSpeed *= 1.20;
                }
                // Shows 30 divided by the speed, so a speed of 1.5 gives 20. The jackpot boosts
                // change only these local values.
                desc = desc.Replace("$1", NumberFormat.TwoDecimalsMax(30 / xpSpeed));
                number = gold;
            }
            else if (upgradeIndex == 44) { number = GameTicketA.GetPrizeVal(logicalLevel); }
            else if (upgradeIndex == 74) { number = GameTicketD.GetPrizeVal(logicalLevel); }
            else if (upgradeIndex == 45)
            {
                // Level 0 returns early with "None" and skips the final MUL shift and formatting.
                // Otherwise the multiplier is read one level below the raised level.
                if (logicalLevel == 0) { return desc.Replace("$0x", "None"); }
                number = GameTicketA.GetMultiVal(currentLevel - 1);
            }
            else if (upgradeIndex == 46 || upgradeIndex == 75 || upgradeIndex == 79) { number = currentLevel * 0.05; }
            else if (upgradeIndex == 47) { number = (GameTicketA.GetMultiChance(currentLevel) - GameTicketA.GetMultiChance(0)) / GameTicketA.GetMultiChance(0); }
            else if (upgradeIndex == 51) { number = GameTicketB.GetPrizeVal(currentLevel); }
            else if (upgradeIndex >= 53 && upgradeIndex <= 57)
            {
                number = GameTicketB.GetBlockChance(currentLevel);
            }
            else if (upgradeIndex >= 63 && upgradeIndex <= 68)
            {
                // Passes the row as upgradeIndex minus 63, so indices 63 to 68 map to rows 0 to 5.
                number = GameTicketC.GemChanceForRow(upgradeIndex - 63, currentLevel);
            }
            else if (upgradeIndex == 70) { number = currentLevel; }
            else if (upgradeIndex == 78) { return desc.Replace("$0", Utils.GetRomanNumeral(logicalLevel + 1)); }
            else if (upgradeIndex == 84)
            {
                double totalTicketLevel = AbbacusUiManager.GetTotalTicketLevel();
                number = 1 + 0.01 * totalTicketLevel;
            }
            else if (upgradeIndex == 115) { number = currentLevel * 0.01; }
            else if (upgradeIndex == 131)
            {
                number = Mathf.RoundToInt(PlayerDataManager.GetAttribute(AttributeIndex.PACHI_PORTAL_MOVE));
                // At level 0 the shown move count is one higher than the current attribute.
                if (logicalLevel == 0) { number += 1; }
            }
            else if (upgradeIndex == 128) { number = PachinkoPinManager._CalcBallGenMuli(); }
            else if (upgradeIndex == 144) { number += 0.5; }
            else if (upgradeIndex == 169) { number = currentLevel; }
            else if ((upgradeIndex == 214) || (upgradeIndex == 215) || (upgradeIndex == 216) || (upgradeIndex == 217) || (upgradeIndex == 218)) // Ufo Kit, Xibit Kit, Queen Kit, Master Kit, Super Kit
            {
                // Multiplies the per-item value by the owned count; 20 items at 0.01 put 20% into
                // $1.
                double value = GachaOwnedIems.TotalCount * number;
                desc = desc.Replace("$1%", NumberFormat.TwoDecimalsMax(value * 100) + "%");
            }
        }
        else if (shopType == 1)
        {
            if (upgradeIndex == 3 || upgradeIndex == 7 || upgradeIndex == 19 || upgradeIndex == 11 || upgradeIndex == 15)
            {
                // Uses the same percentage-to-fraction conversion as the type 0 list, applied to
                // shop type 1 indices.
                number = 1 - 1.0d / (1.0d + number / 100.0d);
            }
        }
        // A MUL first modifier is shown as a total factor, so 0.25 becomes 1.25 (125%). This runs
        // after the special cases, so a value they set is shifted too.
        if (maybeAttributes.Length > 0 && maybeAttributes[0].comboType == AttributeCombinationType.MUL) { number += 1; }
        return desc.Replace("$0%", NumberFormat.TwoDecimalsMax(100 * number) + "%").Replace("$0", NumberFormat.TwoDecimalsMax(number));
    }
}
