// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Playback nodes: AnimationMixer / AnimationPlayer (time over Animation lengths) and
// AudioStreamPlayer (time over the stream's length; nothing is heard).
using System;
using System.Collections.Generic;

namespace Godot;

/// <summary>
/// Plays Animations from libraries added with AddAnimationLibrary ("" is the default library;
/// "lib/name" names another). Time advances with each SceneTree.Process step and with Advance;
/// a non-looping animation that reaches its Length stops and emits animation_finished(name).
/// An animation that no library holds does not play.
/// </summary>
public partial class AnimationMixer : Node
{
    public delegate void AnimationFinishedEventHandler(StringName animName);

    internal AnimationMixer() { }

    private readonly Dictionary<string, AnimationLibrary> _libraries = new();

    public Error AddAnimationLibrary(StringName name, AnimationLibrary library)
    {
        if (library == null) return Error.InvalidParameter;
        _libraries[name ?? ""] = library;
        return Error.Ok;
    }

    public Animation GetAnimation(StringName name)
    {
        string text = name ?? "";
        int slash = text.IndexOf('/');
        string lib = slash >= 0 ? text[..slash] : "";
        string anim = slash >= 0 ? text[(slash + 1)..] : text;
        return _libraries.TryGetValue(lib, out var library) ? library.GetAnimation(anim) : null;
    }

    public event AnimationFinishedEventHandler AnimationFinished
    {
        add => AddSignalHandler("animation_finished", value);
        remove => RemoveSignalHandler("animation_finished", value);
    }

    /// <summary>Moves playback on by delta seconds at once.</summary>
    public void Advance(double delta) => Step(delta);

    internal virtual void Step(double delta) { }

    internal override void InternalProcess(double delta) => Step(delta);
}

public partial class AnimationPlayer : AnimationMixer
{
    private string _assigned = "";
    private double _position;
    private float _customSpeed = 1f;
    private bool _playing;

    public float SpeedScale { get; set; } = 1f;

    public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1f, bool fromEnd = false)
    {
        string target = name == null || name.IsEmpty ? _assigned : (string)name;
        var animation = GetAnimation(target);
        if (animation == null) return;
        bool backwards = customSpeed * SpeedScale < 0;
        if (target != _assigned)
        {
            _assigned = target;
            _position = fromEnd || backwards ? animation.Length : 0;
        }
        else if (!_playing)
        {
            bool atEnd = backwards ? _position <= 0 : _position >= animation.Length;
            if (atEnd) _position = backwards ? animation.Length : 0;
        }
        _customSpeed = customSpeed;
        _playing = true;
    }

    internal override void Step(double delta)
    {
        if (!_playing) return;
        var animation = GetAnimation(_assigned);
        if (animation == null)
        {
            _playing = false;
            return;
        }
        double length = animation.Length;
        _position += delta * SpeedScale * _customSpeed;
        if (animation.LoopMode != Animation.LoopModeEnum.None && length > 0)
        {
            _position %= length;
            if (_position < 0) _position += length;
            return;
        }
        if (_position >= length || _position <= 0 && SpeedScale * _customSpeed < 0)
        {
            _position = Math.Clamp(_position, 0, length);
            _playing = false;
            EmitSignal("animation_finished", (StringName)_assigned);
        }
    }
}

/// <summary>
/// Plays a Stream: once playing, each SceneTree.Process step moves on by delta * PitchScale,
/// and at the stream's length (0 for a blank stream: the next step) it stops and emits
/// finished. With no Stream, Play does nothing.
/// </summary>
public partial class AudioStreamPlayer : Node
{
    private double _position;
    private bool _playing;

    public AudioStream Stream { get; set; }
    public float VolumeLinear { get; set; } = 1f;
    public float PitchScale { get; set; } = 1f;

    public event Action Finished
    {
        add => AddSignalHandler("finished", value);
        remove => RemoveSignalHandler("finished", value);
    }

    public void Play(float fromPosition = 0f)
    {
        if (Stream == null) return;
        _position = fromPosition;
        _playing = true;
    }

    internal override void InternalProcess(double delta)
    {
        if (!_playing) return;
        if (Stream == null)
        {
            _playing = false;
            return;
        }
        _position += delta * PitchScale;
        if (_position >= Stream.GetLength())
        {
            _playing = false;
            EmitSignal("finished");
        }
    }
}
