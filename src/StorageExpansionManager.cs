/*
 * Grows the gacha inventory and reveals pedestals as the player's attributes and upgrade levels
 * rise. Init hides every rack, registers for level-up callbacks and runs a first DoUpdate, and
 * each later level-up runs it again. DoUpdate adds inventory slots up to the stored attribute and
 * derives five tier counts from upgrade levels plus PEDESTAL_BOOST. It then passes each tier's old
 * and new count to UpdatePedestals, which activates only the newly covered indices. The current*
 * fields remember the last applied counts, so later updates only add slots or activate pedestals
 * and never redo earlier work.
 */
using Godot;
using System.Numerics;

public partial class StorageExpansionManager : Node, LevelUpListener
{
    [Export]
    private PackedScene inventorySlotScene;
    [Export]
    private Control inventoryContainer;
    [Export]
    private PedestalRack[] pedestalRackList;
    [Export]
    private DraggableItemManager draggableItemManager;

    /// <summary>
    /// Each rack holds five pedestals, so pedestal 7 sits in rack 1, slot 2.
    /// </summary>
    private const int PEDESTALS_PER_RACK = 5;
    private int currentInventory;
    private int currentPedestals;
    private int currentBoost;
    private int currentSuperBoost;
    private int currentUltraBoost;
    private int currentMaxBoost;
    /// <summary>
    /// Set only after Init's first DoUpdate, so slots created while loading do not trigger an
    /// inventory-driven equipment refresh.
    /// </summary>
    private bool firstPassDone;

    public void Init()
    {
        for (int i = 0; i < pedestalRackList.Length; i++)
            pedestalRackList[i].Visible = false;

        // Racks are hidden before the first update, so only racks holding an activated pedestal
        // become visible.
        PlayerDataManager.AddListener(this);
        DoUpdate();
        firstPassDone = true;
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        DoUpdate();
    }

    public void DoUpdate()
    {
        bool needToUpdateEquips = false;
        int inventoryLoadedCount = (int)PlayerDataManager.GetAttribute(AttributeIndex.GACHA_INVENTORY);
        // Slots are only ever added; a count lower than before leaves the existing slots in place.
        if (inventoryLoadedCount > currentInventory)
        {
            //We need more
            for (int i = currentInventory; i < inventoryLoadedCount; i++)
                AddInventory();
            currentInventory = inventoryLoadedCount;

            //We should update the equipment manager if changed
            if (firstPassDone)
                GachaEquippedItems.UpdateItems(draggableItemManager);
        }

        // Each upgrade level is read as the number of pedestals at that tier or better, covering
        // indices 0 to level-1.
        int pedestalStartIndex = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaPedestalsUp);
        int boostStartIndex = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaBoostPedestals);
        int superBoostStartIndex = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaSuperBoostPedestals);
        int ultraBoostStartIndex = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaUltraBoostPedestals);
        int maxBoostStartIndex = (int)PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaMaxBoostPedestals);

        int boostCount = (int)PlayerDataManager.GetAttribute(AttributeIndex.PEDESTAL_BOOST);
        if (boostCount > 0)
        {
            // Each point of PEDESTAL_BOOST raises pedestal i by one rank: the first tier that
            // does not yet reach it grows by one. With boost 0, super 0 and a count of 2, i=0
            // gives boost 1 and i=1 gives boost 2.
            for (int i = 0; i < boostCount; i++)
            {
                if (boostStartIndex <= i)
                    boostStartIndex++;
                else if (superBoostStartIndex <= i)
                    superBoostStartIndex++;
                else if (ultraBoostStartIndex <= i)
                    ultraBoostStartIndex++;
                else if (maxBoostStartIndex <= i)
                    maxBoostStartIndex++;
            }
        }

        // Each call covers only the indices between a tier's previously applied count and its new
        // one. All the new counts are passed, so a re-activated pedestal gets a level that
        // reflects every tier at once.
        needToUpdateEquips |= UpdatePedestals(currentPedestals, pedestalStartIndex, pedestalStartIndex, boostStartIndex, superBoostStartIndex, ultraBoostStartIndex, maxBoostStartIndex);
        needToUpdateEquips |= UpdatePedestals(currentBoost, boostStartIndex, pedestalStartIndex, boostStartIndex, superBoostStartIndex, ultraBoostStartIndex, maxBoostStartIndex);
        needToUpdateEquips |= UpdatePedestals(currentSuperBoost, superBoostStartIndex, pedestalStartIndex, boostStartIndex, superBoostStartIndex, ultraBoostStartIndex, maxBoostStartIndex);
        needToUpdateEquips |= UpdatePedestals(currentUltraBoost, ultraBoostStartIndex, pedestalStartIndex, boostStartIndex, superBoostStartIndex, ultraBoostStartIndex, maxBoostStartIndex);
        needToUpdateEquips |= UpdatePedestals(currentMaxBoost, maxBoostStartIndex, pedestalStartIndex, boostStartIndex, superBoostStartIndex, ultraBoostStartIndex, maxBoostStartIndex);
        if (needToUpdateEquips)
            GachaEquippedItems.UpdateItems(draggableItemManager);

        // Saved after the calls so the next update starts from the counts just applied.
        currentPedestals = pedestalStartIndex;
        currentBoost = boostStartIndex;
        currentSuperBoost = superBoostStartIndex;
        currentUltraBoost = ultraBoostStartIndex;
        currentMaxBoost = maxBoostStartIndex;
    }

    private void AddInventory()
    {
        DraggableItemContainer newContainer = inventorySlotScene.Instantiate<DraggableItemContainer>();
        inventoryContainer.AddChild(newContainer);
        newContainer.Init();
    }

    /// <summary>
    /// Activates indices from startIndex up to endIndex-1 and stops at count, the base pedestal
    /// total, so boosts beyond the owned pedestals have no effect yet. It returns true whenever the
    /// range is non-empty, even if the count cutoff left nothing activated.
    /// </summary>
    private bool UpdatePedestals(int startIndex, int endIndex, int count, int boost, int superBoost, int ultraBoost, int maxBoost)
    {
        if (endIndex <= startIndex)
            return false;

        for (int i = startIndex; i < endIndex; i++)
        {
            if (i >= count)
                break;
            // Integer division picks the rack before the float cast, so i = 12 gives rack 2 and
            // slot 2.
            int rackIndex = Mathf.FloorToInt((float)(i / PEDESTALS_PER_RACK));
            if (!pedestalRackList[rackIndex].Visible)
            {
                pedestalRackList[rackIndex].Visible = true;
            }
            int enableLevel = 0;
            // The highest tier whose count exceeds i wins: with max 1, ultra 2 and boost 4, index
            // 0 gets 4, index 1 gets 3, index 3 gets 1 and index 4 gets 0.
            if (i < maxBoost)
                enableLevel = 4;
            else if (i < ultraBoost)
                enableLevel = 3;
            else if (i < superBoost)
                enableLevel = 2;
            else if (i < boost)
                enableLevel = 1;
            pedestalRackList[rackIndex].ActivatePedestal(i % PEDESTALS_PER_RACK, enableLevel);
        }
        return true;
    }
}
