// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// StandIn: what a user's mouse does to controls, for tests and hosts. The stand-in does no
// hit-testing of mouse positions against controls, so a host names the control instead.
namespace Godot;

public static class StandIn
{
    private static Control _hovered;

    internal static void Reset() => _hovered = null;

    /// <summary>
    /// The mouse moves over the control: the control hovered before gets mouse_exited, this one
    /// gets mouse_entered, and its IsHovered() is true until the mouse moves elsewhere.
    /// </summary>
    public static void Hover(Control control)
    {
        if (control == _hovered) return;
        Unhover();
        if (control == null) return;
        _hovered = control;
        control.Hovered = true;
        control.EmitSignal("mouse_entered");
    }

    /// <summary>The mouse leaves the hovered control (mouse_exited), if any.</summary>
    public static void Unhover()
    {
        var previous = _hovered;
        _hovered = null;
        if (previous == null) return;
        previous.Hovered = false;
        if (GodotObject.IsInstanceValid(previous)) previous.EmitSignal("mouse_exited");
    }

    /// <summary>
    /// A left click on the button, as a user would: nothing happens if it is disabled or not
    /// visible in the tree; else the mouse moves over it (Hover) and it emits pressed.
    /// Returns whether pressed was emitted.
    /// </summary>
    public static bool Click(BaseButton button)
    {
        if (!GodotObject.IsInstanceValid(button) || button.Disabled || !button.IsVisibleInTree()) return false;
        Hover(button);
        button.EmitSignal("pressed");
        return true;
    }
}
