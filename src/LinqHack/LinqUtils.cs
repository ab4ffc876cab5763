/*
 * Static forms of the queries, each forwarding to one System.Linq Enumerable method, called as
 * LinqUtils.Combine(a, b) rather than a.Combine(b). Unlike LinqHackExtensions it has First, Max
 * and Any without predicates, and no ToDictionary, Count or Contains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LinqHack
{
	/// <summary>
	/// Query helpers called as plain static methods. The extension forms are in LinqHackExtensions.
	/// </summary>
	public static class LinqUtils
	{
		public static IEnumerable<T> Where<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Enumerable.Where(source, predicate);
		}

		public static IEnumerable<TResult> Select<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, TResult> selector)
		{
			return Enumerable.Select(source, selector);
		}

		public static IEnumerable<T> Cast<T>(IEnumerable source)
		{
			return Enumerable.Cast<T>(source);
		}

		public static IEnumerable<T> Combine<T>(IEnumerable<T> first, IEnumerable<T> second)
		{
			return Enumerable.Concat(first, second);
		}

		public static T[] ToArray<T>(IEnumerable<T> source)
		{
			return Enumerable.ToArray(source);
		}

		/// <summary>
		/// Throws InvalidOperationException on an empty sequence.
		/// </summary>
		public static T First<T>(IEnumerable<T> source)
		{
			return Enumerable.First(source);
		}

		public static T First<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Enumerable.First(source, predicate);
		}

		public static T Last<T>(IEnumerable<T> source)
		{
			return Enumerable.Last(source);
		}

		/// <summary>
		/// Uses Comparer&lt;T&gt;.Default; for reference types it skips nulls and returns null on
		/// an empty sequence, for value types an empty sequence throws.
		/// </summary>
		public static T Max<T>(IEnumerable<T> source)
		{
			return Enumerable.Max(source);
		}

		public static bool Any<T>(IEnumerable<T> source)
		{
			return Enumerable.Any(source);
		}

		public static bool Any<T>(IEnumerable<T> source, Func<T, bool> predicate)
		{
			return Enumerable.Any(source, predicate);
		}
	}
}
