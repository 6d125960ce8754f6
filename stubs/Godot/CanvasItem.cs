// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// 2D nodes: CanvasItem, Node2D and its kinds. Properties keep their values; nothing is drawn.
using System;

namespace Godot;

public partial class CanvasItem : Node
{
    public enum TextureFilterEnum : long
    {
        ParentNode = 0,
        Nearest = 1,
    }

    internal CanvasItem() { }

    private bool _visible = true;
    private bool _redrawPending = true;
    private Rid _canvasItem;

    public bool Visible
    {
        get => _visible;
        set
        {
            if (_visible == value) return;
            _visible = value;
            if (value) _redrawPending = true;
            EmitSignal("visibility_changed");
        }
    }

    public Color Modulate { get; set; } = Colors.White;
    public Color SelfModulate { get; set; } = Colors.White;
    public int ZIndex { get; set; }
    public TextureFilterEnum TextureFilter { get; set; } = TextureFilterEnum.ParentNode;
    public Material Material { get; set; }

    public void Show() => Visible = true;
    public void Hide() => Visible = false;

    /// <summary>Visible, and so are all CanvasItem parents, and the node is inside the tree.</summary>
    public bool IsVisibleInTree()
    {
        if (!IsInsideTree()) return false;
        for (Node n = this; n is CanvasItem item; n = n.GetParent())
            if (!item._visible) return false;
        return true;
    }

    public Rid GetCanvasItem()
    {
        if (!_canvasItem.IsValid) _canvasItem = Rid.New();
        return _canvasItem;
    }

    /// <summary>_Draw is called at the end of the next Process step (if visible in the tree).</summary>
    public void QueueRedraw() => _redrawPending = true;

    public virtual void _Draw() { }

    internal void DrawIfPending()
    {
        if (!_redrawPending || !IsVisibleInTree()) return;
        _redrawPending = false;
        _Draw();
        EmitSignal("draw");
    }

    internal override void OnEnterTree() => _redrawPending = true;

    /// <summary>
    /// Draws nothing and records nothing here, even when called from _Draw; in Godot it queues a
    /// rectangle for this item's next draw.
    /// </summary>
    public void DrawRect(Rect2 rect, Color color, bool filled = true, float width = -1f, bool antialiased = false) { }

    /// <summary>
    /// Also a no-op here, while Godot queues the texture for drawing, so a test sees no effect of
    /// the call.
    /// </summary>
    public void DrawTextureRect(Texture2D texture, Rect2 rect, bool tile, Color? modulate = null, bool transpose = false) { }

    /// <summary>
    /// Returns the viewport's mouse position unchanged, where Godot maps it through the inverse of
    /// the canvas transform; the two agree while that transform is the identity.
    /// </summary>
    public Vector2 GetGlobalMousePosition() => GetViewport()?.GetMousePosition() ?? Vector2.Zero;

    internal virtual Transform2D LocalTransform => Transform2D.Identity;

    /// <summary>The transforms of this item and its CanvasItem parents, combined.</summary>
    public Transform2D GetGlobalTransform() => ParentTransform() * LocalTransform;

    internal Transform2D ParentTransform() =>
        GetParent() is CanvasItem parent ? parent.GetGlobalTransform() : Transform2D.Identity;
}

public partial class Node2D : CanvasItem
{
    public Vector2 Position { get; set; }
    public float Rotation { get; set; }
    public Vector2 Scale { get; set; } = Vector2.One;

    public float RotationDegrees
    {
        get => Mathf.RadToDeg(Rotation);
        set => Rotation = Mathf.DegToRad(value);
    }

    public Vector2 GlobalPosition
    {
        get => GetGlobalTransform().Origin;
        set => Position = ParentTransform().AffineInverse() * value;
    }

    public void Rotate(float radians) => Rotation += radians;

    public void Translate(Vector2 offset) => Position += offset;

    internal override Transform2D LocalTransform => new Transform2D(Rotation, Scale, 0f, Position);
}

public partial class Sprite2D : Node2D
{
    public Texture2D Texture { get; set; }
    public bool Centered { get; set; } = true;
    public bool RegionEnabled { get; set; }
    public Rect2 RegionRect { get; set; }
}

public partial class CanvasGroup : Node2D
{
}

public partial class CollisionPolygon2D : Node2D
{
    public Vector2[] Polygon { get; set; } = System.Array.Empty<Vector2>();
}

public partial class Polygon2D : Node2D
{
    public Vector2[] Polygon { get; set; } = System.Array.Empty<Vector2>();
    public Texture2D Texture { get; set; }
    public Vector2 TextureOffset { get; set; }
}

public partial class GpuParticles2D : Node2D
{
    public Texture2D Texture { get; set; }

    /// <summary>
    /// Does nothing here; in Godot it clears the live particles and starts emitting again from the
    /// start.
    /// </summary>
    public void Restart() { }
}

/// <summary>
/// Plays the animations of its SpriteFrames: each SceneTree.Process step advances the frame by
/// the animation's speed (frames per second) times SpeedScale; a non-looping animation stops on
/// its last frame and emits animation_finished. With no SpriteFrames (or no such animation)
/// nothing advances: a test then fires EmitSignal("animation_finished").
/// </summary>
public partial class AnimatedSprite2D : Node2D
{
    private SpriteFrames _frames;
    private StringName _animation = "default";
    private int _frame;
    private float _progress;
    private float _customSpeed = 1f;
    private bool _playing;

    public SpriteFrames SpriteFrames
    {
        get => _frames;
        set
        {
            _frames = value;
            _frame = 0;
            _progress = 0;
            if (_frames != null && !_frames.HasAnimation(_animation)) _animation = "default";
        }
    }

    public StringName Animation
    {
        get => _animation;
        set
        {
            value ??= "default";
            if (value == _animation) return;
            _animation = value;
            _frame = 0;
            _progress = 0;
        }
    }

    public int Frame
    {
        get => _frame;
        set
        {
            int count = FrameCount;
            _frame = count > 0 ? Math.Clamp(value, 0, count - 1) : Math.Max(value, 0);
            _progress = 0;
        }
    }

    public float SpeedScale { get; set; } = 1f;

    public event Action AnimationFinished
    {
        add => AddSignalHandler("animation_finished", value);
        remove => RemoveSignalHandler("animation_finished", value);
    }

    private int FrameCount => _frames?.GetFrameCount(_animation) ?? 0;

    public void Play(StringName name = null, float customSpeed = 1f, bool fromEnd = false)
    {
        if (name != null && !name.IsEmpty && name != _animation)
        {
            _animation = name;
            _frame = 0;
            _progress = 0;
            if (fromEnd) _frame = Math.Max(FrameCount - 1, 0);
        }
        else if (!_playing && FrameCount > 0)
        {
            bool forward = customSpeed * SpeedScale >= 0;
            bool atEnd = forward ? _frame >= FrameCount - 1 && _progress >= 1f : _frame == 0 && _progress <= 0f;
            if (atEnd)
            {
                _frame = forward ? 0 : FrameCount - 1;
                _progress = forward ? 0 : 1;
            }
        }
        _customSpeed = customSpeed;
        _playing = true;
    }

    public void Pause() => _playing = false;

    public bool IsPlaying() => _playing;

    public void SetFrameAndProgress(int frame, float progress)
    {
        Frame = frame;
        _progress = progress;
    }

    internal override void InternalProcess(double delta)
    {
        if (!_playing || _frames == null) return;
        int count = FrameCount;
        if (count == 0) return;
        double fps = _frames.GetAnimationSpeed(_animation) * SpeedScale * _customSpeed;
        if (fps == 0) return;
        bool forward = fps > 0;
        double remaining = delta * Math.Abs(fps); // in frame-duration units
        bool loop = _frames.GetAnimationLoop(_animation);
        while (remaining > 0)
        {
            double duration = Math.Max(_frames.GetFrameDuration(_animation, _frame), 1e-6);
            double left = (forward ? 1 - _progress : _progress) * duration;
            if (remaining < left)
            {
                _progress += (float)(remaining / duration) * (forward ? 1 : -1);
                return;
            }
            remaining -= left;
            bool last = forward ? _frame >= count - 1 : _frame <= 0;
            if (last && !loop)
            {
                _progress = forward ? 1 : 0;
                _playing = false;
                EmitSignal("animation_finished");
                return;
            }
            // A looping animation wraps to its first frame (or, playing backwards, its last) and
            // emits only frame_changed; Godot also emits animation_looped on each wrap, which this
            // stub never does.
            _frame = last ? (forward ? 0 : count - 1) : _frame + (forward ? 1 : -1);
            _progress = forward ? 0 : 1;
            EmitSignal("frame_changed");
        }
    }
}
