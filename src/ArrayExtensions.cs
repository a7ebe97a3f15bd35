using System;

/// <summary>
/// Array helpers used without a namespace import.
/// </summary>
public static class ArrayExtensions
{
    /// <summary>
    /// Returns a new array without the element at index; the array itself is left unchanged.
    /// </summary>
    public static T[] RemoveObjectAtIndex<T>(this T[] array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        if (index < 0 || index >= array.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        T[] result = new T[array.Length - 1];
        Array.Copy(array, 0, result, 0, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        return result;
    }
}
