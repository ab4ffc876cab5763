/*
 * Wraps a list supplied by a subclass as a read-only IList and IList<T>. Every read forwards to
 * Items, and each mutator is an explicit interface implementation that throws
 * NotSupportedException, so mutators are only reachable through an interface cast.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class MyReadOnlyCollection<T> : IList, IList<T>
{
    private const string ReadOnlyError = "Can't modify read-only collection.";

    /// <summary>
    /// Read on every call rather than cached, so whatever the subclass returns at that moment is
    /// what callers see.
    /// </summary>
    protected abstract IList<T> Items { get; }

    #region NotSupported methods

    void IList<T>.Insert(int index, T item)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    /// <summary>
    /// The interface indexer reads through the public one; setting through an IList&lt;T&gt;
    /// reference throws.
    /// </summary>
    T IList<T>.this[int index]
    {
        get { return this[index]; }
        set { throw new NotSupportedException(ReadOnlyError); }
    }

    /// <summary>
    /// Both enumerators come straight from Items, so changing Items during enumeration behaves as
    /// Items itself does.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Items.GetEnumerator();
    }

    void ICollection<T>.Add(T item)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    int IList.Add(object value)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void IList.Clear()
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException(ReadOnlyError);
    }

    object IList.this[int index]
    {
        get { return this[index]; }
        set { throw new NotSupportedException(ReadOnlyError); }
    }

    #endregion

    public int IndexOf(T item)
    {
        return Items.IndexOf(item);
    }

    public T this[int index]
    {
        get { return Items[index]; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return Items.GetEnumerator();
    }

    public bool Contains(T item)
    {
        return Items.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
        Items.CopyTo(array, arrayIndex);
    }

    public int Count
    {
        get { return Items.Count; }
    }

    public bool IsReadOnly
    {
        get { return true; }
    }

    /// <summary>
    /// The non-generic lookups cast Items to IList, which throws InvalidCastException if the
    /// subclass returns a list type that does not implement it.
    /// </summary>
    public bool Contains(object value)
    {
        return ((IList)Items).Contains(value);
    }

    public int IndexOf(object value)
    {
        return ((IList)Items).IndexOf(value);
    }

    /// <summary>
    /// Reported as fixed size because the non-generic Add, Insert and Remove members all throw.
    /// </summary>
    public bool IsFixedSize
    {
        get { return true; }
    }

    public void CopyTo(Array array, int index)
    {
        ((ICollection)Items).CopyTo(array, index);
    }

    public bool IsSynchronized
    {
        get { return false; }
    }

    /// <summary>
    /// The wrapper itself serves as the lock object.
    /// </summary>
    public object SyncRoot
    {
        get { return this; }
    }
}
