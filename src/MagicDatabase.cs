/// <summary>
/// Lists nine upgrades as one static array of UpgradeContainer entries built by its field
/// initializer. Each entry carries an id, a name, a text with a $0 placeholder, a run of numeric
/// settings and the AttributeModifier values it applies.
/// </summary>
public class MagicDatabase
{
    /// <summary>
    /// The first argument runs from 0 to 8 in step with each entry's position, and the fifth
    /// argument is -1 for every entry. Modifier keys line up with other tables: 3 also backs the
    /// Dart Gold items in ItemDatabase, and 9 backs the Rattling Gun speed items. Where a
    /// modifier's third argument is 2 (entries 4, 5 and 8), it also takes a fifth number. Entries 1
    /// and 6 pass a fifth number with a 1 there. Entry 2 raises keys 22–25 together by the same
    /// 0.3.
    /// </summary>
    public static UpgradeContainer[] upgradeDatabase = new UpgradeContainer[]
    {
        new UpgradeContainer(0, "Fire Darts", "Your darts have a 1 in 40 chance of being imbued with FIRE! When hitting the board, they give +$0 exp for Magic Mousey",
            1, -1, 1, 2, 100, false, -1, false, new AttributeModifier[1] {new AttributeModifier(18, 0, 1, 1)}),
        new UpgradeContainer(1, "Golden Darts", "Your darts have a 1 in 60 chance of being imbued with GOLD! When hitting the board, they give $0x more gold!",
            10, -1, 10, 1.3, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(19, 0, 1, 10, 10)}),
        new UpgradeContainer(2, "Sparkie Chapter", "All darts have a $0x higher chance of being imbued!",
            30, -1, 100, 1.24, -1, false, -1, false, new AttributeModifier[4] {new AttributeModifier(22, 1, 1, 0.3), new AttributeModifier(23, 1, 1, 0.3), new AttributeModifier(24, 1, 1, 0.3), new AttributeModifier(25, 1, 1, 0.3)}),
        new UpgradeContainer(3, "Alchemic Chapter", "All gold gain is multiplied by $0",
            50, -1, 2500, 1.18, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(3, 1, 1, 0.25)}),
        new UpgradeContainer(4, "Frictionless Gears", "Your gattling rat shoots $0x faster",
            25, -1, 15000, 1.12, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(9, 1, 2, 0.6, 15)}), 

        new UpgradeContainer(5, "Mousey Synergy", "Your gattling rat's darts can now also be imbued by magic! It's rare though, at $0% of the normal chance.",
            1, -1, 150, 1.08, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(26, 0, 2, 0.8, 10)}), 
        new UpgradeContainer(6, "Arcane Darts", "Your darts have a 1 in 50 chance of being imbued with ARCANE! When hitting the Shadow Realm Skeleton, they deal $0 more damage",
            30, -1, 50000, 1.13, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(20, 0, 1, 10, 20)}),
        new UpgradeContainer(7, "Poison Darts", "Your darts have a 1 in 40 chance of being imbued with POISON! When hitting the Skeleton, they apply $0 stack(s) of Poison. Each stack boosts all damage by +1%.",
            1, -1, 2000, 1.1, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(21, 0, 1, 1)}),

        new UpgradeContainer(8, "Universal Slayer", "Your gold gain multi from slaying Shadow Ream bosses now applies to ALL rooms, but only $0% of it does",
            100, -1, 100000, 1.15, -1, false, -1, false, new AttributeModifier[1] {new AttributeModifier(27, 0, 2, 1, 9)}),
    };
}
