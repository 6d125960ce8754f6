// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// SceneTree: the main loop. A host (test, example) makes one, adds nodes to Root and steps it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Godot;

public partial class MainLoop : GodotObject
{
}

public partial class SceneTree : MainLoop
{
    private static SceneTree _current;
    private static readonly ConcurrentQueue<(GodotObject Target, Action Call)> _deferred = new();
    private static readonly List<Node> _toFree = new();
    private static readonly object _freeLock = new();

    /// <summary>
    /// Makes a new tree with an empty, ready Root, and makes it the current one. Like a new start
    /// of the engine, it clears what the run before left: queued deferred calls and frees, the
    /// Input state, the hovered control, the RenderingServer's connections, the window mode (read
    /// back from the override file), the locale ("en") and added translations. It keeps
    /// ResourceLoader registrations and the user:// folder.
    /// </summary>
    public SceneTree()
    {
        while (_deferred.TryDequeue(out _)) { }
        lock (_freeLock) _toFree.Clear();
        Input.Reset();
        StandIn.Reset();
        RenderingServer.Singleton.ClearConnections();
        DisplayServer.Reset();
        TranslationServer.Reset();
        _current = this;
        Root = new Window { Name = "root" };
        Root.PropagateEnterTree(this);
        Root.PropagateReady();
    }

    internal static SceneTree CurrentOrNull => _current;

    public Window Root { get; }

    public bool Paused { get; set; }

    public bool AutoAcceptQuit { get; set; } = true;

    /// <summary>Stand-in: set once Quit was called (the process is not ended).</summary>
    public bool QuitRequested { get; private set; }

    public void Quit(int exitCode = 0)
    {
        QuitRequested = true;
    }

    /// <summary>
    /// One frame: emits process_frame; calls _Process(delta) on every node inside the tree in
    /// tree order (parents before children) whose ProcessMode allows it, after the node's own
    /// engine work (AnimatedSprite2D / AnimationPlayer / AudioStreamPlayer advance); then runs
    /// deferred calls, calls _Draw where a redraw is pending, frees queued nodes, and emits
    /// RenderingServer's frame_post_draw.
    /// </summary>
    public void Process(double delta)
    {
        EmitSignal("process_frame");
        var nodes = new List<Node>();
        Root.CollectSubtree(nodes);
        foreach (var node in nodes)
        {
            if (node.GetTree() != this || node.IsFreed || !node.CanProcess()) continue;
            node.InternalProcess(delta);
            if (node.GetTree() != this || node.IsFreed) continue;
            node._Process(delta);
        }
        FlushDeferred();
        Draw();
        FlushFrees();
        RenderingServer.Singleton.EmitSignal("frame_post_draw");
    }

    /// <summary>Stand-in: steps Process(delta) until the given seconds have passed.</summary>
    public void ProcessFor(double seconds, double delta = 1.0 / 60.0)
    {
        long steps = (long)Math.Ceiling(seconds / delta - 1e-9);
        for (long i = 0; i < steps; i++) Process(delta);
    }

    /// <summary>
    /// Stand-in for the window's close button: sends NotificationWMCloseRequest to every node,
    /// then quits if AutoAcceptQuit is on.
    /// </summary>
    public void RequestClose()
    {
        Root.PropagateNotification((int)Node.NotificationWMCloseRequest);
        if (AutoAcceptQuit) Quit();
    }

    private void Draw()
    {
        var nodes = new List<Node>();
        Root.CollectSubtree(nodes);
        foreach (var node in nodes)
            if (node is CanvasItem item && item.GetTree() == this && !item.IsFreed) item.DrawIfPending();
    }

    internal static void EnqueueDeferred(GodotObject target, Action call) => _deferred.Enqueue((target, call));

    internal static void EnqueueFree(Node node)
    {
        lock (_freeLock) _toFree.Add(node);
    }

    /// <summary>Runs the deferred calls queued so far (CallDeferred, Deferred connections).</summary>
    internal static void FlushDeferred()
    {
        int count = _deferred.Count;
        for (int i = 0; i < count && _deferred.TryDequeue(out var item); i++)
        {
            if (item.Target == null || GodotObject.IsInstanceValid(item.Target)) item.Call();
        }
    }

    private static void FlushFrees()
    {
        Node[] nodes;
        lock (_freeLock)
        {
            nodes = _toFree.ToArray();
            _toFree.Clear();
        }
        foreach (var node in nodes)
            if (GodotObject.IsInstanceValid(node)) node.Free();
    }
}

public static class Engine
{
    public static bool IsEditorHint() => false;
}
