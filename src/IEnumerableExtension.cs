/*
 * LINQ-like helpers over sequences: Exists and Find stop at the first element that satisfies the
 * predicate, and Fold threads an accumulator through each element. The non-generic overloads skip
 * elements that are not T, nulls included, and Find returns its result as a Nemerle option.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
    static class IEnumerableExtension
    {
        public static bool Exists<T>(this IEnumerable<T> e, Func<T, bool> f)
        {
            bool result = false;
            foreach (T x in e)
            {
                // The check comes before f, so the loop ends right after the first true without
                // calling f again.
                if (result) break;
                result = f(x);
            }
            return result;
        }

        public static bool Exists<T>(this IEnumerable e, Func<T, bool> f)
        {
            bool result = false;
            foreach (object x in e)
            {
                if (result) break;
                if (x is T)
                {
                    if (f((T)x)) return true;
                }
            }
            return result;
        }

        public static option<T> Find<T>(this IEnumerable e, Func<T, bool> f)
        {
            option<T> result = option<T>.None._N_constant_object;
            foreach (object x in e)
            {
                if (!result.IsNone) break;
                if (x is T)
                {
                    if (f((T)x)) return new option<T>.Some((T)x);
                }
            }
            return result;
        }

        public static T Fold<T>(this IEnumerable e, T acc, Func<object, T, T> f)
        {
            // f takes the element first and the accumulator second, and returns the new
            // accumulator.
            foreach (object x in e) acc = f(x, acc);
            return acc;
        }
    }
}
