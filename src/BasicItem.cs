/*
 * Holds a sushi item's modifiers, forwards attribute application to AttributeModifier, and builds
 * the item's localized description from a translation key formed from its index.
 */
using System;
using Godot;

public class BasicItem
{
    public string desc;
    public AttributeModifier[] maybeAttributes;
    public BasicItem(string desc, params AttributeModifier[] maybeAttributes)
    {
        this.desc = desc;
        this.maybeAttributes = maybeAttributes;
    }

    public void applyAttributes(long currentLevel, double[] attributeVals, double[] attributeMuls)
    {
        AttributeModifier.ApplyAllAttributes(currentLevel, maybeAttributes, attributeVals, attributeMuls);
    }

    /// <summary>
    /// Previews the first modifier at level 1. With no modifiers the number is -1, and a MUL value
    /// of 0.5 is shown as 1.5, or 150%.
    /// </summary>
    public string GetDescription(int index)
    {
        long currentLevel = 1;
        string desc = (string)TranslationServer.Translate("Sushi_" + index);
        double number = maybeAttributes.Length > 0 ? maybeAttributes[0].ComputeVal(currentLevel) : -1;
        if (maybeAttributes.Length > 0 && maybeAttributes[0].comboType == AttributeCombinationType.MUL) {number += 1;}
        if (index == 19) {number = 3;} // special case because I didn't like the idea of writing a special attribute type for milk.
        // "$0%" must be replaced before "$0"; the other order would turn "$0%" into the plain
        // number followed by a stray "%".
        return desc.Replace("$0%", NumberFormat.TwoDecimalsMax(100 * number) + "%").Replace("$0", NumberFormat.TwoDecimalsMax(number));
    }
}
