/*
 * Builds a multiplier from two wheel wins and, outside world 0, a boost from skeleton party scaled
 * by an attribute.
 */
using Godot;

public class AllCalc
{
    public static double GetUniversalMuli(int worldId)
    {
        double muli = 1;
        if (PlayerDataManager.GetWheelWin(0))
        {
            muli *= 2;
        }

        if (PlayerDataManager.GetWheelWin(1))
        {
            muli *= 1.5;
        }

        if (worldId != 0)
        {
            double skeletonParty = PlayerDataManager.GetSkeletonMulti() - 1;
            double attrUniversal = PlayerDataManager.GetAttribute(AttributeIndex.UNIVERSAL_SLAYER);
            // For example, a skeleton multiplier of 3 and attribute 0.5 give 1 + 2 × 0.5 = 2.
            double attrBoost = 1 + skeletonParty * attrUniversal;
            muli *= attrBoost;
        }

        return muli;
    }
}
