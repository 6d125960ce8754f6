/*
 * Animates balls being pulled from where they spawn to a portal at (0, portalY), with one pool per
 * ball texture. CreateInstance stores each ball as four floats (start frame, end frame, start X,
 * start Y) and sets its sprite's draw order. OnUpdate removes balls whose end frame has passed and
 * credits each one to the controller, while OnDraw eases every live sprite toward the portal. Once
 * vacuumCompleteReported is cleared, the first update that finds every pool empty reports
 * completion once.
 */
using Godot;
using System.Collections.Generic;

public partial class BallVacuumPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer>
{
    /// <summary>
    /// Y of the portal target; the target X is always 0, both for travel distance and for drawing.
    /// </summary>
    [Export]
    public int portalY = -291;
    [Export]
    public int gameIndex;
    [Export]
    protected Texture2D[] ballTexture;
    [Export]
    public PachinkoController controller;

    /// <summary>
    /// Travel speed in units per frame, which sets how many frames a ball needs to reach the
    /// portal.
    /// </summary>
    private const float MOVE_SPEED = 6;

    /// <summary>
    /// Starts true, so nothing is reported until other code clears it; OnUpdate sets it again after
    /// reporting.
    /// </summary>
    public bool vacuumCompleteReported = true;

    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Node2D parent, int index)
    {
        return new DrawImplRenderingServer(size, parent, ballTexture[index]);
    }

    public override int GetStartingSize()
    {
        return 10;
    }

    public override int GetDataStride()
    {
        return 4;
    }

    public override int GetArrayCount()
    {
        return ballTexture.Length;
    }

    public void CreateInstance(int type, float startFrame, float startX, float startY, int drawIndex)
    {
        float dy = startY - portalY;
        float distance = Mathf.Sqrt(startX * startX + dy * dy);
        // Duration is rounded up to whole frames: start (30, -251) with portalY -291 gives dy 40
        // and distance 50, and 50/6 = 8.33, so endFrame = startFrame + 9.
        float endFrame = startFrame + Mathf.Ceil(distance / MOVE_SPEED);
        int index = this.poolDataArray[type].CreateInstance(
            new float[] {
                startFrame,
                endFrame,
                startX,
                startY
            }
        );
        // The slot index returned by the data pool also addresses the sprite, so a type's data and
        // draw pools must stay index-aligned.
        RenderingServer.CanvasItemSetDrawIndex(this.poolDrawArray[type].GetSpriteList()[index], drawIndex);
    }

    public override void OnUpdate(long frame, float[] input)
    {
        bool complete = true;
        for(int i = 0; i < this.poolDataArray.Length; i++)
        {
            // The count is read before any deletions, so a pool that held balls this frame still
            // counts as incomplete, and completion is reported on a later update.
            int count = this.poolDataArray[i].count;
            List<float> data = this.poolDataArray[i].GetData();
            // Walking backward means a deletion at j only disturbs slots already visited; offset 1
            // of each record is its end frame.
            for(int j = count - 1; j >= 0; j--)
            {
                if(frame >= Mathf.Ceil(data[DATA_STRIDE * j + 1]))
                {
                    if (WorldController.CURRENT_WORLD == 2)
                    {
                        AudioManager.PlayAudio(Sfx.PACHI_VACUUM, 1, 1);
                    }
                    controller.AddBall(gameIndex);
                    this.poolDataArray[i].DeleteInstance(j);
                }
            }

            if(count > 0)
            {
                complete = false;
            }
        }

        if(!vacuumCompleteReported && complete)
        {
            vacuumCompleteReported = true;
            GD.Print("vacuumComplete");
            controller.VacuumComplete();
        }
    }

    public override void OnDraw(long frame, float percentage)
    {
        Vector2 targetPos = new Vector2(0, portalY);
        for(int i = 0; i < this.poolDataArray.Length; i++)
        {
            int count = this.poolDataArray[i].count;
            List<float> data = this.poolDataArray[i].GetData();
            List<Rid> sprites = this.poolDrawArray[i].GetSpriteList();
            for (int j = 0; j < count; j++)
            {
                // percentage is the fraction of the current frame that has passed, so balls move
                // smoothly between updates.
                float elapsed = frame - data[DATA_STRIDE * j] + percentage;
                Vector2 startPos = new Vector2(data[DATA_STRIDE * j + 2], data[DATA_STRIDE * j + 3]);
                float dur = data[DATA_STRIDE * j + 1] - data[DATA_STRIDE * j];

                // t runs from 0 at the start frame to 1 at the end frame; in the 9-frame example,
                // 4.5 frames in gives t = 0.5.
                float t = elapsed / dur;
                Vector2 pos = Utils.smoothstep(startPos, targetPos, t);
                Transform2D tr = new Transform2D(0, pos);
                RenderingServer.CanvasItemSetTransform(sprites[j], tr);
            }
        }
    }

    public void ClearAll()
    {
        for (int i = 0; i < this.poolDataArray.Length; i++)
        {
            this.poolDataArray[i].DeleteAll();
        }
    }
}
