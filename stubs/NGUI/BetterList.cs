// Stand-in for NGUI's BetterList<T> (own code, written from the game's callers).
using System;
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer;
    public int size = 0;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    void Grow()
    {
        T[] next = new T[buffer == null ? 32 : Math.Max(buffer.Length << 1, 32)];
        if (buffer != null && size > 0) Array.Copy(buffer, next, size);
        buffer = next;
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length) Grow();
        buffer[size++] = item;
    }

    public void Insert(int index, T item)
    {
        if (buffer == null || size == buffer.Length) Grow();
        if (index < 0 || index >= size) { Add(item); return; }
        Array.Copy(buffer, index, buffer, index + 1, size - index);
        buffer[index] = item;
        ++size;
    }

    public int IndexOf(T item)
    {
        if (buffer == null) return -1;
        var cmp = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return i;
        return -1;
    }

    public bool Contains(T item) { return IndexOf(item) >= 0; }

    public bool Remove(T item)
    {
        int i = IndexOf(item);
        if (i < 0) return false;
        RemoveAt(i);
        return true;
    }

    public void RemoveAt(int index)
    {
        if (buffer == null || index < 0 || index >= size) return;
        --size;
        Array.Copy(buffer, index + 1, buffer, index, size - index);
        buffer[size] = default(T);
    }

    public T Pop()
    {
        if (buffer == null || size == 0) return default(T);
        T item = buffer[--size];
        buffer[size] = default(T);
        return item;
    }

    public void Clear() { size = 0; if (buffer != null) Array.Clear(buffer, 0, buffer.Length); }
    public void Release() { size = 0; buffer = null; }

    public T[] ToArray()
    {
        T[] result = new T[size];
        if (size > 0) Array.Copy(buffer, result, size);
        return result;
    }

    public void Sort(Comparison<T> comparer)
    {
        if (size > 1) Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer));
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i) yield return buffer[i];
    }

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
