using System;
using System.Collections;
using System.Collections.Generic;

namespace AltLinq
{
    /// <summary>
    /// The query operators the game's files use through "using AltLinq;". Each hands on to
    /// System.Linq, which a file must then not import as well (the calls would be ambiguous).
    /// </summary>
    public static class Enumerable
    {
        public static IEnumerable<T> Where<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate)
        {
            return System.Linq.Enumerable.Where(_Source, _Predicate);
        }

        public static IEnumerable<TResult> Select<T, TResult>(this IEnumerable<T> _Source, Func<T, TResult> _Selector)
        {
            return System.Linq.Enumerable.Select(_Source, _Selector);
        }

        public static IEnumerable<TResult> SelectMany<T, TResult>(this IEnumerable<T> _Source, Func<T, IEnumerable<TResult>> _Selector)
        {
            return System.Linq.Enumerable.SelectMany(_Source, _Selector);
        }

        public static bool Any<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.Any(_Source);
        }

        public static bool Any<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate)
        {
            return System.Linq.Enumerable.Any(_Source, _Predicate);
        }

        public static int Count<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.Count(_Source);
        }

        public static int Count<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate)
        {
            return System.Linq.Enumerable.Count(_Source, _Predicate);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.FirstOrDefault(_Source);
        }

        public static T FirstOrDefault<T>(this IEnumerable<T> _Source, Func<T, bool> _Predicate)
        {
            return System.Linq.Enumerable.FirstOrDefault(_Source, _Predicate);
        }

        public static T Last<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.Last(_Source);
        }

        public static IEnumerable<T> OrderBy<T, TKey>(this IEnumerable<T> _Source, Func<T, TKey> _KeySelector)
        {
            return System.Linq.Enumerable.OrderBy(_Source, _KeySelector);
        }

        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> _Source, Func<T, TKey> _KeySelector)
        {
            return System.Linq.Enumerable.DistinctBy(_Source, _KeySelector);
        }

        public static IEnumerable<TResult> OfType<TResult>(this IEnumerable _Source)
        {
            return System.Linq.Enumerable.OfType<TResult>(_Source);
        }

        public static IEnumerable<TResult> Cast<TResult>(this IEnumerable _Source)
        {
            return System.Linq.Enumerable.Cast<TResult>(_Source);
        }

        public static T[] ToArray<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.ToArray(_Source);
        }

        public static List<T> ToList<T>(this IEnumerable<T> _Source)
        {
            return System.Linq.Enumerable.ToList(_Source);
        }
    }
}
