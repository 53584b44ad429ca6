/*
 * Visits a Nemerle list's elements from last to first by recursing on the tail before the head,
 * one stack frame per element.
 */
using System;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
    static class ListExtension
    {
        public static void IterRight<T>(this list<T> l, Action<T> f)
        {
            if (l is list<T>.Cons cons)
            {
                cons.tl.IterRight(f);
                f(cons.hd);
            }
        }
    }
}
