/*
 * Fills a grid of odds entries for a chosen item set. Per-set tables give the grid's column count
 * and how many of that set's odds go to a separate extra row. Each slot shows its percentage, a
 * rarity colour and the item's icon, or a mystery icon if the item is not found yet. OnNewItem
 * later refreshes only the main-slot icons for the current set.
 */
using Godot;

public partial class OddsManager : Node
{
    [Export] private GridContainer gridContainer;
    [Export] private OddsItemGroup[] itemGroupArray;
    [Export] private OddsItemGroup[] extraItems;
    [Export] private Control[] extraItemShowElements;
    [Export] private TextureRect oddsBg;
    [Export] private Texture2D[] oddsBackgroundTexArray;

    // Called when the node enters the scene tree for the first time.
    public override void _Ready()
    {

    }

    internal void Init()
    {
        // The view opens on set 0.
        SetupOdds(0);
    }

    public void SetupOdds(int set)
    {
        oddsBg.Texture = oddsBackgroundTexArray[set];
        var odds = GachaItemManager.setItemOdds[set];

        // Both tables hold eight entries, so set must be 0 to 7 or indexing throws.
        gridContainer.Columns = (new int[] { 2, 3, 2, 2, 2, 2, 2, 1 })[set];
        var extraItemsUsed = (new int[] { 0, 2, 1, 0, 1, 0, 1, 0 })[set];
        // The extras are the last entries of the odds array, e.g. set 1 with six odds gives four
        // main slots and two extras.
        var mainItemsUsed = odds.Length - extraItemsUsed;

        for (int i = 0; i < itemGroupArray.Length; i++)
        {
            if (i >= mainItemsUsed)
            {
                itemGroupArray[i].Visible = false;
                continue;
            }

            // Slot i maps to a global item index by adding the set's offset into the shared
            // rarity, found and icon lists.
            var itemIndex = GachaItemManager.instance.itemSetOffsetList[set] + i;
            itemGroupArray[i].Visible = true;
            itemGroupArray[i].label.Text = odds[i] + "%";
            itemGroupArray[i].label.SelfModulate = Utils.GACHA_COLOR_RARITY[GachaItemManager.itemRarities[itemIndex]];
            itemGroupArray[i].icon.Texture = GachaOwnedIems.allFoundItems[itemIndex] ? GachaItemManager.instance.iconList[itemIndex]: GachaItemManager.instance.mysteryIcon;
        }

        if (extraItemsUsed > 0)
        {
            foreach (var i in extraItemShowElements)
            {
                i.Show();
            }

            for (int i = 0; i < extraItems.Length; i++)
            {
                if (i >= extraItemsUsed)
                {
                    extraItems[i].Visible = false;
                    continue;
                }

                // Extras continue after the main items, so the first extra reads
                // odds[mainItemsUsed].
                var itemIndex = mainItemsUsed + i;
                var overallIndex = GachaItemManager.instance.itemSetOffsetList[set] + itemIndex;
                extraItems[i].Visible = true;
                extraItems[i].label.Text = odds[itemIndex] + "%";
                extraItems[i].label.SelfModulate = Utils.GACHA_COLOR_RARITY[GachaItemManager.itemRarities[overallIndex]];
                extraItems[i].icon.Texture = GachaOwnedIems.allFoundItems[overallIndex] ? GachaItemManager.instance.iconList[overallIndex]: GachaItemManager.instance.mysteryIcon;
            }
        }
        else
        {
            foreach (var i in extraItemShowElements)
            {
                i.Hide();
            }
        }
    }

    /// <summary>
    /// Only icons change here, so labels, colours and visibility keep the values from the last
    /// SetupOdds call.
    /// </summary>
    public void OnNewItem()
    {
        var set = SetManager.CURRENT_SET;
        var odds = GachaItemManager.setItemOdds[set];

        for (int i = 0; i < itemGroupArray.Length; i++)
        {
            if (i >= odds.Length)
            {
                continue;
            }

            var itemIndex = GachaItemManager.instance.itemSetOffsetList[set] + i;
            itemGroupArray[i].icon.Texture = GachaOwnedIems.allFoundItems[itemIndex] ? GachaItemManager.instance.iconList[itemIndex]: GachaItemManager.instance.mysteryIcon;
        }
    }
}
