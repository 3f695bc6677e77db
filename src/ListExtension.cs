/*
 * Adds helpers to List<T> that shuffle in place, test membership and predicates, count or find
 * matches, trim to a maximum length and format the contents as text. Each helper walks the list by
 * index in one pass and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class ListExtension {
    /// <summary>
    /// Fisher–Yates shuffle from the back: UnityEngine.Random.Range with int arguments excludes its
    /// upper bound, so i + 1 lets element i stay where it is.
    /// </summary>
    public static void Shuffle<T>(this List<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            int theRandomOne = UnityEngine.Random.Range(0, i + 1);
            T temp = list[theRandomOne];
            list[theRandomOne] = list[i];
            list[i] = temp;
        }
    }

    /// <summary>
    /// True when every item of other is found by Contains. An empty other gives true, duplicates in
    /// other are not counted, and the first missing item is logged before returning false.
    /// </summary>
    public static bool ContainsAll<T>(this List<T> list, List<T> other) {
        for(int i=0;i<other.Count;i++) {
            T thing = other[i];
            if (!list.Contains(thing)) {
                Debug.Log(list + " does not contain " + thing);
                return false;
            }
        }

        return true;
    }

    public static bool IsMatch<T>(this List<T> list, Predicate<T> match) {
        for(int i=0;i<list.Count;i++) {
            T thing = list[i];
            if (match(thing)) {
                return true;
            }
        }

        return false;
    }

    public static string ToListString<T>(this List<T> list) {
        StringBuilder sb = new StringBuilder(list.GetType() + ":\n");
        for (int i = 0; i < list.Count; i++) {
            T thing = list[i];
            sb.Append(thing + "\n");
        }

        return sb.ToString();
    }

    /// <summary>
    /// Keeps the first max items and drops the tail, e.g. 7 items with max 5 removes indexes 5 and
    /// 6. max must not be negative, since RemoveRange would then get a negative index and throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static void Clamp<T>(this List<T> list, int max) {
        int count = list.Count;
        if (count <= max) {
            return;
        }

        if (max == 0) {
            list.Clear();
            return;
        }

        int overage = count - max;
        if (overage > 0) {
            list.RemoveRange(count - overage, overage);
        }
    }

    public static int FindAllCount<T>(this List<T> list, Predicate<T> match) {
        int count = 0;
        for (int i = 0; i < list.Count; i++) {
            if (match(list[i])){
                count++;
            }
        }

        return count;
    }

    public static T FindObject<T>(this List<T> list, Predicate<T> match) where T : class {
        for (int i = 0; i < list.Count; i++) {
            T thing = list[i];
            if (match(thing)) {
                return thing;
            }
        }

        return null;
    }
}
