// Stand-in for NGUI's BetterList<T>: a growable array with a public buffer and size.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) {
			yield return buffer[i];
		}
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) {
			System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
		}
		buffer[size++] = item;
	}

	public bool Contains(T item) { return buffer != null && System.Array.IndexOf(buffer, item, 0, size) >= 0; }

	public bool Remove(T item)
	{
		int i = buffer == null ? -1 : System.Array.IndexOf(buffer, item, 0, size);
		if (i >= 0) {
			RemoveAt(i);
		}
		return i >= 0;
	}

	/// <summary>
	/// Out-of-range indices throw here; NGUI's RemoveAt ignores them.
	/// </summary>
	public void RemoveAt(int index)
	{
		System.Array.Copy(buffer, index + 1, buffer, index, size - index - 1);
		buffer[--size] = default(T);
	}

	/// <summary>
	/// Also drops the buffer; NGUI's Clear keeps it.
	/// </summary>
	public void Clear() { size = 0; buffer = null; }

	public T[] ToArray()
	{
		T[] result = new T[size];
		if (size > 0) {
			System.Array.Copy(buffer, result, size);
		}
		return result;
	}

	public void Sort(System.Comparison<T> comparer)
	{
		if (size > 0) {
			System.Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer));
		}
	}
}
