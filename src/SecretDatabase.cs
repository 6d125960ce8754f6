/// <summary>
/// Lists twenty upgrades as one static array of UpgradeContainer entries created by its field
/// initializer. The fifth constructor argument groups them into five blocks of four, numbered 0 to
/// 4. Within each block, the fourth entry lowers prices in one shop through one of keys 93 to 97,
/// each with the same (0, 2, 9900, 5000) modifier settings. Every entry passes 0 as the fourth
/// argument and true as the eleventh, where MagicDatabase passes a varying fourth argument and
/// false as the eleventh.
/// </summary>
public class SecretDatabase
{
    /// <summary>
    /// Ids run from 0 to 19, matching each entry's position. Several keys are shared with
    /// ItemDatabase: 55 for Gacha Token generation, 59 for passive gacha bonuses and 108 for
    /// Gumballs. The five-key sets 3/30/54/63/78 (Richer) and 1/29/53/62/77 (Secretsies) are shared
    /// too, listed here in a different order. Baller raises keys 68, 69 and 70 by 1 each, the same
    /// keys the Start with more Balls items use.
    /// </summary>
    public static UpgradeContainer[] upgradeDatabase = new UpgradeContainer[]
    {
        new UpgradeContainer(0, "Magiciano", "Fire Darts give $0 more EXP",
            0, 0, 15, 1.4, 50, false, -1, true, new AttributeModifier[1] {new AttributeModifier(18, 0, 1, 1)}),
        new UpgradeContainer(1, "Rattlio", "Rattling Gunner shoots +$0% faster",
            0, 0, 30, 1.3, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(9, 0, 1, 0.1)}),
        new UpgradeContainer(2, "Toadeo", "Accountant Toad generates $0% more of your Wins",
            0, 0, 25, 1.6, 20, false, -1, true, new AttributeModifier[1] {new AttributeModifier(45, 0, 1, 0.01)}),
        new UpgradeContainer(3, "Salario", "All Dart Upgrades in the Gold Shop are $0% cheaper",
            0, 0, 100, 1.35, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(93, 0, 2, 9900, 5000)}),

        new UpgradeContainer(4, "Ribbicus", "All tickets gain $0x more Abbacus EXP",
            0, 1, 10, 1.65, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(48, 1, 1, 0.05)}),
        new UpgradeContainer(5, "Croacktant", "Accountant Toad has $0% chance to make 10x money",
            0, 1, 15, 1.4, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(98, 0, 1, 0.01)}),
        new UpgradeContainer(6, "Ballog", "$0x more Balls generated in Pachi",
            0, 1, 10, 1.35, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(67, 1, 1, 0.05)}),
        new UpgradeContainer(7, "Hopsale", "All Lotto Upgrades in the Money Shop are $0% cheaper",
            0, 1, 100, 1.4, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(94, 0, 2, 9900, 5000)}),

        new UpgradeContainer(8, "Baller", "Start with +$0 more balls in all Dice games",
            0, 2, 10, 1.9, 100, false, -1, true, new AttributeModifier[3] {new AttributeModifier(68, 0, 1, 1), new AttributeModifier(69, 0, 1, 1), new AttributeModifier(70, 0, 1, 1)}),
        new UpgradeContainer(9, "Richer", "Earn $0x more currency in ALL rooms",
            0, 2, 15, 1.8, 100, false, -1, true, new AttributeModifier[5] {new AttributeModifier(3, 1, 1, 0.02), new AttributeModifier(30, 1, 1, 0.02), new AttributeModifier(63, 1, 1, 0.02), new AttributeModifier(78, 1, 1, 0.02), new AttributeModifier(54, 1, 1, 0.02)}),
        new UpgradeContainer(10, "Griller", "Boost Sushi Fuel generation by $0x",
            0, 2, 15, 1.6, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(82, 1, 1, 0.05)}),
        new UpgradeContainer(11, "Spender", "All Pachi Upgrades in the Ticket Shop are $0% cheaper",
            0, 2, 30, 1.5, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(95, 0, 2, 9900, 5000)}),

        new UpgradeContainer(12, "Da Shake", "+$0% chance for a free use when using any Sushi Shaker",
            0, 3, 10, 3, 10, false, -1, true, new AttributeModifier[1] {new AttributeModifier(99, 0, 1, 0.01)}),
        new UpgradeContainer(13, "Da Perfo", "Boost your Perfecto Chance for all sushi by $0x",
            0, 3, 10, 1.3, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(100, 0, 1, 0.02)}),
        new UpgradeContainer(14, "Da Token", "Speed up Gacha Token generation by +$0%",
            0, 3, 20, 1.2, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(55, 0, 1, 0.05)}),
        new UpgradeContainer(15, "Da Price", "All Sushi Upgrades in the Ribbon Shop are $0% cheaper",
            0, 3, 50, 1.5, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(96, 0, 2, 9900, 5000)}),

        new UpgradeContainer(16, "Gummsies", "All Gumballs give $0x higher bonuses",
            0, 4, 15, 1.7, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(108, 0, 1, 0.01)}),
        new UpgradeContainer(17, "Passivies", "All Passive Gacha items give $0x higher bonuses",
            0, 4, 25, 2.2, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(59, 0, 1, 0.01)}),
        new UpgradeContainer(18, "Secretsies", "Earn $0x more currency for ALL Secret shops!",
            0, 4, 10, 1.5, 100, false, -1, true, new AttributeModifier[5] {new AttributeModifier(1, 1, 1, 0.05), new AttributeModifier(29, 1, 1, 0.05), new AttributeModifier(62, 1, 1, 0.05), new AttributeModifier(77, 1, 1, 0.05), new AttributeModifier(53, 1, 1, 0.05)}),
        new UpgradeContainer(19, "Salesies", "All Gacha Upgrades in the Stuffing Shop are $0% cheaper",
            0, 4, 50, 1.4, 100, false, -1, true, new AttributeModifier[1] {new AttributeModifier(97, 0, 2, 9900, 5000)}),

    };
}
