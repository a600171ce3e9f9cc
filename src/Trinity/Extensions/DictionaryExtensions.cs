/*
 * Copies a dictionary into parallel key and value arrays; Keys and Values enumerate in matching
 * order, so keys[i] pairs with values[i].
 */
using System;
using System.Collections.Generic;

namespace Trinity.Extensions
{
	public static class DictionaryExtensions
	{
		public static void ToArrays<K, V> (this Dictionary<K, V> dict, out int count, out K[] keys, out V[] values)
		{
			count = dict.Count;
			keys = new K[dict.Count];
			dict.Keys.CopyTo (keys, 0);
			values = new V[dict.Count];
			dict.Values.CopyTo (values, 0);
		}
	}
}
