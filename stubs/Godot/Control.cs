// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// UI nodes: Control and its kinds. No layout or mouse hit-testing: a host hovers and clicks
// controls through StandIn.Hover / StandIn.Click, or fires their signals with EmitSignal.
using System;
using System.Collections.Generic;

namespace Godot;

public partial class Control : CanvasItem
{
    private Dictionary<string, int> _fontSizeOverrides;

    public Vector2 Position { get; set; }
    public Vector2 Size { get; set; }
    public Vector2 Scale { get; set; } = Vector2.One;
    public float Rotation { get; set; }
    public Vector2 PivotOffset { get; set; }
    public Vector2 CustomMinimumSize { get; set; }
    public Theme Theme { get; set; }

    public Vector2 GlobalPosition
    {
        get => GetGlobalTransform().Origin;
        set => Position = ParentTransform().AffineInverse() * value;
    }

    /// <summary>Stand-in: whether the mouse is over this control (set by StandIn.Hover).</summary>
    internal bool Hovered { get; set; }

    public event Action MouseEntered
    {
        add => AddSignalHandler("mouse_entered", value);
        remove => RemoveSignalHandler("mouse_entered", value);
    }

    public event Action MouseExited
    {
        add => AddSignalHandler("mouse_exited", value);
        remove => RemoveSignalHandler("mouse_exited", value);
    }

    public virtual void _DropData(Vector2 atPosition, Variant data) { }

    /// <summary>Rotation and scale turn about PivotOffset.</summary>
    internal override Transform2D LocalTransform =>
        new Transform2D(0f, Position + PivotOffset) * new Transform2D(Rotation, Scale, 0f, Vector2.Zero)
        * new Transform2D(0f, -PivotOffset);

    public Rect2 GetRect() => new Rect2(LocalTransform.Origin, new Vector2(Math.Abs(Scale.X) * Size.X, Math.Abs(Scale.Y) * Size.Y));

    public void AddThemeFontSizeOverride(StringName name, int fontSize) =>
        (_fontSizeOverrides ??= new Dictionary<string, int>())[name] = fontSize;

    public void RemoveThemeFontSizeOverride(StringName name) => _fontSizeOverrides?.Remove(name);

    /// <summary>
    /// Does nothing, since this stub keeps no font overrides at all; in Godot it removes the
    /// control's font override of that name.
    /// </summary>
    public void RemoveThemeFontOverride(StringName name) { }

    /// <summary>The nearest Theme's default font, else a plain font.</summary>
    public Font GetThemeFont(StringName name, StringName themeType = null)
    {
        // Both name and themeType are ignored here, so every font lookup gives the same font,
        // whereas Godot looks the item up by name and type.
        return NearestTheme()?.DefaultFont ?? Font.Fallback;
    }

    /// <summary>The override, else the nearest Theme's default size, else 16.</summary>
    public int GetThemeFontSize(StringName name, StringName themeType = null)
    {
        if (_fontSizeOverrides != null && _fontSizeOverrides.TryGetValue(name, out int size)) return size;
        int themeSize = NearestTheme()?.DefaultFontSize ?? -1;
        return themeSize > 0 ? themeSize : 16;
    }

    private Theme NearestTheme()
    {
        for (Node n = this; n is Control c; n = n.GetParent())
            if (c.Theme != null) return c.Theme;
        return null;
    }

    internal override void OnExitTree()
    {
        if (Hovered) StandIn.Unhover();
    }
}

public partial class BaseButton : Control
{
    public bool Disabled { get; set; }
    public bool ButtonPressed { get; set; }
    public bool KeepPressedOutside { get; set; }

    public bool IsHovered() => Hovered;

    public event Action Pressed
    {
        add => AddSignalHandler("pressed", value);
        remove => RemoveSignalHandler("pressed", value);
    }
}

public partial class TextureButton : BaseButton
{
    public Texture2D TextureNormal { get; set; }
    public Texture2D TexturePressed { get; set; }
    public Texture2D TextureHover { get; set; }
    public Texture2D TextureDisabled { get; set; }
}

public partial class Label : Control
{
    public string Text { get; set; } = "";
}

public partial class LineEdit : Control
{
    public string Text { get; set; } = "";
}

public partial class Panel : Control
{
}

public partial class NinePatchRect : Control
{
    public Texture2D Texture { get; set; }
}

public partial class TextureRect : Control
{
    public Texture2D Texture { get; set; }
}

/// <summary>A value kept within MinValue..MaxValue; setting a different one emits value_changed.</summary>
public partial class Range : Control
{
    public delegate void ValueChangedEventHandler(double value);

    private double _value;

    public double MinValue { get; set; } = 0;
    public double MaxValue { get; set; } = 100;

    public double Value
    {
        get => _value;
        set
        {
            // Only clamps: unlike Godot's Range, which also rounds the value to Step (0.01 by
            // default), this stub has no step.
            double clamped = Clamp(value);
            if (clamped == _value) return;
            _value = clamped;
            EmitSignal("value_changed", _value);
        }
    }

    public void SetValueNoSignal(double value) => _value = Clamp(value);

    private double Clamp(double value) => Math.Max(MinValue, Math.Min(MaxValue, value));

    public event ValueChangedEventHandler ValueChanged
    {
        add => AddSignalHandler("value_changed", value);
        remove => RemoveSignalHandler("value_changed", value);
    }
}

public partial class ProgressBar : Range
{
}

public partial class TextureProgressBar : Range
{
}

public partial class Slider : Range
{
    internal Slider() { }
}

public partial class HSlider : Slider
{
}

public partial class Container : Control
{
}

public partial class BoxContainer : Container
{
}

public partial class HBoxContainer : BoxContainer
{
}

public partial class GridContainer : Container
{
    public int Columns { get; set; } = 1;
}
