/*
 * Builds a pachinko board under bucketContainer from PachinkoData: a row of bucket sprites, side
 * sprites on the bucket boundaries, and a triangle of pins above them. The bucket positions are
 * written back into data.bucketPositions. On the main board, pinManager is reloaded before the
 * pins are registered with it, and BucketReservation is resized to the bucket count. Relayout
 * clears the container before building again.
 */
using Godot;

public partial class PachinkoSetup : Node
{
    [Export]
    public bool isMainBoard;
    [Export]
    private int bucketReduction;
    [Export]
    private bool skipFirstRowPins;

    [Export]
    public PachinkoData data;
    [Export]
    private PachinkoPinManager pinManager;

    [Export]
    private Texture2D pinTex;
    [Export]
    private Texture2D[] bucketMainTex;
    [Export]
    private Texture2D[] bucketSideTex;
    [Export]
    private Node2D bucketContainer;

    public Sprite2D[] bucketSpriteList;

    public bool isGolden = false;

    public override void _Ready()
    {
        Layout();
    }
    public void Relayout()
    {
        Utils.ClearAllChildren(bucketContainer);
        Layout();
    }
    private void Layout()
    {
        // One more bucket than rows, minus bucketReduction: 8 rows with a reduction of 2 gives 7
        // buckets.
        int boardSize = data.rows + 1 - bucketReduction;

        data.bucketPositions = new Vector2[boardSize];
        bucketSpriteList = new Sprite2D[boardSize];

        int bucketHeight = bucketMainTex[0].GetHeight();

        // Takes a spacingWidth-wide slice centred in a 70-pixel span, so spacingWidth 40 starts
        // the slice at x=15.
        Rect2 bucketUsedRegion = new Rect2((70f - data.spacingWidth) / 2, 0, data.spacingWidth, bucketHeight);

        // Buckets
        for (int i = 0; i < boardSize; i++)
        {
            // The index is the bucket's distance from the centre, so 5 buckets give 2,1,0,1,2.
            int bucketIndex = Mathf.FloorToInt(Mathf.Abs(-boardSize / 2f + 0.5f + i));
            // With an even count no bucket sits on the centre, so every index is raised by one:
            // 4 buckets give 2,1,1,2.
            if (boardSize % 2 == 0)
            {
                bucketIndex += 1;
            }
            if (isGolden)
            {
                // Golden boards shift every bucket one texture further out, and the next check
                // clamps to the last texture.
                bucketIndex += 1;
            }
            if (bucketIndex >= bucketMainTex.Length)
            {
                bucketIndex = bucketMainTex.Length - 1;
            }
            Sprite2D newBucket = new Sprite2D();
            newBucket.Centered = false;
            newBucket.Texture = bucketMainTex[bucketIndex];
            newBucket.RegionEnabled = true;
            newBucket.RegionRect = bucketUsedRegion;
            bucketContainer.AddChild(newBucket);

            // Left edges step by spacingWidth from the board's centre: 4 buckets with spacing 40
            // sit at -80,-40,0,40. The y offset puts the bucket bottoms at y=0.
            Vector2 newPos = new Vector2((i - boardSize / 2f) * data.spacingWidth, -bucketHeight);
            newBucket.Position = newPos;

            data.bucketPositions[i] = newPos;
            bucketSpriteList[i] = newBucket;
        }
        // Sides
        int sideTexIndex = Mathf.Min(bucketSideTex.Length - 1, isGolden ? 1 : 0);
        // The second side texture is used for golden boards when one exists, otherwise the first.
        int bucketWidth = bucketSideTex[sideTexIndex].GetWidth();
        int bucketHeight2 = bucketSideTex[sideTexIndex].GetHeight();
        // There is one side per bucket boundary, outer edges included, and subtracting half the
        // width centres each side on its boundary.
        for (int i = 0; i < boardSize + 1; i++)
        {
            Sprite2D newBucket = new Sprite2D();
            newBucket.Centered = false;
            newBucket.Texture = bucketSideTex[sideTexIndex];
            bucketContainer.AddChild(newBucket);
            newBucket.Position = new Vector2((i - boardSize / 2f) * data.spacingWidth - bucketWidth / 2, -bucketHeight2);
        }

        // Pins
        int pinIndex = 0;
        if (isMainBoard == true)
        {
            // The manager is reloaded before any pin is registered with it.
            pinManager.ReloadLevels();
        }
        // Row i holds i+1 pins, and skipFirstRowPins drops the last, widest row, the one nearest
        // the buckets.
        for (int i = 0; i < data.rows - (skipFirstRowPins ? 1 : 0); i++)
        {
            float pinYOffset = data.spacingWidth / 2;
            for (int j = 0; j < i + 1; j++)
            {
                Sprite2D newPin = new Sprite2D();
                if (isMainBoard == true)
                {
                    // Main-board pins get no texture here; they are handed to the manager with
                    // their running index.
                    pinManager.RegisterPin(newPin, pinIndex);
                }
                else
                {
                    newPin.Texture = pinTex;
                }
                bucketContainer.AddChild(newPin);
                // Each row is centred: with spacing 40, row 0 gives x=0 and row 1 gives -20 and
                // 20. The bottom row sits at -firstRowSpacing, and each row above it is
                // spacingHeight higher.
                newPin.Position = new Vector2(pinYOffset + (j - (i + 1) / 2f) * data.spacingWidth, -(data.rows - i - 1) * data.spacingHeight - data.firstRowSpacing);
                // The index runs on across rows, so pins are numbered from the top row down.
                pinIndex += 1;
            }
        }

        if (isMainBoard == true)
        {
            // Calculate Bucket Reservations
            BucketReservation.ChangeSize(boardSize, data);
        }


    }
}
