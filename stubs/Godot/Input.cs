// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Input: events, the action map (read from project.godot's [input] mouse buttons), and the
// pressed state that a host gives through Input.ParseInputEvent / ActionPress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Godot;

public enum MouseButton : long
{
    Left = 1,
    Right = 2,
}

public partial class InputEvent : Resource
{
    internal InputEvent() { }

    internal virtual bool PressedState => false;

    public bool IsPressed() => PressedState;

    public bool IsActionPressed(StringName action, bool allowEcho = false, bool exactMatch = false) =>
        PressedState && InputMap.EventMatches(this, action);
}

public partial class InputEventFromWindow : InputEvent
{
    internal InputEventFromWindow() { }
}

public partial class InputEventWithModifiers : InputEventFromWindow
{
    internal InputEventWithModifiers() { }
}

public partial class InputEventMouse : InputEventWithModifiers
{
    internal InputEventMouse() { }

    public Vector2 Position { get; set; }
}

public partial class InputEventMouseButton : InputEventMouse
{
    public MouseButton ButtonIndex { get; set; }
    public bool Pressed { get; set; }

    internal override bool PressedState => Pressed;
}

public partial class InputEventMouseMotion : InputEventMouse
{
}

/// <summary>An action pressed or released by name ("DartThrow", "Menu", ...).</summary>
public partial class InputEventAction : InputEvent
{
    public StringName Action { get; set; }
    public bool Pressed { get; set; }

    internal override bool PressedState => Pressed;
}

/// <summary>
/// The actions and the events that trigger them. At first use it reads the mouse-button events
/// of the [input] section of res://project.godot. An InputEventAction always matches the action
/// it names.
/// </summary>
public static class InputMap
{
    private static Dictionary<string, List<InputEvent>> _actions;

    private static Dictionary<string, List<InputEvent>> Actions => _actions ??= LoadProjectActions();

    internal static void Reload() => _actions = null;

    internal static bool EventMatches(InputEvent ev, string action)
    {
        if (ev is InputEventAction a) return a.Action == action;
        if (ev is InputEventMouseButton button && Actions.TryGetValue(action, out var events))
            return events.Exists(e => e is InputEventMouseButton b && b.ButtonIndex == button.ButtonIndex);
        return false;
    }

    internal static IEnumerable<string> ActionsOf(InputEvent ev)
    {
        if (ev is InputEventAction a)
        {
            if (a.Action != null) yield return a.Action;
            yield break;
        }
        foreach (var name in new List<string>(Actions.Keys))
            if (EventMatches(ev, name)) yield return name;
    }

    private static Dictionary<string, List<InputEvent>> LoadProjectActions()
    {
        var actions = new Dictionary<string, List<InputEvent>>();
        string file = ProjectSettings.GlobalizePath("res://project.godot");
        if (!File.Exists(file)) return actions;
        string section = "";
        string current = null;
        foreach (var raw in File.ReadAllLines(file))
        {
            string line = raw.Trim();
            if (current == null && line.StartsWith('[') && line.EndsWith(']'))
            {
                section = line[1..^1];
                continue;
            }
            if (section != "input") continue;
            int eq = line.IndexOf('=');
            if (current == null && eq > 0 && line[(eq + 1)..].TrimStart().StartsWith('{'))
            {
                current = line[..eq].Trim();
                actions[current] = new List<InputEvent>();
            }
            if (current == null) continue;
            foreach (Match m in Regex.Matches(line, "Object\\(InputEventMouseButton[^\\n]*?\"button_index\":\\s*(\\d+)"))
                actions[current].Add(new InputEventMouseButton { ButtonIndex = (MouseButton)long.Parse(m.Groups[1].Value) });
            if (line.EndsWith('}')) current = null;
        }
        return actions;
    }
}

/// <summary>
/// The pressed state of actions and mouse buttons. ParseInputEvent updates it and sends the
/// event to the current tree; ActionPress / ActionRelease only change the state.
/// </summary>
public static class Input
{
    private sealed class ActionState
    {
        public bool Pressed;
    }

    private static readonly Dictionary<string, ActionState> _actions = new();
    private static readonly HashSet<MouseButton> _buttons = new();

    internal static void Reset()
    {
        _actions.Clear();
        _buttons.Clear();
        InputMap.Reload();
    }

    public static bool IsActionPressed(StringName action, bool exactMatch = false) =>
        action != null && _actions.TryGetValue(action, out var s) && s.Pressed;

    public static void ActionPress(StringName action, float strength = 1f)
    {
        if (action == null) return;
        if (!_actions.TryGetValue(action, out var s)) _actions[action] = s = new ActionState();
        s.Pressed = true;
    }

    public static void ActionRelease(StringName action)
    {
        if (action == null || !_actions.TryGetValue(action, out var s) || !s.Pressed) return;
        s.Pressed = false;
    }

    public static bool IsMouseButtonPressed(MouseButton button) => _buttons.Contains(button);

    /// <summary>
    /// As if the user did it: updates the pressed state (mouse buttons, and the actions the event
    /// matches), then sends the event to the current tree's Root (Viewport.PushInput).
    /// </summary>
    public static void ParseInputEvent(InputEvent @event)
    {
        if (@event == null) return;
        if (@event is InputEventMouseButton mb)
        {
            if (mb.Pressed) _buttons.Add(mb.ButtonIndex);
            else _buttons.Remove(mb.ButtonIndex);
        }
        foreach (var action in InputMap.ActionsOf(@event))
        {
            if (@event.IsPressed()) ActionPress(action);
            else ActionRelease(action);
        }
        SceneTree.CurrentOrNull?.Root.PushInput(@event);
    }
}
