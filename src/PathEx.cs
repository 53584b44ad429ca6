/*
 * Path helpers: a strict, case-insensitive subdirectory test on full paths, and a function that
 * ensures a trailing separator.
 */
using System.IO;
using System;

namespace Stalker_Mod_Manager
{
    static class PathEx
    {
        public static bool IsSubDir(string dir, string subdir)
        {
            string
                p = Path.GetFullPath(dir),
                sp = Path.GetFullPath(subdir);
            // The separator check stops C:\foo from counting C:\foobar as inside it; equal paths
            // fail the length test.
            return (sp.Length > p.Length) && sp.StartsWith(p, StringComparison.OrdinalIgnoreCase) &&
                ((p[p.Length - 1] != Path.DirectorySeparatorChar)
                    ? (sp[p.Length] == Path.DirectorySeparatorChar)
                    : (sp[p.Length - 1] == Path.DirectorySeparatorChar));
        }

        public static string TerminateDirectoryPath(string path)
        {
            return ((path.Length > 0) && (path[path.Length - 1] == Path.DirectorySeparatorChar))
                ? path
                : path + Path.DirectorySeparatorChar;
        }
    }
}
