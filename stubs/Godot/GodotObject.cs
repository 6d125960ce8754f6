// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// GodotObject: identity, validity, signals by name, Call by reflection, deferred calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Godot;

public partial class GodotObject : IDisposable
{
    public const long NotificationPredelete = 1;

    [Flags]
    public enum ConnectFlags : long
    {
        Deferred = 1,
        OneShot = 4,
    }

    private static long _lastId;

    private ulong _instanceId;
    private bool _freed;
    private Dictionary<string, List<Connection>> _connections;
    private HashSet<string> _userSignals;

    private sealed class Connection
    {
        public Callable Callable;
        public Action<Variant[]> Raw;
        public uint Flags;
    }

    public GodotObject()
    {
        // Ids count up from 1 in this stub; Godot's instance ids come from its object database and
        // are not small sequential numbers.
        _instanceId = (ulong)Interlocked.Increment(ref _lastId);
    }

    /// <summary>False once the object was freed (Free, or QueueFree at the end of a step).</summary>
    public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance._freed;

    internal bool IsFreed => _freed;

    internal bool QueuedForDeletion { get; set; }

    public bool IsQueuedForDeletion() => QueuedForDeletion;

    public virtual void _Notification(int what) { }

    public void Free() => Destroy();

    internal virtual void Destroy()
    {
        if (_freed) return;
        _Notification((int)NotificationPredelete);
        _freed = true;
        _connections = null;
    }

    /// <summary>Gives a copy made by MemberwiseClone its own identity and no connections.</summary>
    internal void ResetIdentity()
    {
        _instanceId = (ulong)Interlocked.Increment(ref _lastId);
        _freed = false;
        _connections = null;
        _userSignals = null;
    }

    internal void ClearConnections() => _connections = null;

    public override string ToString() => $"<{GetType().Name}#{_instanceId}>";

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Does nothing here; in Godot, Dispose releases the native object handle.
    /// </summary>
    protected virtual void Dispose(bool disposing) { }

    // ---- signals ---------------------------------------------------------------------------

    private List<Connection> ConnectionList(string signal, bool create)
    {
        if (_connections == null)
        {
            if (!create) return null;
            _connections = new Dictionary<string, List<Connection>>();
        }
        if (!_connections.TryGetValue(signal, out var list) && create)
        {
            list = new List<Connection>();
            _connections[signal] = list;
        }
        return list;
    }

    /// <summary>Backs the C# events of engine signals (Pressed, AnimationFinished, ...).</summary>
    internal void AddSignalHandler(string signal, Delegate handler)
    {
        if (handler == null) return;
        ConnectionList(signal, true).Add(new Connection { Callable = new Callable(handler) });
    }

    internal void RemoveSignalHandler(string signal, Delegate handler)
    {
        var list = ConnectionList(signal, false);
        if (list == null || handler == null) return;
        int i = list.FindIndex(c => c.Raw == null && Equals(c.Callable.Delegate, handler));
        if (i >= 0) list.RemoveAt(i);
    }

    internal void AddRawHandler(string signal, Action<Variant[]> handler, uint flags)
    {
        ConnectionList(signal, true).Add(new Connection { Raw = handler, Flags = flags });
    }

    /// <summary>Declares a signal of this object by name (EmitSignal works with or without it).</summary>
    public void AddUserSignal(string signal, Collections.Array arguments = null) => (_userSignals ??= new HashSet<string>()).Add(signal);

    public Error Connect(StringName signal, Callable callable, uint flags = 0)
    {
        var list = ConnectionList(signal, true);
        if (list.Exists(c => c.Raw == null && c.Callable.Equals(callable)))
            return Error.InvalidParameter;
        // Flags are stored, but only Deferred and OneShot are acted on in EmitSignal; Godot also
        // honours flags such as reference-counted connections, which let the same callable be
        // connected more than once.
        list.Add(new Connection { Callable = callable, Flags = flags });
        return Error.Ok;
    }

    /// <summary>
    /// Fires a signal by its Godot name ("pressed", "animation_finished", "mouse_entered", ...):
    /// the C# event handlers of that signal and the callables connected with Connect run now, in
    /// the order they were connected (Deferred connections at the end of the step).
    /// </summary>
    public Error EmitSignal(StringName signal, params Variant[] args)
    {
        if (_freed) return Error.Failed;
        var list = ConnectionList(signal, false);
        if (list == null || list.Count == 0) return Error.Ok;
        args ??= System.Array.Empty<Variant>();
        foreach (var c in list.ToArray())
        {
            if (!list.Contains(c)) continue;
            if ((c.Flags & (uint)ConnectFlags.OneShot) != 0) list.Remove(c);
            if (c.Raw != null)
            {
                c.Raw(args);
            }
            else if ((c.Flags & (uint)ConnectFlags.Deferred) != 0)
            {
                var callable = c.Callable;
                var copy = (Variant[])args.Clone();
                SceneTree.EnqueueDeferred(callable.Target, () => callable.Call(copy));
            }
            else
            {
                c.Callable.Call(args);
            }
        }
        return Error.Ok;
    }

    public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new SignalAwaiter(source, signal, this);

    // ---- calls by name -----------------------------------------------------------------------

    /// <summary>Calls the C# method of that name (public or not) on this object.</summary>
    public Variant Call(StringName method, params Variant[] args)
    {
        args ??= System.Array.Empty<Variant>();
        var m = FindMethod(GetType(), method, args.Length);
        if (m == null)
        {
            GD.PrintErr($"Method '{method}' not found on {this}.");
            return default;
        }
        return Variant.FromObject(InvokeMethod(m, this, args));
    }

    /// <summary>Queues the call for the end of the current (or next) SceneTree.Process step.</summary>
    public Variant CallDeferred(StringName method, params Variant[] args)
    {
        var copy = args == null ? System.Array.Empty<Variant>() : (Variant[])args.Clone();
        SceneTree.EnqueueDeferred(this, () => Call(method, copy));
        return default;
    }

    /// <summary>
    /// Looks for the C# method by its exact name, from the object's own type up through its bases,
    /// and takes the first whose parameter count fits argCount; there is no choice between
    /// overloads by argument type.
    /// </summary>
    internal static MethodInfo FindMethod(Type type, string name, int argCount)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (var m in t.GetMethods(flags))
            {
                if (m.Name != name) continue;
                var ps = m.GetParameters();
                int required = 0;
                foreach (var p in ps) if (!p.HasDefaultValue) required++;
                if (argCount >= required && argCount <= ps.Length) return m;
            }
        }
        return null;
    }

    internal static object InvokeMethod(MethodBase m, object target, Variant[] args)
    {
        var ps = m.GetParameters();
        var values = new object[ps.Length];
        // Missing arguments are filled with defaults or zero/null rather than reported, so a
        // delegate called through Callable.Call with too few arguments still runs, where Godot
        // reports an argument-count error.
        for (int i = 0; i < ps.Length; i++)
        {
            if (i < args.Length) values[i] = args[i].ConvertTo(ps[i].ParameterType);
            else if (ps[i].HasDefaultValue) values[i] = ps[i].DefaultValue;
            else values[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
        }
        try
        {
            return m.Invoke(target, values);
        }
        catch (TargetInvocationException e) when (e.InnerException != null)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
    }
}

public partial class RefCounted : GodotObject
{
}

/// <summary>A reference to a method: a C# delegate, or a method name on an object.</summary>
public readonly struct Callable
{
    private readonly Delegate _delegate;
    private readonly GodotObject _target;
    private readonly StringName _method;

    internal Callable(Delegate d)
    {
        _delegate = d;
        _target = null;
        _method = null;
    }

    public GodotObject Target => _target ?? (_delegate?.Target as GodotObject);
    public Delegate Delegate => _delegate;

    public static Callable From<T0>(Action<T0> action) => new Callable(action);

    public Variant Call(params Variant[] args)
    {
        args ??= System.Array.Empty<Variant>();
        if (_delegate != null)
        {
            if (_delegate is Action a)
            {
                a();
                return default;
            }
            var invoke = _delegate.GetType().GetMethod("Invoke");
            return Variant.FromObject(GodotObject.InvokeMethod(invoke, _delegate, args));
        }
        if (_target != null) return _target.Call(_method, args);
        return default;
    }

    public bool Equals(Callable other)
    {
        if (_delegate != null || other._delegate != null) return Equals(_delegate, other._delegate);
        return ReferenceEquals(_target, other._target) && _method == other._method;
    }

    public override bool Equals(object obj) => obj is Callable c && Equals(c);
    public override int GetHashCode() => _delegate?.GetHashCode() ?? HashCode.Combine(_target, _method?.ToString());
}

public interface IAwaiter<out TResult> : INotifyCompletion
{
    bool IsCompleted { get; }
    TResult GetResult();
}

/// <summary>What ToSignal returns: completes (once) when the source emits the signal.</summary>
public class SignalAwaiter : IAwaiter<Variant[]>
{
    private readonly GodotObject _target;
    private bool _completed;
    private Variant[] _result;
    private Action _continuation;

    public SignalAwaiter(GodotObject source, StringName signal, GodotObject target)
    {
        _target = target;
        source.AddRawHandler(signal, OnSignal, (uint)GodotObject.ConnectFlags.OneShot);
    }

    private void OnSignal(Variant[] args)
    {
        _result = args;
        _completed = true;
        var continuation = _continuation;
        _continuation = null;
        if (continuation != null && (_target == null || GodotObject.IsInstanceValid(_target)))
            continuation();
    }

    public bool IsCompleted => _completed;

    public void OnCompleted(Action continuation)
    {
        if (_completed) continuation();
        else _continuation = continuation;
    }

    public Variant[] GetResult() => _result;

    public IAwaiter<Variant[]> GetAwaiter() => this;
}
