using Godot;
using Godot.Collections;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;

public partial class GoldRestingPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer>
{
    //-- let's functionally throw away our little bit of OOP, and also stride-ify the data we care about in our counts
    //px, py, rotation, mulValue
    //we have 2 branches of data for gold, platinum form separately
    //teal gold, reddish plat for example, sfxToUse

    [Export] protected new Texture2D[] itemTexture;
    [Export] protected int zIndex = 2;
    private static Sfx[] sfxToUse = new Sfx[7] { Sfx.DARTS_GOLD_SMALL, Sfx.DARTS_GOLD_SMALL, Sfx.DARTS_GOLD_MED, Sfx.DARTS_GOLD_MED, Sfx.DARTS_GOLD_LARGE, Sfx.DARTS_GOLD_LARGE, Sfx.DARTS_GOLD_MED };
    [Export] public SpriteNumberPoolNode numberPoolNode;
    [Export] public SpriteNumberPoolNode numberPoolNodePlat;
    public static Rect2 mouseArea = new Rect2(356, 445, 500, 75);
    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Node2D parent, int index)
    {
        // The last texture array, platinum, draws one z level above the gold arrays.
        return new DrawImplRenderingServer(size, parent, itemTexture[index], index == itemTexture.Length - 1 ? zIndex + 1 : zIndex);
    }

    public override int GetArrayCount()
    {
        return itemTexture.Length;
    }

    public override int GetStartingSize()
    {
        return 10;
    }

    public override int GetDataStride()
    {
        // Must match the four floats CreateInstance writes: x, y, rotation, multiplier. The +1 and
        // +3 offsets in OnUpdate rely on this order.
        return 4;// base.GetDataStride() + add stride per extra thing you need
    }
    public void CreateInstance(Vector2 pos, float rotationRadians, int index, float mul)
    {
        // Outside world 0, a gold array (not the last, platinum one) holding more than 128 pieces
        // pays its score at once instead of spawning another piece. Platinum always spawns.
        if (WorldController.CURRENT_WORLD != 0 && poolDataArray[index].count > 128 && index != poolDataArray.Length - 1)
        {
            //we have to also award them their value of currency, instead of instantiating another gold hit, only while not in darts

            BigInteger finalValue = DartCalc.GetScore(mul);
            PlayerDataManager.AddCurrency(0, finalValue);
            return;
        }
        int idx = poolDataArray[index].CreateInstance(new float[] { pos.X, pos.Y, rotationRadians, mul });
        //use index to determine which multiplier graphic you have
        Transform2D transform = new Transform2D(rotationRadians, pos);

        //unlike our gold bags, we do the rotation upon creation, and then do not change every frame, because this time around we aren't doing any rotation! sorry
        Rid rid = poolDrawArray[index].GetSpriteList()[idx];
        RenderingServer.CanvasItemSetTransform(rid, transform);
        //for the sake of overall consistency, we'll keep doing the unified draw index just in case
        RenderingServer.CanvasItemSetDrawIndex(rid, unifiedDrawIndex++);
        // The draw index wraps after 1000000, so later pieces draw on top until the wrap.
        if (unifiedDrawIndex > 1000000)
        {
            unifiedDrawIndex = 0;
        }
    }
    //WE DO NOT MOVE THESE BAD BOYS! LET THEM RESET, from what we must decide is their auto-bagging location
    //BUT we apply a little, little bit of centering to where we click, so that those that hit more towards the notch of a dart still might get awarded
    //we also now check that the muse is INSIDE the rect we declared for the staging area before awarding anything
    public override void OnUpdate(long frame, float[] input)
    {
        if(WorldController.CURRENT_WORLD != 0)
        {
            return;
        }
        Vector2 mousePos = poolParent.GetGlobalMousePosition();
        // Nothing is collected unless the pointer is inside the staging rect, even when it passes
        // over a piece.
        if (!mouseArea.HasPoint(mousePos))
        {
            return;
        }
        
        for (int i = 0; i < poolDataArray.Length; i++)
        {
            int ctr = poolDataArray[i].count;
            List<float> pd = poolDataArray[i].GetData();
            // Counts down from a count read once, so DeleteInstance(pieceIndex) can run mid-loop
            // while the lower indices still wait to be checked.
            for (int pieceIndex = ctr - 1; pieceIndex >= 0; pieceIndex--)
            {
                float deltaX = pd[DATA_STRIDE * pieceIndex] - mousePos.X;
                float deltaY = pd[DATA_STRIDE * pieceIndex + 1] - mousePos.Y;
                // Pickup radius is 30 px around the pointer, compared squared (900) to avoid a
                // square root.
                if (deltaX * deltaX + deltaY * deltaY < (15 + 15) * (15 + 15))
                {
                    //award the bigInteger
                    if (i == poolDataArray.Length - 1)
                    {
                        BigInteger anumber = DartCalc.GetPlat(pd[DATA_STRIDE*pieceIndex+3]);
                        PlayerDataManager.AddSecretCurrency(0, anumber);
                        // The number spawns between 45 and 9 px above the piece, because
                        // GD.Randf() gives 0 to 1 and 36 of jitter is added to -45.
                        numberPoolNodePlat.CreateInstance(new Vector2(pd[DATA_STRIDE * pieceIndex], pd[DATA_STRIDE * pieceIndex + 1]-45+GD.Randf()*36), frame, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(anumber) + "i"));
                    }
                    else
                    {
                        BigInteger anumber = DartCalc.GetScore(pd[DATA_STRIDE*pieceIndex+3]);
                        PlayerDataManager.AddCurrency(0, anumber);
                        numberPoolNode.CreateInstance(new Vector2(pd[DATA_STRIDE * pieceIndex], pd[DATA_STRIDE * pieceIndex + 1]-45+GD.Randf()*36), frame, SpriteNumberManager.StringToIndexArray(CurrencyManager.GetBigIntForDisplay(anumber)+"i"));
                    }
                    //we will almost always need an audio cue that depends on our list we hit
                    if (WorldController.CURRENT_WORLD == 0)
                    {
                        // The sound is picked by array index, so sfxToUse needs an entry for every
                        // texture array. It holds seven.
                        AudioManager.PlayAudio(sfxToUse[i], 1.0f, 1.0f);
                    }
                    poolDataArray[i].DeleteInstance(pieceIndex);
                }
            }
        }
    }
    public override void OnDraw(long frame, float percentage)
    {
    }

    internal bool HasGoldOnGround()
    {
        for (int i = 0; i < poolDataArray.Length; i++)
        {
            if (poolDataArray[i].count > 0)
            {
                return true;
            }
        }
        return false;
    }

    internal Vector2 GetFirstGoldPosition()
    {
        for (int i = 0; i < poolDataArray.Length; i++)
        {
            if (poolDataArray[i].count > 0)
            {
                // Offsets 0 and 1 are the first stored piece's x and y. Returns the origin when
                // every array is empty.
                return new Vector2(poolDataArray[i].GetData()[0], poolDataArray[i].GetData()[1]);
            }
        }
        return new Vector2(0, 0);
    }
}
