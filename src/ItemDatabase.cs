/// <summary>
/// Defines the fixed list of gacha item effects as one static array filled by its field
/// initializer, so every entry exists before the array is first read. Each GachaItemEffect pairs a
/// text holding a $0 placeholder, the number shown there, and the AttributeModifier values that
/// carry the effect, each keyed by its first number. Entries 0–38 pass false as the second argument
/// and 39–80 pass true, and the later block mostly repeats the earlier texts at smaller amounts.
/// Entries 37, 38 and 76–80 hold five modifiers sharing one amount behind a single shown value,
/// such as keys 88–92 for the ALL Upgrade cost items.
/// </summary>
public class ItemDatabase
{
    /// <summary>
    /// Each entry's first argument equals its index, from 0 to 80, so adding or moving entries must
    /// keep the two equal. The number after the text is what $0 shows, and it agrees with the
    /// modifier amount. For $0x texts it is one plus the amount (entry 14: 1.77 = 1 + 0.77), and
    /// the modifier's second argument is 1. For % texts it is the amount times 100 (entry 3: 40 =
    /// 0.4 × 100), with a second argument of 0. Ball counts match directly (entry 27: 5 and 5).
    /// </summary>
    public static GachaItemEffect[] itemList = new GachaItemEffect[]
    {
        new GachaItemEffect(0, false, "Boosts Dart Gold gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(3, 1, 1, 0.5)}),
        new GachaItemEffect(1, false, "Boosts Dart Gold gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(3, 1, 1, 1)}),
        new GachaItemEffect(2, false, "Boosts Dart Damage by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(4, 1, 1, 0.5)}),
        new GachaItemEffect(3, false, "Increases Rattling Gun speed by $0%", 40, new AttributeModifier[1] {new AttributeModifier(9, 0, 1, 0.4)}),
        new GachaItemEffect(4, false, "Increases Dart Auto Throw speed by $0%", 30, new AttributeModifier[1] {new AttributeModifier(8, 0, 1, 0.3)}),
        new GachaItemEffect(5, false, "Increases Shadow Realm Duration by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(12, 1, 1, 0.5)}),
        new GachaItemEffect(6, false, "Reduces all Dart Upgrade costs by $0% per minute", 2, new AttributeModifier[1] {new AttributeModifier(88, 0, 1, 0.02)}),

        new GachaItemEffect(7, false, "Boosts Dart Platinum gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(1, 1, 1, 1)}),

        new GachaItemEffect(8, false, "Boosts Lotto Money gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(30, 1, 1, 0.5)}),
        new GachaItemEffect(9, false, "Boosts Lotto Money gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(30, 1, 1, 1)}),
        new GachaItemEffect(10, false, "Increases Frog Accountant generation by $0%", 5, new AttributeModifier[1] {new AttributeModifier(45, 0, 1, 0.05)}),
        new GachaItemEffect(11, false, "Increases Frog Accountant speed by $0%", 20, new AttributeModifier[1] {new AttributeModifier(46, 0, 1, 0.2)}),
        new GachaItemEffect(12, false, "Boosts Lotto Ticket EXP gain by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(48, 1, 1, 0.5)}),
        new GachaItemEffect(13, false, "Reduces all Lotto Upgrade costs by $0% per minute", 2, new AttributeModifier[1] {new AttributeModifier(89, 0, 1, 0.02)}),
        new GachaItemEffect(14, false, "Boosts Lotto Jackpot odds by $0x", 1.77, new AttributeModifier[1] {new AttributeModifier(47, 1, 1, 0.77)}),

        new GachaItemEffect(15, false, "Boosts Gacha Stuffing gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(54, 1, 1, 0.5)}),
        new GachaItemEffect(16, false, "Boosts Gacha Stuffing gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(54, 1, 1, 1)}),
        new GachaItemEffect(17, false, "Increases Gacha Token generation by $0%", 100, new AttributeModifier[1] {new AttributeModifier(55, 0, 1, 1)}),
        new GachaItemEffect(18, false, "Boosts the chance of rare Gacha rewards by $0x", 1.1, new AttributeModifier[1] {new AttributeModifier(56, 1, 1, 0.1)}),
        new GachaItemEffect(19, false, "Boosts Gacha Cotton gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(53, 1, 1, 1)}),
        new GachaItemEffect(20, false, "All passive gacha give +$0% higher bonuses", 5, new AttributeModifier[1] {new AttributeModifier(59, 0, 1, 0.05)}),
        new GachaItemEffect(21, false, "All passive gacha give +$0% higher bonuses", 10, new AttributeModifier[1] {new AttributeModifier(59, 0, 1, 0.1)}),
        new GachaItemEffect(22, false, "Reduces all Gacha Upgrade costs by $0% per minute", 2, new AttributeModifier[1] {new AttributeModifier(90, 0, 1, 0.02)}),
        new GachaItemEffect(23, false, "Boosts the bonus of all Gumballs by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(108, 1, 1, 0.5)}),

        new GachaItemEffect(24, false, "Boosts Pachi Tickets gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(63, 1, 1, 0.5)}),
        new GachaItemEffect(25, false, "Boosts Pachi Tickets gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(63, 1, 1, 1)}),
        new GachaItemEffect(26, false, "Boosts Pachi Ball generation by $0x", 1.75, new AttributeModifier[1] {new AttributeModifier(66, 1, 1, 0.75)}),
        new GachaItemEffect(27, false, "Start with +$0 more Balls in Frozen Fury", 5, new AttributeModifier[1] {new AttributeModifier(69, 0, 1, 5)}),
        new GachaItemEffect(28, false, "Start with +$0 more Balls in Eternal Flame", 5, new AttributeModifier[1] {new AttributeModifier(68, 0, 1, 5)}),
        new GachaItemEffect(29, false, "Start with +$0 more Balls in Emerald Mines", 5, new AttributeModifier[1] {new AttributeModifier(70, 0, 1, 5)}),
        new GachaItemEffect(30, false, "Reduces all Pachi Upgrade costs by $0% per minute", 2, new AttributeModifier[1] {new AttributeModifier(91, 0, 1, 0.02)}),
        new GachaItemEffect(31, false, "Boosts Pachi Peg EXP gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(71, 1, 1, 1)}),

        new GachaItemEffect(32, false, "Boosts Sushi Ribbons gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(78, 1, 1, 0.5)}),
        new GachaItemEffect(33, false, "Boosts Sushi Ribbons gained by $0x", 2, new AttributeModifier[1] {new AttributeModifier(78, 1, 1, 1)}),
        new GachaItemEffect(34, false, "Reduces the time between Wheel Spins by $0%", 20, new AttributeModifier[1] {new AttributeModifier(79, 0, 1, 0.2)}),
        new GachaItemEffect(35, false, "Reduces all Sushi Upgrade costs by $0% per minute", 2, new AttributeModifier[1] {new AttributeModifier(92, 0, 1, 0.02)}),
        new GachaItemEffect(36, false, "Boosts Sushi EXP gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(80, 1, 1, 0.5)}),
        new GachaItemEffect(37, false, "Boosts all Secret Shop currency gained by $0x", 1.5, new AttributeModifier[5] {new AttributeModifier(1, 1, 1, 0.5), new AttributeModifier(29, 1, 1, 0.5), new AttributeModifier(53, 1, 1, 0.5), new AttributeModifier(62, 1, 1, 0.5), new AttributeModifier(77, 1, 1, 0.5)}),
        new GachaItemEffect(38, false, "Boosts currency gained from ALL rooms by $0x", 1.3, new AttributeModifier[5] {new AttributeModifier(3, 1, 1, 0.3), new AttributeModifier(30, 1, 1, 0.3), new AttributeModifier(54, 1, 1, 0.3), new AttributeModifier(63, 1, 1, 0.3), new AttributeModifier(78, 1, 1, 0.3)}),
        
        new GachaItemEffect(39, true, "Boosts Dart Gold gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(3, 1, 1, 0.25)}),
        new GachaItemEffect(40, true, "Boosts Dart Gold gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(3, 1, 1, 0.5)}),
        new GachaItemEffect(41, true, "Boosts Dart Damage by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(4, 1, 1, 0.25)}),
        new GachaItemEffect(42, true, "Increases Rattling Gun speed by $0%", 20, new AttributeModifier[1] {new AttributeModifier(9, 0, 1, 0.2)}),
        new GachaItemEffect(43, true, "Increases Dart Auto Throw speed by $0%", 15, new AttributeModifier[1] {new AttributeModifier(8, 0, 1, 0.15)}),
        new GachaItemEffect(44, true, "Increases Shadow Realm Duration by $0x", 1.1, new AttributeModifier[1] {new AttributeModifier(12, 1, 1, 0.1)}),
        new GachaItemEffect(45, true, "Reduces all Dart Upgrade costs by $0% per minute", 1, new AttributeModifier[1] {new AttributeModifier(88, 0, 1, 0.01)}),

        new GachaItemEffect(46, true, "Boosts Dart Platinum gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(1, 1, 1, 0.5)}),

        new GachaItemEffect(47, true, "Boosts Lotto Money gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(30, 1, 1, 0.25)}),
        new GachaItemEffect(48, true, "Boosts Lotto Money gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(30, 1, 1, 0.5)}),
        new GachaItemEffect(49, true, "Increases Frog Accountant generation by $0%", 2, new AttributeModifier[1] {new AttributeModifier(45, 0, 1, 0.02)}),
        new GachaItemEffect(50, true, "Increases Frog Accountant speed by $0%", 10, new AttributeModifier[1] {new AttributeModifier(46, 0, 1, 0.1)}),
        new GachaItemEffect(51, true, "Boosts Lotto Ticket EXP gain by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(48, 1, 1, 0.25)}),
        new GachaItemEffect(52, true, "Reduces all Lotto Upgrade costs by $0% per minute", 1, new AttributeModifier[1] {new AttributeModifier(89, 0, 1, 0.01)}),
        new GachaItemEffect(53, true, "Boosts Lotto Jackpot odds by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(47, 1, 1, 0.5)}),

        new GachaItemEffect(54, true, "Boosts Gacha Stuffing gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(54, 1, 1, 0.25)}),
        new GachaItemEffect(55, true, "Boosts Gacha Stuffing gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(54, 1, 1, 0.5)}),
        new GachaItemEffect(56, true, "Increases Gacha Token generation by $0%", 50, new AttributeModifier[1] {new AttributeModifier(55, 0, 1, 0.5)}),
        new GachaItemEffect(57, true, "Boosts the chance of rare Gacha rewards by $0x", 1.02, new AttributeModifier[1] {new AttributeModifier(56, 1, 1, 0.02)}),
        new GachaItemEffect(58, true, "Boosts Gacha Cotton gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(53, 1, 1, 0.5)}),
        new GachaItemEffect(59, true, "All pedestal gacha items give +$0% higher bonuses", 5, new AttributeModifier[1] {new AttributeModifier(58, 0, 1, 0.05)}),
        new GachaItemEffect(60, true, "All pedestal gacha items give +$0% higher bonuses", 10, new AttributeModifier[1] {new AttributeModifier(58, 0, 1, 0.1)}),
        new GachaItemEffect(61, true, "Reduces all Gacha Upgrade costs by $0% per minute", 1, new AttributeModifier[1] {new AttributeModifier(90, 0, 1, 0.01)}),
        new GachaItemEffect(62, true, "Boosts the bonus of all Gumballs by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(108, 1, 1, 0.25)}),

        new GachaItemEffect(63, true, "Boosts Pachi Tickets gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(63, 1, 1, 0.25)}),
        new GachaItemEffect(64, true, "Boosts Pachi Tickets gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(63, 1, 1, 0.5)}),
        new GachaItemEffect(65, true, "Boosts Pachi Ball generation by $0x", 1.3, new AttributeModifier[1] {new AttributeModifier(66, 1, 1, 0.3)}),
        new GachaItemEffect(66, true, "Start with +$0 more Balls in Frozen Fury", 3, new AttributeModifier[1] {new AttributeModifier(69, 0, 1, 3)}),
        new GachaItemEffect(67, true, "Start with +$0 more Balls in Eternal Flame", 3, new AttributeModifier[1] {new AttributeModifier(68, 0, 1, 3)}),
        new GachaItemEffect(68, true, "Start with +$0 more Balls in Emerald Mines", 3, new AttributeModifier[1] {new AttributeModifier(70, 0, 1, 3)}),
        new GachaItemEffect(69, true, "Reduces all Pachi Upgrade costs by $0% per minute", 1, new AttributeModifier[1] {new AttributeModifier(91, 0, 1, 0.01)}),
        new GachaItemEffect(70, true, "Boosts Pachi Peg EXP gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(71, 1, 1, 0.5)}),

        new GachaItemEffect(71, true, "Boosts Sushi Ribbons gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(78, 1, 1, 0.25)}),
        new GachaItemEffect(72, true, "Boosts Sushi Ribbons gained by $0x", 1.5, new AttributeModifier[1] {new AttributeModifier(78, 1, 1, 0.5)}),
        new GachaItemEffect(73, true, "Reduces the time between Wheel Spins by $0%", 5, new AttributeModifier[1] {new AttributeModifier(79, 0, 1, 0.05)}),
        new GachaItemEffect(74, true, "Reduces all Sushi Upgrade costs by $0% per minute", 1, new AttributeModifier[1] {new AttributeModifier(92, 0, 1, 0.01)}),
        new GachaItemEffect(75, true, "Boosts Sushi EXP gained by $0x", 1.25, new AttributeModifier[1] {new AttributeModifier(80, 1, 1, 0.25)}),
        new GachaItemEffect(76, true, "Boosts all Secret Shop currency gained by $0x", 1.25, new AttributeModifier[5] {new AttributeModifier(1, 1, 1, 0.25), new AttributeModifier(29, 1, 1, 0.25), new AttributeModifier(53, 1, 1, 0.25), new AttributeModifier(62, 1, 1, 0.25), new AttributeModifier(77, 1, 1, 0.25)}),
        new GachaItemEffect(77, true, "Boosts currency gained from ALL rooms by $0x", 1.15, new AttributeModifier[5] {new AttributeModifier(3, 1, 1, 0.15), new AttributeModifier(30, 1, 1, 0.15), new AttributeModifier(54, 1, 1, 0.15), new AttributeModifier(63, 1, 1, 0.15), new AttributeModifier(78, 1, 1, 0.15)}),
        
        new GachaItemEffect(78, true, "Reduces ALL Upgrade costs by $0% per minute", 1, new AttributeModifier[5] {new AttributeModifier(88, 0, 1, 0.01), new AttributeModifier(89, 0, 1, 0.01), new AttributeModifier(90, 0, 1, 0.01), new AttributeModifier(91, 0, 1, 0.01), new AttributeModifier(92, 0, 1, 0.01)}),
        new GachaItemEffect(79, true, "Reduces ALL Upgrade costs by $0% per minute", 2, new AttributeModifier[5] {new AttributeModifier(88, 0, 1, 0.02), new AttributeModifier(89, 0, 1, 0.02), new AttributeModifier(90, 0, 1, 0.02), new AttributeModifier(91, 0, 1, 0.02), new AttributeModifier(92, 0, 1, 0.02)}),

        new GachaItemEffect(80, true, "Boosts currency gained from ALL rooms by $0x", 2, new AttributeModifier[5] {new AttributeModifier(3, 1, 1, 1), new AttributeModifier(30, 1, 1, 1), new AttributeModifier(54, 1, 1, 1), new AttributeModifier(63, 1, 1, 1), new AttributeModifier(78, 1, 1, 1)}),

    };
}
