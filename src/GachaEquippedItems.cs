/*
 * Rebuilds item ownership and the power of each item effect from the podium and bag lists. It
 * recalculates player attributes only when the rebuild changed something. Old powers and completed
 * sets are copied before the rebuild so the two states can be compared afterward. Podium items
 * give an effect their highest podium multiplier, and passive bag items give their effect a power
 * of 1.0.
 */
using System.Linq;

public class GachaEquippedItems
{
    static double[] prevFoundItemEffectsToPowerMap = new double[ItemDatabase.itemList.Length];
    public static double[] foundItemEffectsToPowerMap = new double[ItemDatabase.itemList.Length];

	public static bool bagHasSpace = true;

	public static void UpdateItems(DraggableItemManager draggableItemManager)
	{
		for (var i = 0; i < foundItemEffectsToPowerMap.Length; i++)
		{
            prevFoundItemEffectsToPowerMap[i] = foundItemEffectsToPowerMap[i];
			foundItemEffectsToPowerMap[i] = 0.0;
		}
        
        // Starts false and becomes true if the bag loop finds any empty slot.
        bagHasSpace = false;
        for (var i = 0; i < GachaOwnedIems.allFoundItems.Length; i++)
        {
            GachaOwnedIems.allFoundItems[i] = false;
        }

        var itemCount = 0;

        // podiums
        for (var i = 0; i < draggableItemManager.podiumList.Count; i++)
        {
           var item = draggableItemManager.podiumList[i];
           // A negative icon index marks an empty slot.
           if (item.itemIconIndex >= 0)
           {
               GachaOwnedIems.allFoundItems[item.itemIconIndex] = true;
               itemCount++;
                var itemeffectIndex = (int)GachaItemManager.iconToEffectMap[item.itemIconIndex];
                var podiumPower = item.podiumPowerMulti;
                // Several podium items with the same effect keep the largest multiplier rather
                // than a sum.
                if (podiumPower > foundItemEffectsToPowerMap[itemeffectIndex])
                    foundItemEffectsToPowerMap[itemeffectIndex] = podiumPower;
           }
        }

        // bag
        for (var i = 0; i < draggableItemManager.bagList.Count; i++)
        {
            var item = draggableItemManager.bagList[i];
            if (item.itemIconIndex >= 0)
            {
                GachaOwnedIems.allFoundItems[item.itemIconIndex] = true;
                itemCount++;
                var effectIndex = (int)GachaItemManager.iconToEffectMap[item.itemIconIndex];
                if (ItemDatabase.itemList[effectIndex].isPassive)
                {
                    // A passive bag item sets this to 1.0 even if a podium item stored a higher
                    // value earlier.
                    foundItemEffectsToPowerMap[effectIndex] = 1.0;
                }
            }
            else
            {
                bagHasSpace = true;
            }
        }

        GachaOwnedIems.TotalCount = itemCount;
        // A copy keeps the completed-set state from before UpdateCompletedSets for the comparison
        // below.
        var prevCompleteSets = (bool[])GachaOwnedIems.allCompleteSets.Clone();
        GachaOwnedIems.UpdateCompletedSets();

        var changed = !prevCompleteSets.SequenceEqual(GachaOwnedIems.allCompleteSets);
        for (var i = 0; i < foundItemEffectsToPowerMap.Length; i++)
        {
            if (prevFoundItemEffectsToPowerMap[i] != foundItemEffectsToPowerMap[i])
            {
                changed = true;
                break;
            }
        }

        // Skipping the recalculation when nothing changed avoids repeated work on every rebuild.
        if (changed)
        {
            PlayerDataManager.RecalculateAttributes();
        }
	}
}
