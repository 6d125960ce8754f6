// Stand-in for the Godot engine (written from its callers in this project, not from Godot's source).
// Godot.Collections.Array (of Variants) and Array<T>, as plain lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Godot.Collections;

public sealed class Array : IList<Variant>, IReadOnlyList<Variant>, ICollection, IDisposable
{
    private readonly List<Variant> _items;

    public Array() => _items = new List<Variant>();

    public Variant this[int index]
    {
        get => _items[index];
        set => _items[index] = value;
    }

    public int Count => _items.Count;
    public bool IsReadOnly => false;
    bool ICollection.IsSynchronized => false;
    object ICollection.SyncRoot => _items;

    public void Add(Variant item) => _items.Add(item);
    public void Clear() => _items.Clear();
    public bool Contains(Variant item) => _items.Contains(item);
    public int IndexOf(Variant item) => _items.IndexOf(item);
    public void Insert(int index, Variant item) => _items.Insert(index, item);
    public bool Remove(Variant item) => _items.Remove(item);
    public void RemoveAt(int index) => _items.RemoveAt(index);
    public void CopyTo(Variant[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
    void ICollection.CopyTo(System.Array array, int index) => ((ICollection)_items).CopyTo(array, index);
    public IEnumerator<Variant> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    /// <summary>
    /// Does nothing in this stub; Godot's Array.Dispose releases the engine-side array it wraps.
    /// </summary>
    public void Dispose() { }
    public override string ToString() => "[" + string.Join(", ", _items.Select(v => v.ToString())) + "]";
}

public sealed class Array<T> : IList<T>, IReadOnlyList<T>, ICollection<T>, IEnumerable<T>
{
    private readonly List<T> _items;

    /// <summary>
    /// Copies the items into a new list; this stub offers only this constructor, while Godot's
    /// Array&lt;T&gt; can also be created empty.
    /// </summary>
    public Array(IEnumerable<T> collection) => _items = new List<T>(collection);

    public T this[int index]
    {
        get => _items[index];
        set => _items[index] = value;
    }

    public int Count => _items.Count;
    public bool IsReadOnly => false;

    public void Add(T item) => _items.Add(item);
    public void Clear() => _items.Clear();
    public bool Contains(T item) => _items.Contains(item);
    public int IndexOf(T item) => _items.IndexOf(item);
    public void Insert(int index, T item) => _items.Insert(index, item);
    public bool Remove(T item) => _items.Remove(item);
    public void RemoveAt(int index) => _items.RemoveAt(index);
    public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    public override string ToString() => "[" + string.Join(", ", _items) + "]";
}
