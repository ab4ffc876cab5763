using System;
using System.Collections.Generic;

/// <summary>
/// A list whose array and count are open (buffer, size) for tight loops; slots past size mean
/// nothing. The buffer starts empty and grows 4, 8, 16..., so a list given exactly eight items (an
/// octree node's children) has no spare slots; Trim cuts the buffer down to size.
/// </summary>
internal class BestList<T>
{
	public T[] buffer;
	public int size;

	public BestList()
	{
		buffer = new T[0];
	}

	public BestList(int capacity)
	{
		buffer = new T[capacity];
	}

	public int Count { get { return size; } }

	/// <summary>
	/// Setting it below size drops the items past it.
	/// </summary>
	public int Capacity
	{
		get { return buffer.Length; }
		set {
			if (value != buffer.Length) {
				Array.Resize(ref buffer, value);
			}
			if (size > value) {
				size = value;
			}
		}
	}

	public T this[int index]
	{
		get { return buffer[index]; }
		set { buffer[index] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) {
			Capacity = Math.Max(4, size * 2);
		}
		buffer[size++] = item;
	}

	public void AddRange(BestList<T> items)
	{
		if (size + items.size > buffer.Length) {
			Capacity = Math.Max(size + items.size, buffer.Length * 2);
		}
		Array.Copy(items.buffer, 0, buffer, size, items.size);
		size += items.size;
	}

	public void RemoveAt(int index)
	{
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public void Clear()
	{
		Array.Clear(buffer, 0, size);
		size = 0;
	}

	public void Trim()
	{
		Capacity = size;
	}

	/// <summary>
	/// A new, empty list of the same kind.
	/// </summary>
	public BestList<T> CreateList()
	{
		return new BestList<T>();
	}

	public T Find(Predicate<T> match)
	{
		for (var i = 0; i < size; i++) {
			if (match(buffer[i])) {
				return buffer[i];
			}
		}
		return default(T);
	}

	public void ForEach(Action<T> action)
	{
		for (var i = 0; i < size; i++) {
			action(buffer[i]);
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (var i = 0; i < size; i++) {
			yield return buffer[i];
		}
	}
}
