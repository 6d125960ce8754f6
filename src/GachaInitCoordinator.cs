/*
 * Sets up the gacha scene in a fixed order: the item manager, the pedestal racks and storage
 * expansion, then equipped item effects, and finally the odds.
 */
using Godot;

public partial class GachaInitCoordinator : Node
{
	[Export] DraggableItemManager draggableItemManager;
	[Export] StorageExpansionManager storageExpansionManager;
	[Export] OddsManager oddsManager;
	[Export] PedestalRack[] pedestalRacks;

	public override void _Ready()
	{
		draggableItemManager.Init();
		for (var i = 0; i < pedestalRacks.Length; i++)
		{
            pedestalRacks[i].Init();
        }
        storageExpansionManager.Init();

		GachaEquippedItems.UpdateItems(draggableItemManager);
		oddsManager.Init();
    }
}
