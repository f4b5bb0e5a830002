/*
 * Tests whether a value lies strictly between two bounds; for int, 5.InRange(1, 10) is true and
 * 1.InRange(1, 10) is false.
 */
using System;

public static class IComparableExtension
{
    public static bool InRange<T>(this T value, T from, T to) where T : IComparable<T>
    {
        return value.CompareTo(from) >= 1 && !(value.CompareTo(to) > -1);
    }
}
