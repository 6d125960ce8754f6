/*
 * Runs the set collection panel. It hides rows for capsules not yet unlocked and reveals them as
 * the unlocked count grows on level-up. It keeps the trash goose button hidden until that upgrade
 * is bought. The button switches between the set collection panel and the odds panel, refreshing
 * every row before the panel opens, and pressing a row shows its bonus text or a locked key. The
 * node registers as a level-up listener in _Ready and unregisters in _ExitTree.
 */
using Godot;

public partial class SetCollectionManager: Node, LevelUpListener
{
    [Export] public Node2D trashGooseContainer;
    [Export] public TextureButton trashGooseButton;
    [Export] public Control setCollectionContainer;
    [Export] public SetCollectionRow[] setCollectionRows;
    [Export] public Label setBonusDescLabel;
    [Export] Control oddsContainer;
    [Export] public DrawerMovement drawer;


    /// <summary>
    /// Unlocked capsule index read in _Ready; rows from 0 through this index start visible.
    /// </summary>
    private int currentMaxSet;

    public void OnLevelUp(long[] upgradeLevels)
    {
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.GachaTrashGoose) > 0)
        {
            trashGooseContainer.Visible = true;
        }
        int maxSetFromPlayerData = (int)PlayerDataManager.GetAttribute(AttributeIndex.GACHA_UNLOCKED_CAPSULE);
        if (maxSetFromPlayerData > currentMaxSet)
        {
            // Shows the rows above currentMaxSet up to and including the new value; going from 1
            // to 3 reveals rows 2 and 3.
            for (int i = currentMaxSet + 1; i < maxSetFromPlayerData + 1; i++)
            {
                setCollectionRows[i].Visible = true;
            }
        }
    }


    public override void _Ready()
    {
        currentMaxSet = (int)PlayerDataManager.GetAttribute(AttributeIndex.GACHA_UNLOCKED_CAPSULE);
        for (int i = currentMaxSet + 1; i < setCollectionRows.Length; i++)
        {
            setCollectionRows[i].Visible = false;
        }

        trashGooseContainer.Visible = false;

        trashGooseButton.Pressed += () =>
        {
            if (!trashGooseContainer.Visible)
            {
                return;
            }
            // While a roll is in progress, a press always closes the panel and never opens it.
            if (setCollectionContainer.Visible || RollController.ROLL_IN_PROGRESS)
            {
                setCollectionContainer.Visible = false;
                oddsContainer.Show();
            }
            else
            {
                // Close the machine incase we are in modal.
                GumballManager.Close();
                foreach (var row in setCollectionRows)
                {
                    row.Refresh();
                }
                setCollectionContainer.Visible = true;
                drawer.Slide(false);
                oddsContainer.Hide();
            }
        };

        for (int i = 0; i < setCollectionRows.Length; i++)
        {
            // Bind some values to the lambda.
            int indexToUse = i;
            setCollectionRows[i].button.Pressed += () =>
            {
                setBonusDescLabel.Text = SetCollectionCalc.IsSetBonusActive(indexToUse) 
                    ? SetCollectionCalc.GetDescription(indexToUse)
                    : "GACHA_SET_BONUS_LOCKED";
            };
        }
        PlayerDataManager.AddListener(this);
        // Applies the current levels at once, so the goose button and unlocked rows appear without
        // waiting for the next level-up.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }
}
