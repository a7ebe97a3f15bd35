#region Using Statements
using System.Collections.Generic;
#endregion

namespace MideRel.Extensions
{
	/// <summary>
	/// Null-or-empty tests for arrays, collections and strings.
	/// </summary>
	public static class CollectionExtensions
	{
		public static bool IsNullOrEmpty(this string value)
		{
			return string.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Null and empty both give true, so callers need no separate null check.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
		{
			return collection == null || collection.Count == 0;
		}
	}
}
