/*
 * Runs pooled sparkle particles, each stored as nine floats: birth frame, lifetime, starting angle
 * (stored as gravity), spin rate, x, y and RGB. CreateInstance randomizes and appends an entry.
 * OnUpdate drops expired ones, and OnDraw sets each sprite's transform and colour.
 */
using Godot;
using System;
using System.Collections.Generic;

public partial class SparklePoolNode : ObjectPoolNode<DrawImplRenderingServer>
{
    [Export]
    public Texture2D itemTexture;
    [Export]
    public Material material;

    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Node2D parent)
    {
		return new DrawImplRenderingServer(size, parent, itemTexture, 0);
    }

    public override int GetDataStride()
    {
        // Must equal the length of the array built in CreateInstance.
        return 9;
    }

    public override int GetStartingSize() { return 10; }

    public void CreateInstance(float x, float y, long frame, Color rgb)
    {
        float life = 5 + 7*GD.Randf();
        float gravity = 3*GD.Randf();
        x += GD.Randf() * 10 - 5;
        y += GD.Randf() * 10 - 5;
        // Lifetime is 5 to 12 frames, and position is jittered by up to 5 units on each axis.
        int index = poolData.CreateInstance(new float[] {
            frame,
            life,
            gravity,
            GD.Randf() - 0.5f,
            x,
            y,
            rgb.R,
            rgb.G,
            rgb.B
        });
        // The returned index selects the matching sprite for the shared material.
        RenderingServer.CanvasItemSetMaterial(poolDraw.GetSpriteList()[index], material.GetRid());
    }
    public override void OnUpdate(long frame, int count, List<float> dataArray)
    {
        for (int i=count-1; i>=0; i--)
        {
            // A particle expires once elapsed frames exceed its lifetime; one born at frame 100
            // with life 8 is removed at frame 109.
            if (frame - dataArray[DATA_STRIDE*i] > dataArray[DATA_STRIDE*i + 1])
            {
                poolData.DeleteInstance(i);
            }
        }
    }
    public override void OnDraw(long frame, float percentage, int count, List<float> dataArray)
    {
        List<Rid> rids = poolDraw.GetSpriteList();
        for (int i = 0; i < count; i++)
        {
            // Adding the fractional percentage between updates smooths motion between frames.
            float t = frame - dataArray[DATA_STRIDE*i] + percentage;
            float life = dataArray[DATA_STRIDE*i + 1];
            Vector2 pos = new Vector2(
                dataArray[DATA_STRIDE*i + 4],
                dataArray[DATA_STRIDE*i + 5]
            );
            // Angle starts at the stored gravity value (0 to 3) and turns by the spin rate (−0.5
            // to 0.5) per frame.
            float rotation = dataArray[DATA_STRIDE*i + 2] - dataArray[DATA_STRIDE*i + 3]*t;
            Transform2D t2d = new Transform2D(rotation, pos);
            RenderingServer.CanvasItemSetTransform(rids[i], t2d);
            // Alpha fades in over 3 frames and then falls to zero at end of life; t=4, life 10
            // gives 1−0.4=0.6.
            RenderingServer.CanvasItemSetSelfModulate(rids[i], new Color(
                dataArray[DATA_STRIDE*i + 6],
                dataArray[DATA_STRIDE*i + 7],
                dataArray[DATA_STRIDE*i + 8],
                Math.Max(0, Math.Min(1, t/3) - t/life)
            ));
        }
    }
}
