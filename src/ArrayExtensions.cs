/*
 * Provides two stable sorts. The List overload rebuilds the list from a LINQ OrderBy that compares
 * elements with their own CompareTo. The array overload pairs each value with its original index
 * and sorts with a comparer that breaks ties on that index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ArrayExtensions
{
	public static void SortStable<T>(this List<T> list) where T : IComparable<T>
	{
		// OrderBy keeps equal elements in input order. Its result is materialized before Clear,
		// then copied back, so the caller's own list instance ends up reordered.
		List<T> list2 = list.OrderBy((T x) => x, new ArrayExtensions.ComparableComparer<T>()).ToList<T>();
		list.Clear();
		list.AddRange(list2);
	}

	public static void StableSort<T>(this T[] values, Comparison<T> comparison)
	{
		KeyValuePair<int, T>[] array = new KeyValuePair<int, T>[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			ref KeyValuePair<int, T> ptr = ref array[i];
			ptr = new KeyValuePair<int, T>(i, values[i]);
		}
		// Array.Sort alone is not stable, so the index pairs serve as keys and the values array is
		// reordered in lockstep with them.
		Array.Sort<KeyValuePair<int, T>, T>(array, values, new ArrayExtensions.StabilizingComparer<T>(comparison));
	}

	private class ComparableComparer<T> : IComparer<T> where T : IComparable<T>
	{
		public int Compare(T x, T y)
		{
			return x.CompareTo(y);
		}
	}

	private sealed class StabilizingComparer<T> : IComparer<KeyValuePair<int, T>>
	{
		private readonly Comparison<T> _comparison;

		public StabilizingComparer(Comparison<T> comparison)
		{
			this._comparison = comparison;
		}

		public int Compare(KeyValuePair<int, T> x, KeyValuePair<int, T> y)
		{
			int num = this._comparison(x.Value, y.Value);
			if (num == 0)
			{
				// Equal values fall back to their original index, so equal items from positions 3
				// and 5 keep that order.
				return x.Key.CompareTo(y.Key);
			}
			return num;
		}
	}
}
