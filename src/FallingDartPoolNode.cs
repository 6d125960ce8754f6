/*
 * Runs a pool of falling darts split into ten types, each with a texture and a flat array of seven
 * floats per dart. CreateInstance picks a random launch speed and spin, then works out how many
 * frames the dart takes to fall to y = 560. OnUpdate removes darts once that many frames have
 * passed. OnDraw moves each dart's canvas item along the same path for the current frame plus the
 * in-between fraction.
 */
using Godot;
using Godot.Collections;
using System.Linq;

public partial class FallingDartPoolNode : ObjectPoolArrayNode<DrawImplRenderingServer>
{
    /// <summary>
    /// Indexed by pool type, so it needs at least GetArrayCount() entries.
    /// </summary>
    [Export] protected Godot.Texture2D[] itemTexture;
    [Export] protected int zIndex = 1;
    public override DrawImplRenderingServer CreateObjectPoolDraw(int size, Node2D parent, int index)
    {
        return new DrawImplRenderingServer(size, parent, itemTexture[index], zIndex);
    }
    public override int GetStartingSize()
    {
        return 10;
    }

    /// <summary>
    /// Per-dart layout: x, y, rotation, spawn frame, vertical speed, spin per frame, frames until
    /// landing.
    /// </summary>
    public override int GetDataStride()
    {
        return 7;
    }
    public override int GetArrayCount()
    {
        return 10;
    }
    public void CreateInstance(int type, float x, float y, float rotationRadians, long frame)
    {
        // Randf is in [0, 1], so the starting vertical speed is in [-3, 2] and the spin is in
        // [-0.1, 0.25].
        float _angle = -GD.Randf() * 5 + 2;
        float _angleRotation = (GD.Randf() * 0.35f - 0.1f);
        float gravity_for_canvas = 0.512f;
        float ySpaceBottom = (_angle * _angle);
        float ySpaceTop = y - 560;
        // Solves y + angle·t + g·t² = 560 for its positive root. For y = 400 and angle = 2: sqrt(4
        // + 4·0.512·160) ≈ 18.21, so t ≈ (−2 + 18.21) / 1.024 ≈ 15.8 frames.
        float t = (-_angle + Mathf.Sqrt(ySpaceBottom - 4 * gravity_for_canvas * (ySpaceTop))) / (2f * gravity_for_canvas);
        poolDataArray[type].CreateInstance(new float[] { x, y, rotationRadians, frame, _angle, _angleRotation, t });
    }
    public override void OnUpdate(long frame, float[] data)
    {
        for (int type = 0; type < poolDataArray.Length; type++)
        {
            var count = poolDataArray[type].count;
            var _data = poolDataArray[type].GetData();
            // Walking from the end means a deletion only touches entries that have already been
            // checked.
            for (int index = count - 1; index >= 0; index--)
            {

                if (frame - _data[DATA_STRIDE * index + 3] > _data[DATA_STRIDE * index + 6])
                {
                    poolDataArray[type].DeleteInstance(index);
                }
            }
        }
    }
    public override void OnDraw(long frame, float percentage)
    {
        // Outside world 0 the transforms are left as they are.
        if (WorldController.CURRENT_WORLD != 0)
        {
            return;
        }
        for (int type = 0; type < poolDataArray.Length; type++)
        {
            var count = poolDataArray[type].count;
            var _data = poolDataArray[type].GetData();
            var _list = poolDrawArray[type].GetSpriteList();
            for (int index = 0; index < count; index++)
            {
                float _frame = frame - _data[DATA_STRIDE * index + 3] + percentage;
                // Clamping to the landing time holds a dart at its landing spot until OnUpdate
                // deletes it.
                if (_frame > _data[DATA_STRIDE * index + 6])
                {
                    _frame = _data[DATA_STRIDE * index + 6];
                }
                float _moveLeft = Mathf.Min(3, _frame) * 7;
                // The dart drifts left by up to 21 px over its first 3 frames and then at (angle −
                // 3) px per frame. Its vertical motion uses the same 0.512 gravity as the
                // landing-time formula, so the two must change together.
                Vector2 pos = new Vector2(_data[DATA_STRIDE * index] - _moveLeft + (_data[DATA_STRIDE * index + 4] - 3) * _frame,
                _data[DATA_STRIDE * index + 1] + _data[DATA_STRIDE * index + 4] * _frame + (0.512f) * _frame * _frame);
                float rotate = _data[DATA_STRIDE * index + 2] + _data[DATA_STRIDE * index + 5] * _frame;
                Transform2D trans = new Transform2D(rotate, pos);
                RenderingServer.CanvasItemSetTransform(_list[index], trans);
            }
        }
    }

    public void updateTextures(Texture2D[] updatedTextureSet)
    {
        for (int type = 0; type < poolDataArray.Length; type++)
        {
            // updatedTextureSet needs an entry for every pool type.
            poolDrawArray[type].UpdateTexture(updatedTextureSet[type]);
        }
    }
}
