using System;

/// <summary>
/// Selection in linear time: the pivot is the median of the medians of groups of five.
/// </summary>
internal static class MedianOfMedians
{
	/// <summary>
	/// The value at fraction of the way through the sorted values (0 the smallest, 1 the largest),
	/// e.g. 0.5 gives the median. The array itself is left as it is.
	/// </summary>
	public static float selection_algorithm(float[] values, float fraction)
	{
		if (values.Length == 0) {
			return 0;
		}
		var a = (float[])values.Clone();
		var k = Math.Clamp((int)(fraction * (a.Length - 1)), 0, a.Length - 1);
		return Select(a, 0, a.Length - 1, k);
	}

	static float Select(float[] a, int left, int right, int k)
	{
		while (left < right) {
			var pivot = Pivot(a, left, right);
			// Three-way partition: below, equal to and above the pivot.
			int lt = left, gt = right, i = left;
			while (i <= gt) {
				if (a[i] < pivot) {
					Swap(a, lt++, i++);
				} else if (a[i] > pivot) {
					Swap(a, i, gt--);
				} else {
					i++;
				}
			}
			if (k < lt) {
				right = lt - 1;
			} else if (k > gt) {
				left = gt + 1;
			} else {
				return pivot;
			}
		}
		return a[left];
	}

	static float Pivot(float[] a, int left, int right)
	{
		var m = left;
		for (var i = left; i <= right; i += 5) {
			var end = Math.Min(i + 4, right);
			// Insertion sort of the group, then its median moves to the front of the range.
			for (var j = i + 1; j <= end; j++) {
				for (var n = j; n > i && a[n - 1] > a[n]; n--) {
					Swap(a, n - 1, n);
				}
			}
			Swap(a, m++, (i + end) / 2);
		}
		return Select(a, left, m - 1, left + (m - 1 - left) / 2);
	}

	static void Swap(float[] a, int i, int j)
	{
		var t = a[i];
		a[i] = a[j];
		a[j] = t;
	}
}
