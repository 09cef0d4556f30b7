using System;

/// <summary>
/// Array helpers. RemoveItemFromArray returns a copy of the array without the first element equal
/// to the item; the array itself is left unchanged, so callers assign the result back.
/// </summary>
public static class ArrayExtensions
{
	public static T[] RemoveItemFromArray<T>(this T[] array, T item)
	{
		int index = Array.IndexOf(array, item);
		if (index < 0)
		{
			return array;
		}
		
		T[] result = new T[array.Length - 1];
		Array.Copy(array, 0, result, 0, index);
		Array.Copy(array, index + 1, result, index, array.Length - index - 1);
		return result;
	}
}
