// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Resources: textures (blank, with a size), images, audio streams, materials, meshes, sprite
// frames, scenes made by a factory, themes, fonts, animations and translations. They only keep
// values.
using System;
using System.Collections.Generic;

namespace Godot;

public partial class Resource : RefCounted
{
    private Rid _rid;

    public string ResourcePath { get; set; } = "";

    public Rid GetRid()
    {
        if (!_rid.IsValid) _rid = Rid.New();
        return _rid;
    }

    /// <summary>A copy with its own identity; lists and tables inside are copied too.</summary>
    public Resource Duplicate(bool subresources = false)
    {
        // The subresources argument is not read here: every copy gets its own lists and tables
        // through CopyOwnedState. Godot uses this argument to decide whether nested resources are
        // duplicated or shared.
        var copy = (Resource)MemberwiseClone();
        copy.ResetIdentity();
        copy._rid = default;
        copy.CopyOwnedState();
        return copy;
    }

    internal virtual void CopyOwnedState() { }
}

public partial class Texture : Resource
{
}

public partial class Texture2D : Texture
{
    public virtual int _GetWidth() => 0;
    public virtual int _GetHeight() => 0;

    public int GetWidth() => _GetWidth();
    public int GetHeight() => _GetHeight();
    public Vector2 GetSize() => new Vector2(GetWidth(), GetHeight());

    /// <summary>A blank image of the texture's size.</summary>
    public Image GetImage() => new Image(GetWidth(), GetHeight());
}

/// <summary>A blank texture of a given Size; what ResourceLoader gives for image paths.</summary>
public partial class PlaceholderTexture2D : Texture2D
{
    public Vector2 Size { get; set; } = new Vector2(1, 1);

    public override int _GetWidth() => (int)Size.X;
    public override int _GetHeight() => (int)Size.Y;
}

public partial class ImageTexture : Texture2D
{
    private int _width, _height;

    public static ImageTexture CreateFromImage(Image image) =>
        image == null ? null : new ImageTexture { _width = image.GetWidth(), _height = image.GetHeight() };

    public override int _GetWidth() => _width;
    public override int _GetHeight() => _height;
}

public partial class ViewportTexture : Texture2D
{
    private readonly Viewport _viewport;

    internal ViewportTexture(Viewport viewport) => _viewport = viewport;

    public override int _GetWidth() => _viewport?.VisibleSize.X ?? 0;
    public override int _GetHeight() => _viewport?.VisibleSize.Y ?? 0;
}

/// <summary>A blank image: only its size.</summary>
public partial class Image : Resource
{
    private readonly int _width, _height;

    internal Image(int width, int height)
    {
        _width = width;
        _height = height;
    }

    public int GetWidth() => _width;
    public int GetHeight() => _height;
}

/// <summary>Sound data; here only a length (0 unless a subclass gives one). Nothing is heard.</summary>
public partial class AudioStream : Resource
{
    public virtual double _GetLength() => 0;

    public double GetLength() => _GetLength();
}

public partial class Material : Resource
{
}

public partial class ShaderMaterial : Material
{
    private Dictionary<string, Variant> _parameters = new();

    public void SetShaderParameter(StringName param, Variant value) => _parameters[param] = value;

    internal override void CopyOwnedState() => _parameters = new Dictionary<string, Variant>(_parameters);
}

public partial class Mesh : Resource
{
}

public partial class PrimitiveMesh : Mesh
{
}

public partial class PlaneMesh : PrimitiveMesh
{
    public Vector2 Size { get; set; } = new Vector2(2, 2);
}

public partial class QuadMesh : PlaneMesh
{
    public QuadMesh() => Size = new Vector2(1, 1);
}

public partial class MultiMesh : Resource
{
    public enum TransformFormatEnum : long
    {
        Transform2D = 0,
    }

    private Transform2D[] _transforms = System.Array.Empty<Transform2D>();

    public TransformFormatEnum TransformFormat { get; set; } = TransformFormatEnum.Transform2D;
    public Aabb CustomAabb { get; set; }
    public Mesh Mesh { get; set; }
    public int VisibleInstanceCount { get; set; } = -1;

    public int InstanceCount
    {
        get => _transforms.Length;
        set
        {
            _transforms = new Transform2D[Math.Max(value, 0)];
            for (int i = 0; i < _transforms.Length; i++) _transforms[i] = Transform2D.Identity;
        }
    }

    public void SetInstanceTransform2D(int instance, Transform2D transform)
    {
        // An index out of range is ignored here without any message. Godot reports an error for
        // it.
        if (instance >= 0 && instance < _transforms.Length) _transforms[instance] = transform;
    }

    public Transform2D GetInstanceTransform2D(int instance) =>
        instance >= 0 && instance < _transforms.Length ? _transforms[instance] : Transform2D.Identity;

    internal override void CopyOwnedState() => _transforms = (Transform2D[])_transforms.Clone();
}

/// <summary>Named animations of textures. A new one has an empty "default" animation.</summary>
public partial class SpriteFrames : Resource
{
    private sealed class Anim
    {
        public readonly List<(Texture2D Texture, float Duration)> Frames = new();
        public double Speed = 5.0;
        public bool Loop = true;

        public Anim Copy()
        {
            var copy = new Anim { Speed = Speed, Loop = Loop };
            copy.Frames.AddRange(Frames);
            return copy;
        }
    }

    private Dictionary<string, Anim> _animations = new() { ["default"] = new Anim() };

    private Anim Find(StringName anim) => anim != null && _animations.TryGetValue(anim, out var a) ? a : null;

    public void AddAnimation(StringName anim)
    {
        // A name that already exists is skipped here without any message. Godot reports an error
        // when the animation is already there.
        if (!_animations.ContainsKey(anim)) _animations[anim] = new Anim();
    }

    public bool HasAnimation(StringName anim) => Find(anim) != null;

    public void SetAnimationSpeed(StringName anim, double fps)
    {
        var a = Find(anim);
        if (a != null) a.Speed = fps;
    }

    public double GetAnimationSpeed(StringName anim) => Find(anim)?.Speed ?? 0;

    public void SetAnimationLoop(StringName anim, bool loop)
    {
        var a = Find(anim);
        if (a != null) a.Loop = loop;
    }

    public bool GetAnimationLoop(StringName anim) => Find(anim)?.Loop ?? false;

    public void AddFrame(StringName anim, Texture2D texture, float duration = 1f, int atPosition = -1)
    {
        var a = Find(anim);
        if (a == null) return;
        if (atPosition < 0 || atPosition > a.Frames.Count) a.Frames.Add((texture, duration));
        else a.Frames.Insert(atPosition, (texture, duration));
    }

    public int GetFrameCount(StringName anim) => Find(anim)?.Frames.Count ?? 0;

    public Texture2D GetFrameTexture(StringName anim, int idx)
    {
        var a = Find(anim);
        return a != null && idx >= 0 && idx < a.Frames.Count ? a.Frames[idx].Texture : null;
    }

    public float GetFrameDuration(StringName anim, int idx)
    {
        var a = Find(anim);
        return a != null && idx >= 0 && idx < a.Frames.Count ? a.Frames[idx].Duration : 1f;
    }

    internal override void CopyOwnedState()
    {
        var copy = new Dictionary<string, Anim>();
        foreach (var (name, anim) in _animations) copy[name] = anim.Copy();
        _animations = copy;
    }
}

/// <summary>Messages of one locale, as a host adds them (TranslationServer.AddTranslation).</summary>
public partial class Translation : Resource
{
    private readonly Dictionary<(string, string), string> _messages = new();

    public string Locale { get; set; } = "en";

    public void AddMessage(StringName srcMessage, StringName xlatedMessage, StringName context = null) =>
        _messages[(srcMessage ?? "", context ?? "")] = xlatedMessage ?? "";

    /// <summary>The translated message, or an empty StringName if there is none.</summary>
    public StringName GetMessage(StringName srcMessage, StringName context = null) =>
        _messages.TryGetValue((srcMessage ?? "", context ?? ""), out var text) ? text : new StringName();
}

/// <summary>A scene: Instantiate calls the factory a host gave (PackedScene.FromFactory).</summary>
public partial class PackedScene : Resource
{
    public enum GenEditState : long
    {
        Disabled = 0,
    }

    private Func<Node> _factory;

    /// <summary>Stand-in: a scene whose Instantiate returns what the factory makes.</summary>
    public static PackedScene FromFactory(Func<Node> factory) => new PackedScene { _factory = factory };

    /// <summary>A new node tree from the factory; null for a scene with no factory.</summary>
    public Node Instantiate(GenEditState editState = GenEditState.Disabled)
    {
        if (_factory == null)
        {
            GD.PrintErr($"PackedScene '{ResourcePath}' has no factory (the stand-in has no scene files).");
            return null;
        }
        return _factory();
    }

    public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => (T)(object)Instantiate(editState);
}

public partial class Theme : Resource
{
    public Font DefaultFont { get; set; }
    public int DefaultFontSize { get; set; } = -1;
}

/// <summary>A font with a plain metric: every character is 0.6 em wide, a line is 1 em high.</summary>
public partial class Font : Resource
{
    internal Font() { }

    internal static readonly Font Fallback = new Font();

    public Vector2 GetStringSize(string text, HorizontalAlignment alignment = HorizontalAlignment.Left, float width = -1f,
        int fontSize = 16, TextServer.JustificationFlag justificationFlags = TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
        TextServer.Direction direction = TextServer.Direction.Auto, TextServer.Orientation orientation = TextServer.Orientation.Horizontal)
    {
        float w = (text?.Length ?? 0) * fontSize * 0.6f;
        if (width > 0 && alignment == HorizontalAlignment.Fill) w = width;
        return new Vector2(w, fontSize);
    }
}

public partial class Animation : Resource
{
    public enum LoopModeEnum : long
    {
        None = 0,
    }

    public float Length { get; set; } = 1f;
    public LoopModeEnum LoopMode { get; set; } = LoopModeEnum.None;
}

public partial class AnimationLibrary : Resource
{
    private readonly Dictionary<string, Animation> _animations = new();

    public Error AddAnimation(StringName name, Animation animation)
    {
        if (name == null || animation == null) return Error.InvalidParameter;
        _animations[name] = animation;
        return Error.Ok;
    }

    public Animation GetAnimation(StringName name) => name != null && _animations.TryGetValue(name, out var a) ? a : null;
}
