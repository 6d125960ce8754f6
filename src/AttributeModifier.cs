/*
 * Describes one effect on one attribute. ComputeVal turns a level into a number using the scaling
 * formula picked by scaleType. ApplyAllAttributes folds a list of these effects into two
 * caller-owned arrays indexed by attribute: additive effects go into a running sum, multiplicative
 * ones into a running factor. Both arrays must be long enough to cover every attributeIndex used.
 */
using Godot;
using System;

public class AttributeModifier
{
    public int attributeIndex;
    public int comboType;
    public int scaleType;
    public double val1;
    public double val2;
    public AttributeModifier(int attributeIndex, int comboType, int scaleType, double val1, double val2 = 0)
    {
        this.attributeIndex = attributeIndex;
        this.comboType = comboType;
        this.scaleType = scaleType;
        this.val1 = val1;
        this.val2 = val2;
    }
    internal double ComputeVal(long currentLevel)
    {
        // Level zero or below always yields 0, so an unowned item or upgrade contributes nothing.
        if (currentLevel <= 0)
        {
            return 0;
        }
        if (scaleType == AttributeScalingType.STATIC) { return val1; }
        if (scaleType == AttributeScalingType.LINEAR) { return val1 * currentLevel + val2; }
        // Hyperbolic values approach val1 as the level grows, and a val2 below 1 is raised to 1.
        // For example, val1 10, val2 0 and level 1 give 10 * 1 / 2 = 5.
        if (scaleType == AttributeScalingType.HYPERBOLIC) { double actualB = System.Math.Max(1, val2); return val1 * currentLevel / (currentLevel + actualB); }
        // Any unmatched scaleType falls through to exponential growth; for example, val1 2 at
        // level 3 gives 8.
        return Math.Pow(val1, currentLevel);
    }

    internal static void ApplyAllAttributes(long currentLevel, AttributeModifier[] maybeAttributes, double[] attributeVals, double[] attributeMuls)
    {
        for (int i = 0; i < maybeAttributes.Length; i++)
        {
            if (maybeAttributes[i].comboType == AttributeCombinationType.MUL)
            {
                // A multiplicative value of 0.2 scales the factor by 1.2; at level 0 the factor is
                // multiplied by 1 and stays unchanged.
                attributeMuls[maybeAttributes[i].attributeIndex] *= 1 + maybeAttributes[i].ComputeVal(currentLevel);
            }
            else
            {
                attributeVals[maybeAttributes[i].attributeIndex] += maybeAttributes[i].ComputeVal(currentLevel);
            };
        }
    }
}
