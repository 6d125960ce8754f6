/*
 * Simulates pachinko balls as rows of floats in one object pool per ball texture and draws each
 * ball through a RenderingServer canvas item. CreateBall fixes a ball's whole left/right path up
 * front as a bit mask and stores it with its start and end frames. OnUpdate advances a private
 * frame counter, reports pin hits to the pin manager as bounces pass, and hands finished balls to
 * the controller with their bucket. OnDraw works out each position from elapsed time alone: an
 * accelerating drop from portalY, then one parabolic hop per row using coefficients from
 * lagrangeSolver. While paused the counter stops, so all ball timing freezes with it.
 */
using Godot;
using System;
using System.Collections.Generic;
using BigInteger = System.Numerics.BigInteger;
using static BallVacuumPoolNode;
using static Utils;

public partial class BallPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer>
{
    /// <summary>
    /// Vertical units per internal frame during the drop from portalY down to the ball's endY.
    /// </summary>
    private const float DROP_SPEED = 4.5f;

    /// <summary>
    /// Data slots 5 to 8 of each instance: the last bounce whose pin hit was reported, the start
    /// offset, the summed pin spawn value, and the last bounce that played a sound. Slots 5 and 8
    /// start at -1 so bounce 0 still counts as new.
    /// </summary>
    private const int IND_CURRENT_ROW = 5;
    private const int IND_START_OFFSET = 6;
    private const int IND_PIN_GAIN = 7;
    private const int IND_PIN_AUDIO = 8;

    /// <summary>
    /// Added to half the texture height when placing endY, so the ball rests on top of a pin rather
    /// than on its centre.
    /// </summary>
    private const float halfPinSize = 9f;

    [Export]
    public int portalY = -291;

    [Export]
    public int gameIndex;

    [Export]
    public int overrideBucket = -1;

    [Export]
    public float bounceDuration;

    [Export]
    public Texture2D[] ballTexture;

    [Export]
    public PachinkoData pachinkoData;

    [Export]
    public PachinkoController controller;

    [Export]
    public BallVacuumPoolNode ballVacuumPoolNode;

    [Export]
    public PachinkoPinManager pinManager;


    /// <summary>
    /// Ball clock, counted in update ticks. It only advances while not paused, and every stored
    /// start and end frame is measured against it.
    /// </summary>
    private long internalFrame;
    private float internalFrameDuration;

    public bool paused;
    public bool queueVacuum;

    /// <summary>
    /// Coefficients [a, b, c] of a*t*t + b*t + c for the y offset of a normal hop (t from 0 to 1).
    /// endSolution is the same curve but lands at firstRowSpacing instead.
    /// </summary>
    private float[] quadSolution;
    private float[] endSolution;


    /// <summary>
    /// Each pool index has its own texture, so a ball type is both a pool index and an index into
    /// ballTexture.
    /// </summary>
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
        return 9;
    }

    public override int GetArrayCount()
    {
        return ballTexture.Length;
    }

	/// <summary>
	/// The hop coefficients must exist before OnDraw or VacuumAll runs.
	/// </summary>
	public override void _Ready()
	{
        UpdateCalculationsOnDataChange();
    }

    /// <summary>
    /// Must be called again whenever spacingHeight or firstRowSpacing changes. Worked example with
    /// spacingHeight 20: the points (0,0), (0.5,-10), (1,20) give a=80, b=-60, c=0. The hop rises
    /// 10 units (y is down) at mid-bounce and lands one row lower.
    /// </summary>
    public void UpdateCalculationsOnDataChange()
    {
        float[] pos = {
           0, 0,
           0.5f, -pachinkoData.spacingHeight / 2,
           1, pachinkoData.spacingHeight };

        quadSolution = lagrangeSolver(pos);

        // Index 5 is the third point's y, so only the landing height differs for the last hop.
        pos[5] = pachinkoData.firstRowSpacing;
        endSolution = lagrangeSolver(pos);
    }

    /// <summary>
    /// Returns false while paused or before the pools exist. The start is taken from internalFrame,
    /// so timing uses the node's own clock, and type must be a valid pool index.
    /// </summary>
    public bool CreateBall(int type, float frame, int startOffset, bool immediateBounce = false)
    {
        if (paused)
        {
            return false;
        }
        if (poolDataArray == null || poolDataArray[type] == null)
        {
            return false;
        }

        CreateInstance(type, internalFrame, startOffset, immediateBounce);

        return true;
    }

    private void CreateInstance(int type, float startFrame, int startOffset, bool immediateBounce)
    {
        // A ball entering off-centre skips one row per step of offset.
        int rows = pachinkoData.rows - Mathf.Abs(startOffset);
        // Y where the drop ends and hopping starts. It sits higher by one spacingHeight per row to
        // traverse plus firstRowSpacing, so the hops end at the bottom row.
        float endY = -(ballTexture[type].GetHeight() / 2 + halfPinSize) - (rows - 1) * pachinkoData.spacingHeight - pachinkoData.firstRowSpacing;

        // Worked example: with portalY -291 and endY -200, the drop takes 91 / 4.5 ≈ 20.2 frames.
        float startDuration = Math.Abs(endY - portalY) / DROP_SPEED;

        // Moving the start back by the drop time makes the first hop begin at the current frame.
        if (immediateBounce)
        {
            //Pin might get out of sync with the frame, compensate for that here
            startFrame -= startDuration;
        }

        float endFrame = startFrame + (bounceDuration * rows) + startDuration; //Extra + fall

        bool destroyed = false;

        int directionSequence = 0;
        int currentOffset = startOffset;
        // Picks every hop now. Bit i of directionSequence is set when hop i goes right, so
        // OnUpdate and OnDraw can replay the path from the mask alone.
        for (int i = 0; i < rows; i++)
        {
            double chance = 0.5f;
            if (pachinkoData.destroyOffRail)
            {
                // At offset ±1 the attribute becomes the chance of stepping back toward the
                // centre. At +1 that means going left, hence 1 - chance.
                if (Math.Abs(currentOffset) == 1)
                {
                    chance = PlayerDataManager.GetAttribute(AttributeIndex.PACHI_GREEN_DICE_SURVIVE_CHANCE);
                    if (currentOffset > 0)
                    {
                        chance = 1 - chance;
                    }
                }
            }
            bool isRight = GD.Randf() < chance;
            // The maximumLeft and maximumRight limits (ignored when negative) force the ball back
            // once its offset reaches them. The right limit is checked last and wins if both
            // apply.
            if (pachinkoData.maximumLeft >= 0 && currentOffset <= 0 && -currentOffset >= pachinkoData.maximumLeft)
            {
                isRight = true;
            }
            if (pachinkoData.maximumRight >= 0 && currentOffset >= 0 && currentOffset >= pachinkoData.maximumRight)
            {
                isRight = false;
            }

            directionSequence = directionSequence | (isRight ? (1 << i) : 0);

            currentOffset += isRight ? 1 : -1;

            // Off-rail means the offset reached ±2. The ball's life ends after this hop, and the
            // remaining bits stay zero.
            if (pachinkoData.destroyOffRail && Math.Abs(currentOffset) >= 2) //Must be last frame
            {
                endFrame = startFrame + (bounceDuration * (i + 1)) + startDuration;
                destroyed = true;

                break;
            }
        }


        // The nine slots are start frame, end frame, endY, path mask, destroyed flag, last
        // pin-reported bounce, start offset, pin spawn total and last sounded bounce.
        int dataIndex = poolDataArray[type].CreateInstance(new float[] {
                                                         startFrame, endFrame, endY,
                                                         directionSequence, (destroyed ? 1 : 0),
                                                         -1, startOffset,
                                                         0,
                                                         -1});

        Rid spriteIndex = poolDrawArray[type].GetSpriteList()[dataIndex];
        // Each new ball gets a lower draw index than the one before. The counter restarts at 10000
        // when it reaches 0.
        RenderingServer.CanvasItemSetDrawIndex(spriteIndex, unifiedDrawIndex--);

        if (unifiedDrawIndex <= 0)
        {
            unifiedDrawIndex = 10000;
        }

        // OnDraw fades destroyed balls through self-modulate, so this sprite slot is set back to
        // DEFAULT_COLOR.
        if (pachinkoData.destroyOffRail)
        {
            RenderingServer.CanvasItemSetSelfModulate(spriteIndex, DEFAULT_COLOR);
        }
    }

    public override void OnUpdate(long frame, float[] input)
    {
        if (paused)
        {
            return;
        }

        // Any non-negative value in input[1] vacuums every ball before this tick's movement.
        if (input[1] >= 0)
        {
            VacuumAll(frame);
        }

        internalFrame++;

        for (int index = 0; index < poolDataArray.Length; index++)
        {
            int instanceCount = poolDataArray[index].count;
            List<float> dataArray = poolDataArray[index].GetData();

            // Walks backward so that deleting the instance at count does not shift entries still
            // to be visited.
            for (int count = instanceCount - 1; count >= 0; count--)
            {
                if (internalFrame >= Mathf.Ceil(dataArray[DATA_STRIDE * count + 1]))
                {
                    // Destroyed balls are deleted without being reported to the controller.
                    if (dataArray[DATA_STRIDE * count + 4] <= 0)
                    {
                        int startOffset = Mathf.RoundToInt(dataArray[DATA_STRIDE * count + 6]);

                        // bucketIndex counts right moves from max(startOffset, 0). signedIndex is
                        // the net displacement. Worked example: 8 rows, offset 0, mask 0b00000111
                        // gives bucket 3 and signed index 3 - 5 = -2.
                        int bucketIndex = (startOffset > 0) ? startOffset : 0;
                        int signedIndex = startOffset;

                        if (overrideBucket >= 0)
                        {
                            bucketIndex = overrideBucket;
                        }
                        else
                        {
                            int directionSequence = (int)dataArray[DATA_STRIDE * count + 3];

                            for (int i = 0; i < (pachinkoData.rows - Mathf.Abs(startOffset)); i++)
                            {
                                bucketIndex += ((directionSequence & (1 << i)) > 0) ? 1 : 0;
                                signedIndex += ((directionSequence & (1 << i)) > 0) ? 1 : -1;
                            }
                        }

                        // X of the bucket centre relative to the pool parent. With 8 rows, bucket
                        // 3 sits half a spacingWidth left of the middle.
                        Vector2 pos = poolParent.Position + new Vector2(pachinkoData.spacingWidth * (bucketIndex - (pachinkoData.rows / 2f)), 0);
                        controller.BallHit(frame, gameIndex, bucketIndex, signedIndex, index, dataArray[DATA_STRIDE * count + 7], pos);
                    }

                    poolDataArray[index].DeleteInstance(count);
                }
                else if (pinManager != null)
                {
                    // Pin hits only begin once the drop from portalY is over.
                    float durationOffset = internalFrame - dataArray[DATA_STRIDE * count];

                    float startDuration = Math.Abs(dataArray[DATA_STRIDE * count + 2] - portalY) / DROP_SPEED;

                    float timePassed = durationOffset - startDuration;

                    if (timePassed >= 0)
                    {
                        float startOffset = dataArray[DATA_STRIDE * count + 6];

                        int bounceIndex = Mathf.FloorToInt(timePassed / bounceDuration);

                        // Clamped to the last row so a ball waiting for its end frame keeps
                        // hitting the same final pin index.
                        if (bounceIndex > (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset))
                        {
                            bounceIndex = (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset);
                        }

                        // Only the current bounce is reported. If several rows pass in one tick,
                        // the skipped rows get no OnPinHit call.
                        if (bounceIndex > dataArray[DATA_STRIDE * count + 5])
                        {
                            int directionSequence = (int)dataArray[DATA_STRIDE * count + 3];

                            int pinIndex = (int)startOffset;
                            for (int i = 0; i < bounceIndex; i++)
                            {
                                pinIndex += ((directionSequence & (1 << i)) > 0) ? 1 : -1;
                            }

                            // The row passed includes the rows skipped by the start offset. The
                            // pin index is the ball's horizontal position in half-spacing steps.
                            long spawnValue = pinManager.OnPinHit((int)(bounceIndex + Mathf.Abs(startOffset)), pinIndex);

                            dataArray[DATA_STRIDE * count + 5] = bounceIndex;
                            dataArray[DATA_STRIDE * count + 7] += spawnValue;
                        }
                    }
                }
            }
        }

        // A vacuum requested through queueVacuum runs after this tick's movement and reports.
        if (queueVacuum)
        {
            queueVacuum = false;
            VacuumAll(frame);
        }
    }

    /// <summary>
    /// Only draws in the pachinko world. The time includes the sub-tick percentage, so motion is
    /// interpolated between updates.
    /// </summary>
    public override void OnDraw(long frame, float percentage)
    {
        if (WorldController.CURRENT_WORLD != WorldController.PACHI)
        {
            return;
        }

        if (paused)
        {
            return;
        }

        for (int index = 0; index < poolDataArray.Length; index++)
        {
            int instanceCount = poolDataArray[index].count;
            List<float> dataArray = poolDataArray[index].GetData();

            List<Rid> spriteArray = poolDrawArray[index].GetSpriteList();

            for (int count = 0; count < instanceCount; count++)
            {
                float durationOffset = internalFrame - dataArray[DATA_STRIDE * count] + percentage;

                float startDuration = Math.Abs(dataArray[DATA_STRIDE * count + 2] - portalY) / DROP_SPEED;

                float timePassed = durationOffset - startDuration;

                Vector2 pos;
                float startOffset = dataArray[DATA_STRIDE * count + 6];
                if (timePassed < 0)
                {
                    float percent = durationOffset / startDuration;
                    // verticalPercent = 0.5 * a^2 + 0.5 * a
                    float verticalPercent = ((percent * percent) + percent) / 2;
                    float newX = startOffset * pachinkoData.spacingWidth / 2;
                    float newY = portalY + ((dataArray[DATA_STRIDE * count + 2] - portalY) * verticalPercent);

                    pos = new Vector2(newX, newY);
                }
                else
                {
                    // overrideBouncePercent is the 0–1 progress through the current hop.
                    int bounceIndex = Mathf.FloorToInt(timePassed / bounceDuration);
                    float overrideBouncePercent = (timePassed % bounceDuration) / bounceDuration;

                    // Past the last row the ball holds at the end of its final hop until OnUpdate
                    // removes it.
                    if (bounceIndex > (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset))
                    {
                        bounceIndex = (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset);
                        overrideBouncePercent = 1f;
                    }

                    int directionSequence = (int)dataArray[DATA_STRIDE * count + 3];

                    float multiplier = ((directionSequence & (1 << bounceIndex)) > 0) ? 1 : -1;

                    if(bounceIndex > 20)
                    {
                        throw new Exception("Too much bounce");
                    }

                    // Slot 8 makes each bounce play its sound once, even though OnDraw runs many
                    // times per bounce.
                    if (dataArray[DATA_STRIDE * count + 8] < bounceIndex)
                    {
                        dataArray[DATA_STRIDE * count + 8] = bounceIndex;
                        PlayAudio(Sfx.PACHI_BALL_BOUNCE);
                    }

                    //2nd order polynomial of time
                    float startingX = startOffset;
                    // Replays the earlier hops to find the current column in half-spacing units.
                    // Example: offset 0 and mask 0b01 at bounce 2 gives 1 - 1 = 0.
                    for (int i = 0; i < bounceIndex; i++)
                    {
                        startingX += ((directionSequence & (1 << i)) > 0) ? 1 : -1;
                    }
                    // The final hop lands at firstRowSpacing instead of a full spacingHeight.
                    float[] solution = bounceIndex >= (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset) ? endSolution : quadSolution;

                    pos = new Vector2(startingX * pachinkoData.spacingWidth / 2, dataArray[DATA_STRIDE * count + 2] + bounceIndex * pachinkoData.spacingHeight)
                          + new Vector2(multiplier * overrideBouncePercent * pachinkoData.spacingWidth / 2, (solution[0] * overrideBouncePercent * overrideBouncePercent) + (solution[1] * overrideBouncePercent) + solution[2]);
                }

                Transform2D transform2D = new Transform2D(0, pos);

                RenderingServer.CanvasItemSetTransform(spriteArray[count], transform2D);

                // Destroyed balls fade out over their last bounceDuration before the end frame.
                // Alpha is only applied once it drops below 1.
                if (pachinkoData.destroyOffRail && dataArray[DATA_STRIDE * count + 4] > 0)
                {
                    float alpha = (dataArray[DATA_STRIDE * count + 1] - internalFrame + percentage) / bounceDuration;

                    if (alpha < 1)
                    {
                        RenderingServer.CanvasItemSetSelfModulate(spriteArray[count], new Color(1f, 1f, 1f, alpha));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every ball with no report to the controller and no refund.
    /// </summary>
    public void ClearAll()
    {
        for (int index = 0; index < poolDataArray.Length; index++)
        {
            poolDataArray[index].DeleteAll();
        }
    }


    /// <summary>
    /// Turns every live ball into a vacuum instance at its current position, then empties the
    /// pools. The node stays paused until Resume is called.
    /// </summary>
    private void VacuumAll(long frame)
    {
        if (ballVacuumPoolNode == null)
        {
            return;
        }

        Pause();

        for (int index = 0; index < poolDataArray.Length; index++)
        {
            int instanceCount = poolDataArray[index].count;
            List<float> dataArray = poolDataArray[index].GetData();

            List<Rid> spriteArray = poolDrawArray[index].GetSpriteList();

            for (int count = 0; count < instanceCount; count++)
            {
                // This position code repeats OnDraw's without interpolation or sound, so changes
                // to the ball motion must be made in both places.
                float durationOffset = internalFrame - dataArray[DATA_STRIDE * count];

                float startDuration = Math.Abs(dataArray[DATA_STRIDE * count + 2] - portalY) / DROP_SPEED;

                float timePassed = durationOffset - startDuration;

                Vector2 pos;

                float startOffset = dataArray[DATA_STRIDE * count + 6];

                if (timePassed < 0)
                {
                    float percent = durationOffset / startDuration;
                    // verticalPercent = 0.5 * a^2 + 0.5 * a
                    float verticalPercent = ((percent * percent) + percent) / 2;
                    float newX = startOffset * pachinkoData.spacingWidth / 2;
                    float newY = portalY + ((dataArray[DATA_STRIDE * count + 2] - portalY) * verticalPercent);

                    pos = new Vector2(newX, newY);
                }
                else
                {
                    int bounceIndex = Mathf.FloorToInt(timePassed / bounceDuration);
                    float overrideBouncePercent = (timePassed % bounceDuration) / bounceDuration;

                    if (bounceIndex > (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset))
                    {
                        bounceIndex = (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset);
                        overrideBouncePercent = 1f;
                    }

                    int directionSequence = (int)dataArray[DATA_STRIDE * count + 3];

                    float multiplier = ((directionSequence & (1 << bounceIndex)) > 0) ? 1 : -1;

                    if (bounceIndex > 20)
                    {
                        throw new Exception("Too much bounce");
                    }

                    //2nd order polynomial of time
                    float startingX = startOffset;
                    for (int i = 0; i < bounceIndex; i++)
                    {
                        startingX += ((directionSequence & (1 << i)) > 0) ? 1 : -1;
                    }
                    float[] solution = bounceIndex >= (pachinkoData.rows - 1) - (int)Mathf.Abs(startOffset) ? endSolution : quadSolution;

                    pos = new Vector2(startingX * pachinkoData.spacingWidth / 2, dataArray[DATA_STRIDE * count + 2] + bounceIndex * pachinkoData.spacingHeight)
                    + new Vector2(multiplier * overrideBouncePercent * pachinkoData.spacingWidth / 2, (solution[0] * overrideBouncePercent * overrideBouncePercent) + (solution[1] * overrideBouncePercent) + solution[2]);
                }

                // The last argument counts down, so the first ball in each pool gets instanceCount
                // and the last gets 1.
                ballVacuumPoolNode.CreateInstance(index, frame, pos.X, pos.Y, instanceCount - count);
            }

            poolDataArray[index].DeleteAll();
        }

        // Clears the vacuum node's completion flag for the new batch.
        ballVacuumPoolNode.vacuumCompleteReported = false;
    }

    //Lagrange Solution polynomial
    //3 pairs of sets
    // Set 1 = (left, leftBounce), // Dip down
    // Set 2 = (mid, midBounced), // Jump up
    // Set 3 = (right, rightBounce) // Dip down
    // Linear then would result in
    // a = leftBounce / ((left - mid) * (left - right)) +
    //   rightBounce / ((right - left) * (right - mid)) +
    //   midBounce / ((mid - left) * (mid - right))
    // b = leftBounce * (-mid - right) / ((left - mid) * (left - right)) +
    //   rightBounce * (-left - mid) / ((right - left) * (right - mid)) +
    //   midBounce * (-left - right) / ((mid - left) * (mid - right))
    // c = leftBounce * (mid * right) / ((left - mid) * (left - right)) +
    //   rightBounce * (left * mid) / ((right - left) * (right - mid)) +
    //   midBounce * (left * right) / ((mid - left) * (mid - right))
    //
    //X = [left, mid, right]
    //Y = [leftBounce, midBounce, rightBounce]
    public static float[] lagrangeSolver(float[] positions)
    {
        // Expects three (x, y) pairs with distinct x values; equal x values divide by zero. Each
        // term expands y_i * (x - x_A)(x - x_B) / ((x_i - x_A)(x_i - x_B)) into x², x and constant
        // parts.
        float[] solution = new float[3] { 0, 0, 0 };
        for (int i = 0; i < 3; i++)
        {
            int A = (i + 1) % 3, B = (i + 2) % 3;
            float product = positions[i * 2 + 1] / ((positions[i * 2] - positions[A * 2]) * (positions[i * 2] - positions[B * 2]));
            solution[0] += product;
            solution[1] += product * (-positions[A * 2] - positions[B * 2]);
            solution[2] += product * (positions[A * 2] * positions[B * 2]);
        }

        return solution;
    }

    public void Pause()
    {
        paused = true;
    }

    internal void Resume()
    {
        paused = false;
    }

    /// <summary>
    /// Looks only at the first pool, so balls of other types do not count.
    /// </summary>
    internal bool IsDone()
    {
        return poolDataArray[0].count <= 0;
    }

    internal void RefundAll(BallSpawnerMain ballSpawnerMain)
    {
        // Pool i is worth 10^i balls. For example, 3 balls in pool 2 refund 300. BigInteger keeps
        // the growing power of ten from overflowing.
        BigInteger incrementValue = 1;

        if(poolDataArray == null)
        {
            return;
        }

        for (int i = 0; i < poolDataArray.Length; i++)
        {
            ballSpawnerMain.AdjustBallCount(poolDataArray[i].count * incrementValue);
            incrementValue *= 10;

            poolDataArray[i].DeleteAll();
        }
    }

    /// <summary>
    /// Sound is dropped when the pachinko world is not showing.
    /// </summary>
    private void PlayAudio(Sfx audioSfx)
    {
        if (WorldController.CURRENT_WORLD != WorldController.PACHI)
        {
            return;
        }

        AudioManager.PlayAudio(audioSfx, 1, 1f);
    }
}
