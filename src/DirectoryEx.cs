/*
 * Directory operations: a depth-limited recursive copy, a move that falls back to moving entries
 * one by one, and best-effort helpers that swallow IO and access errors. SafeDelete clears
 * read-only flags first so that the recursive delete is not blocked by them.
 */
using System.IO;

namespace Stalker_Mod_Manager
{
    static class DirectoryEx
    {
        /// <summary>
        /// depth counts levels below src: 0 copies only src's own files, and deeper folders are
        /// skipped silently; File.Copy does not overwrite, so an existing target file throws.
        /// </summary>
        public static void Copy(string src, string dst, int depth = 8)
        {
            Directory.CreateDirectory(dst);
            foreach (string file in Directory.GetFiles(src))
            {
                File.Copy(file, Path.Combine(dst, Path.GetFileName(file)));
            }
            if (depth > 0)
                foreach (string d in Directory.GetDirectories(src))
                {
                    Copy(d, Path.Combine(dst, Path.GetFileName(d)), depth - 1);
                }
        }

        public static void Move(string src, string dst)
        {
            // Moves the children bottom-up, then deletes the emptied directory without recursion.
            void RecursiveMove(string path, string dest)
            {
                Directory.CreateDirectory(dest);
                foreach (string d in Directory.GetDirectories(path))
                    RecursiveMove(d, Path.Combine(dest, Path.GetFileName(d)));
                foreach (string f in Directory.GetFiles(path))
                    File.Move(f, Path.Combine(dest, Path.GetFileName(f)));
                Directory.Delete(path);
            }
            try
            {
                Directory.Move(src, dst);
            }
            catch (IOException)
            {
                // Reached when Directory.Move throws IOException, for example when moving across
                // volumes.
                RecursiveMove(src, dst);
            }
        }

        public static void RemoveReadOnly(string path)
        {
            try
            {
                var attributes = File.GetAttributes(path);
                File.SetAttributes(path, attributes & ~System.IO.FileAttributes.ReadOnly);
                // An error anywhere in this call skips the rest of this directory, not the whole
                // tree.
                if (0 != (attributes & System.IO.FileAttributes.Directory))
                {                
                    foreach (string f in Directory.GetFiles(path))
                        RemoveReadOnly(f);
                    foreach (string d in Directory.GetDirectories(path))
                        RemoveReadOnly(d);
                }
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }

        public static void SafeCreateDirectory(string path)
        {
            try {
                Directory.CreateDirectory(path);
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }

        public static void SafeDelete(string path)
        {
            RemoveReadOnly(path);
            try
            {
                Directory.Delete(path, true);
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }
    }
}
