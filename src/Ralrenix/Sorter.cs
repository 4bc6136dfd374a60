/*
 * Sorts lists and arrays in place by insertion sort: each element from index 1 on is lifted out,
 * larger predecessors shift one slot right, and it drops into the gap. The GameObject overload
 * orders by SqrDistance to a reference point, kept in a parallel key array that moves in step with
 * the list. The generic overloads shift while the comparison returns true, and a null comparer
 * falls back to ascending CompareTo order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ralrenix
{
  public static class Sorter
  {
    public static void Sort(this List<GameObject> list, Transform referencePoint)
    {
      // Keys are computed once up front, so no distance is recomputed during the shifts.
      float[] distArr = new float[list.Count];
      // calculate distances for each object
      for (int i = 0; i < list.Count; i++)
        distArr[i] = list[i].transform.position.SqrDistance(referencePoint.position);

      for (int i = 1; i < list.Count; i++)
      {
        GameObject obj = list[i];
        float objKey = distArr[i];
        int j;

        // iterate over sorted portion of list to find where the object fits
        for (j = i; j > 0 && distArr[j - 1] > objKey; j--)
        {
          list[j] = list[j - 1];
          distArr[j] = distArr[j - 1];
        }

        list[j] = obj;
        distArr[j] = objKey;
      }
    }

    public static void Sort<T>(this T[] array, Func<T, T, bool> comparer) where T : IComparable<T>
    {
      Func<T,T,bool> comparison = comparer ?? DefaultComparer<T>;
      for (int i = 1; i < array.Length; ++i)
      {
        var nextValue = array[i];
        var j = i;
        while (j > 0 && comparison(array[j - 1], nextValue))
        {
          array[j] = array[j - 1];
          j--;
        }
        array[j] = nextValue;
      }
    }

    public static void Sort<T>(this List<T> list, Func<T, T, bool> comparer) where T : IComparable<T>
    {
      Func<T, T, bool> comparison = comparer ?? DefaultComparer<T>;
      for (int i = 1; i < list.Count; ++i)
      {
        var nextValue = list[i];
        var j = i;
        while (j > 0 && comparison(list[j - 1], nextValue))
        {
          list[j] = list[j - 1];
          j--;
        }
        list[j] = nextValue;
      }
    }

    private static bool DefaultComparer<T>(T x, T y) where T : IComparable<T>
    {
      return x.CompareTo(y) > 0;
    }
  }
}
