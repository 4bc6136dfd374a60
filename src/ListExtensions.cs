using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    /// <summary>
    /// Fisher-Yates shuffle in place.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    /// <summary>
    /// Removes and returns the first item.
    /// </summary>
    public static T Dequeue<T>(this List<T> list)
    {
        T item = list[0];
        list.RemoveAt(0);
        return item;
    }

    /// <summary>
    /// A random item, taken out of the list when remove is set.
    /// </summary>
    public static T Random<T>(this List<T> list, bool remove)
    {
        int i = UnityEngine.Random.Range(0, list.Count);
        T item = list[i];
        if (remove)
        {
            list.RemoveAt(i);
        }
        return item;
    }

    /// <summary>
    /// Adds the item unless the list already holds max items.
    /// </summary>
    public static void Push<T>(this List<T> list, T item, int max)
    {
        if (list.Count < max)
        {
            list.Add(item);
        }
    }

    /// <summary>
    /// Removes and returns the last item; default when the list is empty.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        T item = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return item;
    }

    /// <summary>
    /// The direct children only, without the transform itself.
    /// </summary>
    public static Transform[] GetTransformsInChildrenOnly(this Transform parent)
    {
        Transform[] children = new Transform[parent.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = parent.GetChild(i);
        }
        return children;
    }
}
