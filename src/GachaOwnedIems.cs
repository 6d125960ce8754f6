/*
 * Holds static inventory state: which global items have been found and which sets are fully
 * collected. UpdateCompletedSets derives the set flags from the item flags, using
 * GachaItemManager.instance for set layout, so that node must be ready first.
 */
using Godot;

//Global class for saving inventory data
public class GachaOwnedIems
{
	public static int TotalCount = 0;
	public static bool[] allFoundItems = new bool[GachaItemManager.iconToEffectMap.Length];
	
	public static bool[] allCompleteSets = new bool[GachaItemManager.setItemOdds.Length];
	
	public static void UpdateCompletedSets()
	{
		// A set counts as complete only when every item in its offset range is found; the scan
		// stops at the first missing item.
		for(int i = 0; i < allCompleteSets.Length; i++)
		{
			bool complete = true;
			int offset = GachaItemManager.instance.itemSetOffsetList[i];
			for(int j = 0; j < GachaItemManager.instance.itemSetSizeList[i]; j++)
			{
				if(!allFoundItems[offset + j])
				{
					complete = false;
					break;
				}
			}
			allCompleteSets[i] = complete;
		}
	}
}
