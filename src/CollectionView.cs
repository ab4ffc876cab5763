using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// A sorted, filtered read-only view over a fixed set of items. Filter keeps the items whose
/// search key contains the text (case-insensitive). Neither Filter nor SetSort notifies: the
/// search box re-points the container after filtering, and that refills it.
/// </summary>
class CollectionView<T> : MyReadOnlyCollection<T>
{
	private readonly T[] _source;
	private readonly Dictionary<string, IComparer<T>> _sorts = new Dictionary<string, IComparer<T>>();
	private readonly List<T> _view = new List<T>();
	private string[] _keys;
	private int[] _order;
	private string _filter = string.Empty;

	public CollectionView(IEnumerable<T> source)
	{
		_source = source.ToArray();
		_order = Enumerable.Range(0, _source.Length).ToArray();
		Refresh();
	}

	protected override IList<T> Items
	{
		get { return _view; }
	}

	public void GenerateKeys(Action<T, StringBuilder> keyBuilder)
	{
		_keys = new string[_source.Length];
		var sb = new StringBuilder();
		for (int i = 0; i < _source.Length; i++) {
			sb.Length = 0;
			keyBuilder(_source[i], sb);
			_keys[i] = sb.ToString();
		}
		Refresh();
	}

	public void CreateSort(string name, IComparer<T> comparer)
	{
		_sorts[name] = comparer;
	}

	/// <summary>
	/// Stable, so items the comparer finds equal keep their source order.
	/// </summary>
	public void SetSort(string name)
	{
		var comparer = _sorts[name];
		_order = _order.OrderBy(i => _source[i], comparer).ThenBy(i => i).ToArray();
		Refresh();
	}

	public void Filter(string filter)
	{
		_filter = filter ?? string.Empty;
		Refresh();
	}

	private void Refresh()
	{
		_view.Clear();
		foreach (int i in _order) {
			if (_filter.Length == 0 || _keys == null || _keys[i].IndexOf(_filter, StringComparison.OrdinalIgnoreCase) >= 0) {
				_view.Add(_source[i]);
			}
		}
	}
}
