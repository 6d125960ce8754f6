/*
 * Lets the player drag a portal sideways over the main board in half-spacing steps once the
 * portal-move upgrade level is above currentPortalLevel. _Process polls portalButton: a press
 * enters drag mode and shows the guide, and a release leaves it. While dragging, the mouse's x
 * offset from portalMoveVis becomes a step count that MovePortal clamps and applies to every
 * display node. OnRelayout rebuilds the bar and step markers for the current limit.
 */
using Godot;

public partial class PortalMoveManager : Node, LevelUpListener
{
    [Export]
    private BaseButton portalButton;
    [Export]
    private Node2D portalMoveVis;
    [Export]
    private Node2D nodeHolder;
    [Export]
    private Sprite2D bar;
    [Export]
    private Texture2D nodeTex;
    [Export]
    private PachinkoData mainBoardData;
    [Export]
    private Node2D[] portalDisplayArray;

    public int portalPosition = 0;
    private int currentPortalLevel;
    private bool dragMode = false;
    private bool active = false;

    public override void _Ready()
    {
        portalMoveVis.Visible = false;
        PlayerDataManager.AddListener(this);
        // Runs the level check once at load, so an upgrade that is already owned activates right
        // away.
        OnLevelUp(PlayerDataManager.GetAllUpgradeLevels());
    }

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    public override void _Process(double delta)
    {
        if (!active)
        {
            return;
        }
        if (dragMode)
        {
            if (portalButton.ButtonPressed == false)
            {
                dragMode = false;
                portalMoveVis.Visible = false;
                return;
            }
            float mousePos = GetViewport().GetMousePosition().X - portalMoveVis.GlobalPosition.X;

            // After a dead zone of a quarter spacing, each half spacing counts as one step,
            // rounded up. With spacing 40, an offset of +25 gives ceil(15/20)=1, +5 gives 0, and
            // -35 gives -2.
            int currentPortalCounter = Mathf.Sign(mousePos) * Mathf.CeilToInt(Mathf.Max(0, Mathf.Abs(mousePos) - mainBoardData.spacingWidth / 4f) / (mainBoardData.spacingWidth / 2f));
            if (currentPortalCounter != portalPosition)
            {
                MovePortal(currentPortalCounter);
            }
        }
        else
        {
            if (portalButton.ButtonPressed == true)
            {
                portalMoveVis.Visible = true;
                dragMode = true;
            }
        }
    }

    private int getMaxMove()
    {
        int maxMove = Mathf.RoundToInt(PlayerDataManager.GetAttribute(AttributeIndex.PACHI_PORTAL_MOVE));
        int maxCount = mainBoardData.rows;
        // The attribute is rounded and capped at rows-1.
        return Mathf.Min(maxMove, maxCount - 1);
    }

    public void OnRelayout()
    {
        int maxMove = getMaxMove();
        // The bar is scaled horizontally to maxMove times spacingWidth.
        float barLength = maxMove * mainBoardData.spacingWidth;
        bar.Scale = new Vector2(barLength, 1);

        Utils.ClearAllChildren(nodeHolder);
        float startPos = -(maxMove) * mainBoardData.spacingWidth / 2f;

        // There are 2*maxMove+1 markers, one for each reachable position. With maxMove 2 and
        // spacing 40 they sit at -40,-20,0,20,40, with x floored.
        for (int i = 0; i < maxMove * 2 + 1; i++)
        {
            Sprite2D newNode = new Sprite2D();
            newNode.Texture = nodeTex;
            newNode.Centered = false;
            nodeHolder.AddChild(newNode);
            newNode.Position = new Vector2(Mathf.FloorToInt(startPos), 0);
            startPos += mainBoardData.spacingWidth / 2f;
        }
    }

    public void MovePortal(int newPosition)
    {
        int maxMove = getMaxMove();
        // Keeps the portal within plus or minus the current limit.
        portalPosition = (int)Utils.clamp(newPosition, -maxMove, maxMove);
        for (int i = 0; i < portalDisplayArray.Length; i++)
        {
            // Only x changes, to half a spacing per step; each node keeps its own y.
            portalDisplayArray[i].Position = new Vector2(portalPosition * mainBoardData.spacingWidth / 2, portalDisplayArray[i].Position.Y);
        }
    }

    public void OnLevelUp(long[] upgradeLevels)
    {
        // Activation and the rebuild happen only while the upgrade level is above
        // currentPortalLevel.
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.PachinkoPortalMove) > currentPortalLevel)
        {
            active = true;
            OnRelayout();
        }
    }
}
