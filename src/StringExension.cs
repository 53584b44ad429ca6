/*
 * Builds a new string that keeps only the characters for which the predicate is true, in their
 * original order.
 */
using System;
using System.Text;

namespace Stalker_Mod_Manager
{
    static class StringExension
    {
        public static string Filter(this string s, Func<char, bool> f)
        {
            var builder = new StringBuilder();
            foreach (char c in s) { if (f(c)) builder.Append(c); }
            return builder.ToString();
        }
    }
}
