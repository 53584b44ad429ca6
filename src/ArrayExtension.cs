/*
 * Array helpers: Contains finds sub as a contiguous run inside sup, and FilterA copies the
 * matching elements into an exactly sized array.
 */
using System;
using System.Linq;

namespace Stalker_Mod_Manager
{
    static class ArrayExtension
    {
        public static bool Contains<T>(this T[] sup, T[] sub) where T : IEquatable<T>
        {
            int n = sup.Length, m = sub.Length;
            // An empty sub matches at i = 0, so it always counts as contained.
            return (n >= m) &&
                Enumerable.Range(0, n - m + 1).
                    Exists(i => Enumerable.Range(0, m).All(j => sup[i + j].Equals(sub[j])));
        }

        public static T[] FilterA<T>(this T[] a, Func<T, bool> f)
        {
            // f runs twice per element, once here and once in the copy loop, so it must give the
            // same answer both times.
            T[] b = new T[a.Fold(0, (x, count) => count + (f((T)x) ? 1 : 0))];
            // stuff, because List<T>.ConvertAll wastes memory
            int j = 0;
            foreach (T i in a)
                if (f(i)) { b[j] = i; ++j; }
            System.Diagnostics.Debug.Assert(j == b.Length);
            return b;
        }
    }
}
