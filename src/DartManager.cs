/*
 * Builds a vertical dart board out of nested bullseye blocks and divider sprites, and answers
 * geometric questions about where a dart thrown from a position at an angle lands on it. MakeBoard
 * reads the bullseye count and size attributes and records each divider's position as a fraction
 * of the board's half height. GetDartBoardPercent projects a throw onto the board's left edge and
 * normalizes it the same way, so GetBullseyeHit and GetNudgeOffset compare directly against those
 * fractions. A level-up that raises either bullseye upgrade frees the spawned sprites and rebuilds
 * the board.
 */
using Godot;
using System.Collections.Generic;

public partial class DartManager : Node2D, LevelUpListener, WorldManager
{

    [Export]
    private Texture2D[] blockTexArray;
    [Export]
    private Texture2D[] divTexArray;
    [Export]
    private Sprite2D targetContainer;
    [Export]
    private Node2D targetContainerNodeReal;
    private float TARGET_OFFSET = 32f;
    [Export]
    private PackedScene dartBoardScene;
    [Export]
    private PackedScene dartDividerScene;
    /// <summary>
    /// Cumulative ring extents, innermost first, in units of the board's half height so they match
    /// GetDartBoardPercent; refilled by MakeBoard.
    /// </summary>
    private List<float> dividerBoardPercentArray = new List<float>();
    [Export]
    private DartPoolNode dartPoolNode;
    [Export]
    private StuckDartPoolNode stuckDartPool;
    /// <summary>
    /// Distance, in the same units, around a divider within which GetNudgeOffset pushes a dart off
    /// it.
    /// </summary>
    private float dividerBoardPercentRadius;

    public static DartManager instance;

    /// <summary>
    /// Upgrade levels the current board was built for; OnLevelUp rebuilds only when a level exceeds
    /// these.
    /// </summary>
    private long currentBullseyeCountLevel;
    private long currentBullseyeSizeLevel;

    [Export]
    private Control modeButtonGroup;

    public override void _Ready()
    {
        instance = this;
        MakeBoard();
        PlayerDataManager.AddListener(this);
    }

    /// <summary>
    /// Every spawned block and divider sprite, kept so a rebuild can free them all.
    /// </summary>
    private List<Sprite2D> cleanupList = new List<Sprite2D>();

    public override void _ExitTree()
    {
        PlayerDataManager.RemoveListener(this);
    }

    private float getDartSize(int i)
    {
        // Index 0 is the outermost ring at full size; each higher index shrinks by 0.36, e.g.
        // index 2 gives 0.1296.
        if (i <= 0) return 1;
        return Mathf.Pow(0.36f, i);
    }

    /// <summary>
    /// Counts rings from the innermost outward until their unscaled sizes fill the board, e.g.
    /// three bullseyes give 0.1296 + 0.36 + the remaining 0.5104, so 3.
    /// </summary>
    private int GetBlockCount()
    {

        float arrTrav = 0f;
		int currentBullIndex = ((int)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_COUNT)) - 1;

        int ret = 0;
		while (arrTrav < 1 && currentBullIndex >= 0)
        {
			float currentSize = Mathf.Min(getDartSize(currentBullIndex), 1 - arrTrav);
			arrTrav += currentSize;
			currentBullIndex--;
			ret += 1;

		}

        return ret;

	}

    private void spawnDartBlock(float pixelPosInv, float pixelSize, int tex, int orderZ)
    {
        var myBoardBlock = dartBoardScene.Instantiate<Sprite2D>();
        targetContainer.GetParent().AddChild(myBoardBlock);
        // The region is a strip of the texture pixelSize tall, starting pixelPosInv from its top.
        myBoardBlock.RegionRect = new Rect2(0, pixelPosInv, 25, pixelSize);
        myBoardBlock.Texture = blockTexArray[tex];
        myBoardBlock.ZIndex = orderZ;
        cleanupList.Add(myBoardBlock);
    }

    private void spawnBothDividerBlock(float pixelPos, int tex, int orderZ)
    {
        for (int dir = -1; dir <= 1; dir += 2)
        {
            var myDividerBlock = dartDividerScene.Instantiate<Sprite2D>();
            targetContainer.GetParent().AddChild(myDividerBlock);
            // One divider above and one below the board center, mirrored.
            myDividerBlock.Position = new Vector2(0, dir * pixelPos);
            myDividerBlock.Texture = divTexArray[tex];
            myDividerBlock.ZIndex = orderZ;
            cleanupList.Add(myDividerBlock);
        }

    }

    public float GetTargetPlaneX()
    {
        // X of the board's left edge: center minus half the scaled texture width.
        return targetContainerNodeReal.Position.X - 0.5f * targetContainer.Texture.GetWidth() * targetContainer.Scale.X;
    }

    public float GetNudgeOffset(Vector2 position, float angle)
    {
        float fingerprint = GetDartBoardPercent(position, angle);

        if (Mathf.Abs(fingerprint) > 1) return 0;// Just for safety in case

        // The first divider within the radius wins; the offset grows as the dart nears it, points
        // away from it, and is mirrored for hits on the other side of center.
        for (int i = 0; i < dividerBoardPercentArray.Count; i++)
        {
            var delta = Mathf.Abs(fingerprint) - dividerBoardPercentArray[i];
            if (Mathf.Abs(delta) < dividerBoardPercentRadius)
            {
                return targetContainer.Texture.GetHeight() * targetContainer.Scale.Y *
                    (dividerBoardPercentRadius - Mathf.Abs(delta)) * Mathf.Sign(delta) *
                    Mathf.Sign(fingerprint);
            }
        }

        return 0;

    }

    /// <summary>
    /// Walks from the innermost ring outward adding scaled sizes and returns the first index whose
    /// extent contains the hit, e.g. two bullseyes at size 1 map 0.2 to index 1 and 0.5 to index 0;
    /// -1 means the throw missed the board.
    /// </summary>
    public long GetBullseyeHit(Vector2 position, float angle)
    {
        var fingerprint = Mathf.Abs(GetDartBoardPercent(position, angle));
        if (fingerprint > 1) return -1; // No hit

        float aggregate = 0;
		int currentBullIndex = ((int)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_COUNT)) - 1;
        while (currentBullIndex >= 0)
        {
            aggregate += getDartSize(currentBullIndex) * (float) PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_SIZE);
			if (fingerprint <= aggregate)
				return currentBullIndex;
            currentBullIndex--;
        }
        // Reached only when the hit is on the board but beyond every ring's extent.
        GD.PrintErr("1A7");
        return -1;

	}

    private float GetDartBoardPercent(Vector2 position, float angle)
    {
        var boardPosX = GetTargetPlaneX();
        /*
		 * GetCentralBoardCoord(posX, posY, angle) :=
				posY + tan(angle) * (posX - boardX) with sdiv(posY - boardY, 0.5 * (<picHgt> * Y factor))


        and the "<picHgt> * Y factor) is just the texture height of the board scaled by its node

     */
        var boardPosY = position.Y + Mathf.Tan(angle) * (boardPosX - position.X);
        var boardCenterY = targetContainerNodeReal.Position.Y;
        var boardHalfPicHeight = 0.5f * targetContainer.Texture.GetHeight() * targetContainer.Scale.Y;
        // 0 is the board center and ±1 its edges.
        return (boardPosY - boardCenterY) / boardHalfPicHeight;
    }

    public Vector2 GetDartImpactPos(Vector2 position, float angle)
    {
        var boardPosX = GetTargetPlaneX();
        // Same straight-line projection as GetDartBoardPercent, returned in world coordinates.
        return new Vector2(boardPosX, position.Y + Mathf.Tan(angle) * (boardPosX - position.X));
    }

    // interface stuff starts here 

    public void OnLevelUp(long[] upgradeLevels)
    {
        // The upgradeLevels argument is not consulted; levels are compared with those recorded by
        // the last MakeBoard, and stuck darts are cleared along with the old board.
        if (PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsSuperBullseye) > currentBullseyeCountLevel ||
			PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsBiggerBullseye) > currentBullseyeSizeLevel) {

            foreach (var node in cleanupList)
            {
                node.QueueFree();
            }
			cleanupList.Clear();
            dividerBoardPercentArray.Clear();
			MakeBoard();
			stuckDartPool.ClearAll();
        }

	}

    private void MakeBoard()
    {
        var boardPicHeight = targetContainer.Texture.GetHeight() * targetContainer.Scale.Y;
        // e.g. a 4-pixel divider on a 200-pixel board gives 0.04.
        dividerBoardPercentRadius = 2 * (divTexArray[0].GetHeight()) / boardPicHeight;

		float arrTrav = 0f;
		int currentBullIndex = ((int)PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_COUNT)) - 1;

		// Dividers get a Z index one above the innermost block; block Z drops by one per ring
		// outward so inner blocks draw over outer ones.
		int bloxCountList = GetBlockCount() + 25;
		int bloxOrderList = GetBlockCount() + 24;
		while (arrTrav < 1 && currentBullIndex >= 0)
		{
			// Clamping keeps the cumulative extent from passing 1, the full board.
			float currentSize = Mathf.Min(getDartSize(currentBullIndex) *
                (float) PlayerDataManager.GetAttribute(AttributeIndex.DARTS_BULLSEYE_SIZE),
                    1 - arrTrav);
			arrTrav += currentSize;

			// Each block spans from the center out to the cumulative extent, so it is centered,
			// e.g. extent 0.36 on a 200-pixel board gives a 72-pixel block starting 64 pixels
			// down.
			float pixelSize = Mathf.Round(arrTrav * boardPicHeight);
			spawnDartBlock((boardPicHeight - pixelSize) * 0.5f,
				pixelSize,
				currentBullIndex % blockTexArray.Length, bloxOrderList);

            // Dart Divider
            spawnBothDividerBlock( pixelSize * 0.5f, Utils.clampI((int) Mathf.FloorToInt(currentBullIndex / 10), 0, 1), bloxCountList);

			dividerBoardPercentArray.Add(arrTrav);
            currentBullIndex--;
            bloxOrderList--;

		}
        // Recorded after building so OnLevelUp can detect later increases.
        currentBullseyeCountLevel = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsSuperBullseye);
        currentBullseyeSizeLevel = PlayerDataManager.GetUpgradeLevel(UpgradeIndex.DartsBiggerBullseye);

	}

	internal DartPoolNode GetDartPoolNode()
	{
		return dartPoolNode;
	}

    public void OnWorldTransitonStatus(bool isBackToGameplay)
    {
		// Mode buttons show only when the world returns to gameplay.
		modeButtonGroup.Visible = isBackToGameplay;
    }
}
