/*
 * Holds a static table of 40 entries, each an array of AttributeModifier objects built from five
 * numeric arguments. Thirty-eight entries hold one modifier; the entry at index 35 holds four and
 * the one at index 36 holds two. The class has no methods, so callers reach an entry by indexing
 * zenithList directly, with valid indices 0 through 39. Across the table the second argument is
 * always 0 or 1, the third always 1 and the fifth always 0, while the fourth varies and includes
 * fractions such as 0.20, 0.5 and 0.05. No first argument appears twice.
 */
using Godot;

/// <summary>
/// Entries are identified only by their position, so inserting, removing or reordering an entry
/// shifts the index of every later one and changes which modifiers a caller gets for a given index.
/// The field is public, static and not readonly, so code anywhere can replace the whole table or
/// any inner array. The outer array's Length gives the entry count without hardcoding 40.
/// </summary>
public class ZenithDatabase {

    // Define a 2D array
    public static AttributeModifier[][] zenithList = new AttributeModifier[][] {
        new AttributeModifier[] {
            new AttributeModifier(11, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(8, 0, 1, 2, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(9, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(17, 1, 1, 4, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(18, 1, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(48, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(67, 1, 1, 99, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(116, 1, 1, 49, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(117, 1, 1, 49, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(71, 1, 1, 49, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(118, 1, 1, 9, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(119, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(82, 1, 1, 49, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(80, 1, 1, 4, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(120, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(1, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(29, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(62, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(77, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(53, 1, 1, 24, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(121, 0, 1, 100, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(122, 0, 1, 100, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(4, 1, 1, 9, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(46, 0, 1, 2, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(42, 1, 1, 0.20, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(75, 0, 1, 1000, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(69, 0, 1, 100, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(70, 0, 1, 100, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(99, 0, 1, 0.05, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(108, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(3, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(30, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(63, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(78, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(54, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(22, 1, 1, 0.5, 0), 
            new AttributeModifier(23, 1, 1, 0.5, 0), 
            new AttributeModifier(24, 1, 1, 0.5, 0), 
            new AttributeModifier(25, 1, 1, 0.5, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(35, 0, 1, 1, 0), 
            new AttributeModifier(39, 0, 1, 1, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(66, 1, 1, 9, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(84, 1, 1, 9, 0)
        },
        new AttributeModifier[] {
            new AttributeModifier(55, 0, 1, 1, 0)
        },
    };
}
