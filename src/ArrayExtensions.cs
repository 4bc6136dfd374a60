/*
 * Generic array helpers: take-and-clear of the first non-null slot, a random pick through Unity's
 * generator, a linear equality search, and an element-wise map into a new array.
 */
using System;

public static class ArrayExtensions
{
    public static T GetObject<T>(this T[] array) where T : new()
    {
        if (array == null) return default(T);

        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == null) continue;
            // The first non-null slot is handed out and reset to default, so repeated calls drain
            // the array front to back; a null or all-null array yields default.
            T result = array[i];
            array[i] = default(T);
            return result;
        }
        return default(T);
    }

    public static T Random<T>(this T[] array)
    {
        if (array == null || array.Length == 0)
            return default(T);
        // The int overload of Range excludes its upper bound, so the index runs from 0 to Length -
        // 1.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static bool AnyEquals<T>(this T[] array, T item)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (Equals(array[i], item))
                return true;
        }
        return false;
    }

    public static U[] Convert<T, U>(this T[] array, Func<T, U> converter)
    {
        U[] output = new U[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            output [i]= converter.Invoke(array[i]);
        }
        return output;
    }
}
