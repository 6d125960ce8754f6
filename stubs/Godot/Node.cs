// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// The node tree: Node, and the Viewport / Window / SubViewport nodes.
using System;
using System.Collections.Generic;
using Godot.Collections;

namespace Godot;

public partial class Node : GodotObject
{
    public const long NotificationEnterTree = 10;
    public const long NotificationExitTree = 11;
    public const long NotificationReady = 13;
    public const long NotificationWMCloseRequest = 1006;
    public const long NotificationTranslationChanged = 2010;

    public enum InternalMode : long
    {
        Disabled = 0,
    }

    public enum ProcessModeEnum : long
    {
        Inherit = 0,
        Pausable = 1,
        WhenPaused = 2,
        Always = 3,
        Disabled = 4,
    }

    private Node _parent;
    private readonly List<Node> _children = new();
    private SceneTree _tree;
    private bool _readyNotified;
    private StringName _name;

    public StringName Name
    {
        get => _name ?? (StringName)GetType().Name;
        set => _name = value;
    }

    public ProcessModeEnum ProcessMode { get; set; } = ProcessModeEnum.Inherit;

    // ---- virtuals that scripts override ------------------------------------------------------

    public virtual void _EnterTree() { }
    public virtual void _ExitTree() { }
    public virtual void _Ready() { }
    public virtual void _Process(double delta) { }
    public virtual void _Input(InputEvent @event) { }
    public virtual void _UnhandledInput(InputEvent @event) { }

    /// <summary>Engine-side work of built-in nodes (animation, audio), run before _Process.</summary>
    internal virtual void InternalProcess(double delta) { }

    // ---- children ----------------------------------------------------------------------------

    /// <summary>
    /// Adds a child. If this node is inside the tree, the child (with its subtree) enters it:
    /// _EnterTree top-down, then _Ready children-first, once per node.
    /// </summary>
    public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
    {
        if (node == null || node == this || node.IsFreed || IsFreed)
        {
            GD.PrintErr("AddChild: invalid node.");
            return;
        }
        if (node._parent != null)
        {
            GD.PrintErr($"AddChild: {node.Name} already has a parent ({node._parent.Name}).");
            return;
        }
        node._parent = this;
        // forceReadableName is ignored. A clashing name always gets a number appended (Name2,
        // Name3, ...), and an unnamed node keeps its C# type name. Godot does this only when the
        // flag is true; otherwise it assigns a dummy name containing @.
        node._name = UniqueChildName(node.Name, node);
        _children.Add(node);
        if (_tree != null)
        {
            node.PropagateEnterTree(_tree);
            if (_readyNotified) node.PropagateReady();
        }
    }

    private StringName UniqueChildName(string name, Node except)
    {
        // One pass over the siblings' names, so adding many like-named children stays fast.
        var taken = new HashSet<string>();
        foreach (var c in _children) if (c != except) taken.Add(c.Name);
        if (!taken.Contains(name)) return name;
        int i = 2;
        while (taken.Contains(name + i)) i++;
        return name + i;
    }

    public void RemoveChild(Node node)
    {
        if (node == null || node._parent != this)
        {
            GD.PrintErr("RemoveChild: not a child of this node.");
            return;
        }
        if (node._tree != null) node.PropagateExitTree();
        _children.Remove(node);
        node._parent = null;
    }

    /// <summary>Moves a child to an index; a negative index counts from the end (-1 is last).</summary>
    public void MoveChild(Node childNode, int toIndex)
    {
        if (childNode == null || childNode._parent != this) return;
        if (toIndex < 0) toIndex += _children.Count;
        toIndex = Math.Clamp(toIndex, 0, _children.Count - 1);
        _children.Remove(childNode);
        _children.Insert(toIndex, childNode);
    }

    public Node GetChild(int idx, bool includeInternal = false)
    {
        if (idx < 0) idx += _children.Count;
        return idx >= 0 && idx < _children.Count ? _children[idx] : null;
    }

    public T GetChild<T>(int idx, bool includeInternal = false) where T : class => (T)(object)GetChild(idx, includeInternal);

    public int GetChildCount(bool includeInternal = false) => _children.Count;

    public Array<Node> GetChildren(bool includeInternal = false) => new Array<Node>(_children);

    public Node GetParent() => _parent;

    public T GetParent<T>() where T : class => (T)(object)_parent;

    // ---- tree --------------------------------------------------------------------------------

    public SceneTree GetTree() => _tree;

    public bool IsInsideTree() => _tree != null;

    public Viewport GetViewport()
    {
        if (_tree == null) return null;
        for (Node n = this; n != null; n = n._parent)
            if (n is Viewport v) return v;
        return null;
    }

    internal void PropagateEnterTree(SceneTree tree)
    {
        _tree = tree;
        _Notification((int)NotificationEnterTree);
        OnEnterTree();
        _EnterTree();
        EmitSignal("tree_entered");
        foreach (var child in _children.ToArray())
            if (child._parent == this && child._tree == null && _tree != null) child.PropagateEnterTree(tree);
    }

    internal virtual void OnEnterTree() { }

    internal void PropagateReady()
    {
        foreach (var child in _children.ToArray())
            if (child._parent == this && child._tree != null) child.PropagateReady();
        if (_readyNotified || _tree == null) return;
        _readyNotified = true;
        _Notification((int)NotificationReady);
        _Ready();
        EmitSignal("ready");
    }

    internal void PropagateExitTree()
    {
        for (int i = _children.Count - 1; i >= 0; i--)
        {
            if (i >= _children.Count) continue;
            var child = _children[i];
            if (child._tree != null) child.PropagateExitTree();
        }
        EmitSignal("tree_exiting");
        _Notification((int)NotificationExitTree);
        _ExitTree();
        OnExitTree();
        _tree = null;
        EmitSignal("tree_exited");
    }

    internal virtual void OnExitTree() { }

    /// <summary>Calls _Notification(what) on this node, then on its subtree (parents first).</summary>
    public void PropagateNotification(int what)
    {
        _Notification(what);
        foreach (var child in _children.ToArray())
            if (child._parent == this) child.PropagateNotification(what);
    }

    /// <summary>Whether ProcessMode lets this node process now.</summary>
    internal bool CanProcess()
    {
        var mode = ProcessMode;
        for (Node n = this; mode == ProcessModeEnum.Inherit; )
        {
            n = n._parent;
            mode = n == null ? ProcessModeEnum.Pausable : n.ProcessMode;
        }
        bool paused = _tree?.Paused ?? false;
        return mode switch
        {
            ProcessModeEnum.Disabled => false,
            ProcessModeEnum.Always => true,
            ProcessModeEnum.WhenPaused => paused,
            _ => !paused,
        };
    }

    /// <summary>Pre-order list of this node and its subtree.</summary>
    internal void CollectSubtree(List<Node> into, bool enterViewports = true)
    {
        into.Add(this);
        foreach (var child in _children)
        {
            if (!enterViewports && child is Viewport) continue;
            child.CollectSubtree(into, enterViewports);
        }
    }

    // ---- freeing -----------------------------------------------------------------------------

    /// <summary>Frees the node at the end of the current (or next) SceneTree.Process step.</summary>
    public void QueueFree()
    {
        if (QueuedForDeletion || IsFreed) return;
        QueuedForDeletion = true;
        SceneTree.EnqueueFree(this);
    }

    internal override void Destroy()
    {
        if (IsFreed) return;
        _parent?.RemoveChild(this);
        foreach (var child in _children.ToArray()) child.Destroy();
        base.Destroy();
    }
}

public partial class Viewport : Node
{
    internal Viewport() { }

    private Vector2 _mousePosition;
    private bool _inputHandled;
    private ViewportTexture _texture;

    public Vector2 GetMousePosition() => _mousePosition;

    /// <summary>Moves the mouse: GetMousePosition returns this position from now on.</summary>
    public void WarpMouse(Vector2 position) => _mousePosition = position;

    public ViewportTexture GetTexture() => _texture ??= new ViewportTexture(this);

    internal virtual Vector2I VisibleSize => Vector2I.Zero;

    /// <summary>
    /// Sends an input event through this viewport's nodes: _Input, then _UnhandledInput, each in
    /// reverse tree order (last child first).
    /// Mouse events also move this viewport's mouse position.
    /// </summary>
    public void PushInput(InputEvent @event, bool inLocalCoords = false)
    {
        // Only two stages run here, and inLocalCoords is ignored. Godot's push_input also hands
        // the event to GUI Controls after _Input, and to _ShortcutInput and _UnhandledKeyInput
        // before _UnhandledInput.
        if (@event == null || !IsInsideTree()) return;
        if (@event is InputEventMouse mouse) _mousePosition = mouse.Position;
        _inputHandled = false;
        var nodes = new List<Node>();
        CollectSubtree(nodes, enterViewports: false);
        nodes.Reverse();
        foreach (var node in nodes)
        {
            if (_inputHandled) break;
            if (node.IsInsideTree() && !node.IsFreed && node.CanProcess()) node._Input(@event);
        }
        foreach (var node in nodes)
        {
            if (_inputHandled) break;
            if (node.IsInsideTree() && !node.IsFreed && node.CanProcess()) node._UnhandledInput(@event);
        }
    }
}

public partial class Window : Viewport
{
    public Vector2I Size { get; set; } = new Vector2I(1152, 648);

    internal override Vector2I VisibleSize => Size;
}

public partial class SubViewport : Viewport
{
    public enum UpdateMode : long
    {
        Disabled = 0,
        Once = 1,
        WhenVisible = 2,
    }

    public Vector2I Size { get; set; } = new Vector2I(512, 512);

    public UpdateMode RenderTargetUpdateMode { get; set; } = UpdateMode.WhenVisible;

    internal override Vector2I VisibleSize => Size;
}
