// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Variant (a boxed value with Godot's conversions), StringName, NodePath and Rid.
using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using GArray = Godot.Collections.Array;

namespace Godot;

/// <summary>Any value that crosses the engine boundary; default(Variant) is nil.</summary>
public readonly struct Variant : IEquatable<Variant>
{
    private readonly object _obj;

    /// <summary>
    /// The value is held as a managed object reference, whereas Godot's Variant wraps a native
    /// engine value and is disposable.
    /// </summary>
    private Variant(object obj) => _obj = obj;

    /// <summary>The value held, as a plain object (null for nil).</summary>
    public object Obj => _obj;

    internal static Variant FromObject(object o) => o is Variant v ? v : new Variant(o);

    public T As<T>() => typeof(T) == typeof(Variant) ? (T)(object)this : (T)ConvertObject(_obj, typeof(T));

    internal object ConvertTo(Type type) => type == typeof(Variant) ? this : ConvertObject(_obj, type);

    public Vector2I AsVector2I() => As<Vector2I>();

    internal static object ConvertObject(object v, Type t)
    {
        if (t == typeof(object)) return v;
        if (v is Variant inner) v = inner._obj;
        if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
        if (t.IsInstanceOfType(v)) return v;
        if (t == typeof(Variant)) return new Variant(v);
        if (t == typeof(string)) return v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
        if (t == typeof(StringName)) return new StringName(v.ToString());
        if (t == typeof(NodePath)) return new NodePath(v.ToString());
        if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(v, CultureInfo.InvariantCulture));
        if (v is Enum && v is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
            return Convert.ChangeType(Convert.ToInt64(v, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
        if (t == typeof(Vector2) && v is Vector2I vi) return (Vector2)vi;
        if (t == typeof(Vector2I) && v is Vector2 vf) return new Vector2I((int)vf.X, (int)vf.Y);
        if (t == typeof(GArray) && v is IEnumerable items && v is not string)
        {
            var array = new GArray();
            foreach (var o in items) array.Add(FromObject(o));
            return array;
        }
        if (t.IsArray && v is IEnumerable elements && v is not string)
        {
            var elementType = t.GetElementType();
            var list = new System.Collections.Generic.List<object>();
            foreach (var o in elements) list.Add(ConvertObject(o, elementType));
            var result = System.Array.CreateInstance(elementType, list.Count);
            for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
            return result;
        }
        if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t))
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        throw new InvalidCastException($"A Variant holding {v.GetType().Name} cannot be converted to {t.Name}.");
    }

    public bool Equals(Variant other) => Equals(_obj, other._obj);
    public override bool Equals(object obj) => obj is Variant v && Equals(v);
    public override int GetHashCode() => _obj?.GetHashCode() ?? 0;
    public override string ToString() => _obj is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : _obj?.ToString() ?? "<null>";

    public static implicit operator Variant(bool from) => new(from);
    public static implicit operator Variant(int from) => new(from);
    public static implicit operator Variant(long from) => new(from);
    public static implicit operator Variant(byte from) => new(from);
    public static implicit operator Variant(float from) => new(from);
    public static implicit operator Variant(double from) => new(from);
    public static implicit operator Variant(string from) => new(from);
    public static implicit operator Variant(Vector2 from) => new(from);
    public static implicit operator Variant(Vector2I from) => new(from);
    public static implicit operator Variant(Color from) => new(from);
    public static implicit operator Variant(GodotObject from) => new(from);
    public static implicit operator Variant(StringName from) => new(from);
    public static implicit operator Variant(GArray from) => new(from);

    public static explicit operator bool(Variant from) => from.As<bool>();
    public static explicit operator int(Variant from) => from.As<int>();
}

/// <summary>An interned name; compares by its text.</summary>
public sealed class StringName : IEquatable<StringName>
{
    private readonly string _name;

    public StringName() => _name = "";
    public StringName(string name) => _name = name ?? "";

    public bool IsEmpty => _name.Length == 0;

    public static implicit operator StringName(string from) => from == null ? null : new StringName(from);
    public static implicit operator string(StringName from) => from?._name;

    public static bool operator ==(StringName left, StringName right) => left is null ? right is null : left.Equals(right);
    public static bool operator !=(StringName left, StringName right) => !(left == right);

    public bool Equals(StringName other) => other is not null && other._name == _name;
    public override bool Equals(object obj) => obj is StringName s && Equals(s);
    public override int GetHashCode() => _name.GetHashCode();
    public override string ToString() => _name;
}

/// <summary>A path to a node ("Child/Grandchild", "../Sibling", "/root/Main").</summary>
public sealed class NodePath : IEquatable<NodePath>
{
    private readonly string _path;

    public NodePath(string path) => _path = path ?? "";

    public bool Equals(NodePath other) => other is not null && other._path == _path;
    public override bool Equals(object obj) => obj is NodePath p && Equals(p);
    public override int GetHashCode() => _path.GetHashCode();
    public override string ToString() => _path;
}

/// <summary>A handle to a server-side object; here only a unique number.</summary>
public readonly struct Rid : IEquatable<Rid>
{
    private static long _last;
    private readonly ulong _id;

    private Rid(ulong id) => _id = id;

    /// <summary>
    /// Each Rid here is just the next number from a process-wide counter, starting at 1; in Godot,
    /// servers such as the rendering server hand out RIDs for the resources they own.
    /// </summary>
    internal static Rid New() => new Rid((ulong)Interlocked.Increment(ref _last));

    public bool IsValid => _id != 0;

    public bool Equals(Rid other) => _id == other._id;
    public override bool Equals(object obj) => obj is Rid r && Equals(r);
    public override int GetHashCode() => _id.GetHashCode();
    public override string ToString() => $"RID({_id})";
}
