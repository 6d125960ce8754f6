using Godot;
using System;

/// <summary>
/// Maps each gumball type index to the attributes it boosts; this array and comboTypeArray must
/// stay the same length and order.
/// </summary>
public class GumballBonusCalc
{
    // order of game types in UpgradesList.csv and the order they appear in the UI
    private static AttributeIndex[][] attributeIndicesFromGumballType = new AttributeIndex[][]
    {
        new AttributeIndex[]{AttributeIndex.GACHA_BASE_MUL},
        new AttributeIndex[]{AttributeIndex.GACHA_QUARTER_GEN},
        new AttributeIndex[]{AttributeIndex.DARTS_GATTLING_GOOBER_SPEED},
        new AttributeIndex[]{
            AttributeIndex.DARTS_SECRET_MUL, // combo
            AttributeIndex.SCRATCH_SECRET_MUL,
            AttributeIndex.PACHI_SECRET_MUL,
            AttributeIndex.SUSHI_SECRET_MUL,
            AttributeIndex.GACHA_SECRET_MUL
        },
        new AttributeIndex[]{AttributeIndex.SCRATCH_BASE_MUL},
        new AttributeIndex[]{AttributeIndex.PACHI_BALL_GEN_COUNT},
        new AttributeIndex[]{AttributeIndex.SUSHI_BASE_MUL},
        new AttributeIndex[]{AttributeIndex.GACHA_GUMBALL_MULTI}
    };

    // order of game types in UpgradesList.csv and the order they appear in the UI
    private static int[] comboTypeArray = new int[]{
        // 1 multiplies, 0 adds
        1,
        1,
        1,
        0,
        1,
        1,
        1,
        0
    };

    // supplying attributeVals and attributeMuls is required because someone may later upgrade the value that was boosted by the gumball
    private static double GetGumballPower(long level, double attributeMulti)
    {
        // Each level gives one percent scaled by the gumball multiplier, e.g. level 25 with
        // multiplier 2 gives 0.5.
        return 0.01 * level * attributeMulti;
    }

    /// <summary>
    /// Type must be a valid index into comboTypeArray or the lookup throws.
    /// </summary>
    public static string GetBonusDescription(int type, long level)
    {
        double attributeMulti = PlayerDataManager.GetAttribute(AttributeIndex.GACHA_GUMBALL_MULTI);

        double power = GetGumballPower(level, attributeMulti);

        // combos have a +1 making the lowest multi x1
        if (
            type == 3 ||
            comboTypeArray[type] == 1)
        {
            // Multiplying types show the factor applied in applyAttributes, so power 0.5 displays
            // as x1.5 or 150%.
            power += 1;
        }

        // "$0%" is replaced before "$0" so a percent placeholder is not partly consumed by the
        // plain one.
        return TranslationServer
            .Translate("GUMBALL_Desc" + type)
            .ToString()
            .Replace("$0%", NumberFormat.TwoDecimalsMax(power * 100) + "%")
            .Replace("$0", NumberFormat.TwoDecimalsMax(power));
    }

    public static void applyAttributes(long[] gumballLevels, double[] attributeVals, double[] attributeMuls)
    {
        // Runs backwards so the gumball multiplier type, last in the table, is boosted before the
        // other types read it.
        for(int i = attributeIndicesFromGumballType.Length - 1; i >= 0; i--)
        {
            AttributeIndex[] indices = attributeIndicesFromGumballType[i];

            // Read inside the loop so later iterations see the multiplier updated by the last
            // type.
            double attributeMulti = attributeVals[(int)AttributeIndex.GACHA_GUMBALL_MULTI] * attributeMuls[(int)AttributeIndex.GACHA_GUMBALL_MULTI];

            double power = GetGumballPower(gumballLevels[i], attributeMulti);

            for (int j = 0; j < indices.Length; j++)
            {
                if(comboTypeArray[i] == 1)
                {
                    attributeMuls[(int)indices[j]] *= (1 + power);
                }
                else
                {
                    attributeVals[(int)indices[j]] += power;
                }
            }
        }
    }

}
