/*
 * Stores one item effect's attribute modifiers. It applies them to attribute totals scaled by
 * power and builds the translated description text.
 */
using System;
using Godot;

public class GachaItemEffect
{
    public int index;
    public bool isPassive;
    public double descMod;
    public AttributeModifier[] attributeList;

    public GachaItemEffect(int index, bool isPassive, string desc, double descMod, AttributeModifier[] attributeList)
    {
        this.index = index;
        this.isPassive = isPassive;
        this.descMod = descMod;
        this.attributeList = attributeList;
    }

    public void applyAttributes(double power, double itemMul, double[] attributeVals, double[] attributeMuls)
    {
        // Each modifier's value is scaled by power times itemMul. For comboType 1, the attribute
        // multiplier is multiplied by 1 plus that amount, and every other type adds the amount to
        // the attribute value. For example, power 2 with a value of 0.1 gives ×1.2 or +0.2.
        power *= itemMul;
        for (var i = 0; i < attributeList.Length; i++)
        {
            var attributeMod = attributeList[i];
            if (attributeMod.comboType == 1)
            {
                attributeMuls[attributeMod.attributeIndex] *= 1+(power * attributeMod.ComputeVal(1));
            }
            else
            {
                attributeVals[attributeMod.attributeIndex] += power * attributeMod.ComputeVal(1);
            }
        }
    }

    public string GetDescription(double power)
    {
        // Only the first modifier feeds the description. For multiplicative modifiers 1 is added,
        // so 0.2 shows as 120% where $0% appears. $0% is replaced before $0, so the percent form
        // is not consumed by the plain one.
        var amountVal = power * attributeList[0].ComputeVal(1);
        if (attributeList[0].comboType == 1)
            amountVal++;
        return ((string)TranslationServer.Translate("Gacha_" + index)).Replace("$0%", NumberFormat.TwoDecimalsMax(100.0 * amountVal) + "%").Replace("$0", NumberFormat.TwoDecimalsMax(amountVal));
    }
}
