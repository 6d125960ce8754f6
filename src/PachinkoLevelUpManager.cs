/*
 * Keeps the main pachinko board and two unlockable displays in step with player upgrades. On ready
 * it hides both displays, registers as a listener and applies the current levels once. Each later
 * level-up grows the board when the rows attribute rises and shows a display once its unlock
 * upgrade is owned.
 */
using Godot;

public partial class PachinkoLevelUpManager : Godot.Node, LevelUpListener
{
    [Export] private Node2D pokerPirateDisplay;
    [Export] private Node2D bubbaDisplay;
    [Export] private BubbaBallManager bubbaBallManager;
    const float startRows = 5;
    const float endRows  = 16;
    const float startSpacingWidth = 70;
    const float startSpacingHeight = 30;
    const float endSpacingWidth  = 46;
    const float endSpacingHeight  = 12;

    [Export] PachinkoData mainBoardData;
    [Export] PachinkoSetup mainBoardSetup;
    [Export] BallPoolNode mainBallPool;
    [Export] BallSpawnerMain ballSpawnerMain;

    /// <summary>
    /// Starts at 0, so the first call relays out for any positive row count; lower values are
    /// ignored.
    /// </summary>
    private int currentRows;
    [Export] PortalMoveManager portalMoveManager;
    public override void _Ready()
    {
        pokerPirateDisplay.Visible = false;
        bubbaDisplay.Visible = false;
        PlayerDataManager.AddListener(this);
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }
    public void OnLevelUp(long[] upgradeLevels)
    {
        int attributeRows = (int)PlayerDataManager.GetAttribute(AttributeIndex.PACHI_ROWS);
        if (attributeRows > currentRows)
        {
            // Maps rows 5..16 onto 0..1; e.g. 10 rows gives t≈0.4545, width floor(59.09)=59,
            // height floor(21.82)=21.
            float t = Utils.clamp((attributeRows - startRows) / (endRows - startRows), 0, 1);
            mainBoardData.rows = attributeRows;
            mainBoardData.spacingWidth = Mathf.FloorToInt(startSpacingWidth + (endSpacingWidth - startSpacingWidth) * t);
            mainBoardData.spacingHeight = Mathf.FloorToInt(startSpacingHeight + (endSpacingHeight - startSpacingHeight) * t);


            mainBoardSetup.Relayout();
            // The pool is recalculated from the new board data before its balls are refunded.
            mainBallPool.UpdateCalculationsOnDataChange();
            currentRows = attributeRows;
            mainBallPool.RefundAll(ballSpawnerMain);
            
            bubbaBallManager.OnRelayout();
            portalMoveManager.OnRelayout();
        }

        if (!pokerPirateDisplay.Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPokerPirateUnlock) > 0)
        {
            pokerPirateDisplay.Visible = true;
        }

        // Visibility guards the unlock, so Begin runs only on the hidden-to-visible change.
        if (!bubbaDisplay.Visible && PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoBubbaUnlock) > 0)
        {
            bubbaDisplay.Visible = true;
            bubbaBallManager.Begin();
        }
    }
}
