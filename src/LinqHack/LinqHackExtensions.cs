/*
 * Each method forwards to the System.Linq Enumerable or System.Array method of the same role, so
 * behaviour on null, empty or lazy input is theirs. Combine is Concat renamed, and Contains takes
 * an equality function rather than an IEqualityComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The extension forms of the LinqHack queries. Global on purpose: extension methods of the global
/// namespace are found before those of imported namespaces, so files that import both LinqHack
/// and System.Linq bind here without ambiguity.
/// </summary>
public static class LinqHackExtensions
{
	/// <summary>
	/// Deferred: the predicate runs only as the result is enumerated, again on each enumeration.
	/// </summary>
	public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.Where(source, predicate);
	}

	public static IEnumerable<TResult> Select<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
	{
		return Enumerable.Select(source, selector);
	}

	/// <summary>
	/// Deferred; throws InvalidCastException at the first element that is not a T, when enumerated.
	/// </summary>
	public static IEnumerable<T> Cast<T>(this IEnumerable source)
	{
		return Enumerable.Cast<T>(source);
	}

	public static IEnumerable<T> Combine<T>(this IEnumerable<T> first, IEnumerable<T> second)
	{
		return Enumerable.Concat(first, second);
	}

	public static T[] ToArray<T>(this IEnumerable<T> source)
	{
		return Enumerable.ToArray(source);
	}

	/// <summary>
	/// Throws ArgumentException when two elements give the same key.
	/// </summary>
	public static Dictionary<TKey, T> ToDictionary<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
	{
		return Enumerable.ToDictionary(source, keySelector);
	}

	/// <summary>
	/// Throws InvalidOperationException when no element matches; FirstOrDefault below returns
	/// default(T) instead.
	/// </summary>
	public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.First(source, predicate);
	}

	public static T FirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.FirstOrDefault(source, predicate);
	}

	public static T Last<T>(this IEnumerable<T> source)
	{
		return Enumerable.Last(source);
	}

	public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.All(source, predicate);
	}

	public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.Any(source, predicate);
	}

	public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate)
	{
		return Enumerable.Count(source, predicate);
	}

	/// <summary>
	/// Min and Max throw InvalidOperationException on an empty sequence, as float has no empty
	/// value.
	/// </summary>
	public static float Min<T>(this IEnumerable<T> source, Func<T, float> selector)
	{
		return Enumerable.Min(source, selector);
	}

	public static float Max<T>(this IEnumerable<T> source, Func<T, float> selector)
	{
		return Enumerable.Max(source, selector);
	}

	/// <summary>
	/// Checked: a total past int.MaxValue throws OverflowException.
	/// </summary>
	public static int Sum<T>(this IEnumerable<T> source, Func<T, int> selector)
	{
		return Enumerable.Sum(source, selector);
	}

	public static void ForEach<T>(this T[] source, Action<T> action)
	{
		Array.ForEach(source, action);
	}

	/// <summary>
	/// Returns default(T) when nothing matches, which is null for a class type.
	/// </summary>
	public static T Find<T>(this T[] source, Predicate<T> match)
	{
		return Array.Find(source, match);
	}

	/// <summary>
	/// True when an element equals value by the given comparison.
	/// </summary>
	public static bool Contains<T>(this IEnumerable<T> source, T value, Func<T, T, bool> equals)
	{
		// equals gets the element first and value second; the scan stops at the first true.
		return Enumerable.Any(source, item => equals(item, value));
	}
}
