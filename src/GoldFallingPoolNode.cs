/*
 * Animates gold pieces falling along a parabola until they reach a floor line, then hands each one
 * to a resting pool. Each texture has its own pool of flat float records, nine floats per piece:
 * spawn position, rotation, spawn frame, landing time, velocities and multiplier. SpawnGold picks
 * a pool, CreateInstance solves for the landing time, OnUpdate moves landed pieces to
 * goldRestNode, and OnDraw draws in-flight pieces. Position is recomputed from the spawn values
 * each time rather than stepped.
 */
using System;
using System.Collections.Generic;
using Godot;

public partial class GoldFallingPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer> {
    /// <summary>
    /// Only pools with an index below this play the landing sound.
    /// </summary>
    private const int LAND_SFX_INDEX_COUNT = 4;

    [Export] protected Texture2D[] itemTexture;
    [Export] protected int zIndex = 1;
    [Export] protected int floorY = 520;
    [Export] private GoldRestingPoolNode goldRestNode;

    /// <summary>
    /// Offsets into each nine-float record; D_END holds the number of frames from spawn until
    /// landing.
    /// </summary>
    private const int D_X = 0, D_Y = 1, D_ROTATION = 2, D_FRAME = 3, D_END = 4, D_VEL_X = 5, D_VEL_Y = 6, D_R_VEL = 7, D_MUL = 8;

    /// <summary>
    /// Indexed by pool index, so it needs an entry for every texture.
    /// </summary>
    private static float[] yOffset = { 0, 1, 2, 3, 6, 8, 2 };

    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Node2D parent, int poolIndex) {
        // The last texture is drawn one z level above all the others.
        return new DrawImplRenderingServer(size, parent, itemTexture[poolIndex], poolIndex == itemTexture.Length - 1 ? zIndex + 1 : zIndex);
    }

    public override int GetArrayCount() {
        return itemTexture.Length;
    }

    public override int GetStartingSize() {
        return 10;
    }

    public override int GetDataStride() {
        return 9;
    }

    public void SpawnGold(float x, float y, long frame, float mul, bool sizeUp, bool shouldActuallyBePlatinum) {
        int arrayIndex = 0;
        if (shouldActuallyBePlatinum) {
            arrayIndex = itemTexture.Length - 1;
        } else {
            var score = DartCalc.GetScore(mul);
            if (score > 10) {
                // For example, a score of 2500 gives floor(log10) = 3, so pool 3; scores of 10 or
                // less stay in pool 0.
                arrayIndex = (int) Math.Floor(System.Numerics.BigInteger.Log10(score));
            }
            if (sizeUp) {
                arrayIndex++;
            }
            // The top limit is Length - 2 because the last texture is reserved for platinum.
            arrayIndex = Utils.clampI(arrayIndex, 0, itemTexture.Length - 2);
        }
        CreateInstance(x, y, frame, arrayIndex, mul);
    }

    private void CreateInstance(float x, float y, long frame, int poolIndex, float mul) {
        var velX = -GD.Randf() * 12.0f - 2.5f;
        var velY = -GD.Randf() * 7.5f + 1.0f;
        var rVel = GD.Randf() * 0.35f - 0.1f;

        var a = 0.512f; // accel
        var b = velY; // velocity

        // The piece moves as y + velY*t + 0.512*t², so landing means that expression equals floorY
        // - yOffset[poolIndex].
        var offset = y - floorY + yOffset[poolIndex];
        // This takes the root with the plus sign of a*t² + b*t + offset = 0; a start above the
        // landing line makes offset negative, so this root is positive.
        var t = (-b + Mathf.Sqrt(b * b - 4 * a * offset)) / (2 * a);

        var index = poolDataArray[poolIndex].CreateInstance(new []{x, y, GD.Randf() * 3.0f, frame, t, velX, velY, rVel, mul});
        // Each new piece gets a higher draw index, so it draws over older ones; the counter wraps
        // after one million.
        RenderingServer.CanvasItemSetDrawIndex(poolDrawArray[poolIndex].GetSpriteList()[index], unifiedDrawIndex++);
        if (unifiedDrawIndex > 1000000) {
            unifiedDrawIndex = 0;
        }
    }

    public override void OnUpdate(long frame, float[] input) {
        for (int k = 0; k < poolDataArray.Length; k++) {
            int count = poolDataArray[k].count;
            List<float> data = poolDataArray[k].GetData();

            // iterate backwards because we are deleting instances
            for (int i = count - 1; i >= 0; i--) {
                // Whole frames only; once the elapsed time passes the landing time, it is clamped
                // so the hand-off happens exactly at the landing point.
                float diffFrames = frame - data[DATA_STRIDE * i + D_FRAME];
                if (diffFrames > data[DATA_STRIDE * i + D_END]) {
                    diffFrames = data[DATA_STRIDE * i + D_END];

                    // create corpse
                    Vector2 pos = new Vector2(
                        data[DATA_STRIDE * i + D_X] + (data[DATA_STRIDE * i + D_VEL_X] * diffFrames),
                        data[DATA_STRIDE * i + D_Y] + (data[DATA_STRIDE * i + D_VEL_Y] * diffFrames + 0.512f * diffFrames * diffFrames)
                    );
                    float rot = data[DATA_STRIDE * i + D_ROTATION] + (data[DATA_STRIDE * i + D_R_VEL] * diffFrames);

                    if (k < LAND_SFX_INDEX_COUNT && WorldController.CURRENT_WORLD == 0) {
                        AudioManager.PlayAudio(Sfx.DARTS_GOLD_SMALL_LAND, 1f, 1f);
                    }
                    // The resting piece keeps the same pool index and multiplier.
                    goldRestNode.CreateInstance(pos, rot, k, data[DATA_STRIDE * i + D_MUL]);

                    // delete instance
                    poolDataArray[k].DeleteInstance(i);
                }
            }
        }
    }

    public override void OnDraw(long frame, float percentage) {
        // Nothing is drawn outside world 0, but OnUpdate still lands pieces there.
        if (WorldController.CURRENT_WORLD != 0) {
            return;
        }
        for (int k = 0; k < poolDataArray.Length; k++) {
            int count = poolDataArray[k].count;
            List<float> data = poolDataArray[k].GetData();
            List<Rid> spriteList = poolDrawArray[k].GetSpriteList();

            for (int i = 0; i < count; i++) {
                // Adding percentage gives a position between frames; clamping holds a landed piece
                // in place until OnUpdate removes it.
                float diffFrames = frame - data[DATA_STRIDE * i + D_FRAME] + percentage;
                if (diffFrames > data[DATA_STRIDE * i + D_END]) {
                    diffFrames = data[DATA_STRIDE * i + D_END];
                }
                Vector2 pos = new Vector2(
                    data[DATA_STRIDE * i + D_X] + (data[DATA_STRIDE * i + D_VEL_X] * diffFrames),
                    data[DATA_STRIDE * i + D_Y] + (data[DATA_STRIDE * i + D_VEL_Y] * diffFrames + 0.512f * diffFrames * diffFrames)
                );
                float rot = data[DATA_STRIDE * i + D_ROTATION] + (data[DATA_STRIDE * i + D_R_VEL] * diffFrames);
                Transform2D trot = new Transform2D(rot, pos);
                RenderingServer.CanvasItemSetTransform(spriteList[i], trot);
            }
        }
    }
}
