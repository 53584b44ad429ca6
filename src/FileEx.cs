/*
 * Deletes a file on a best-effort basis, ignoring IO and access errors, so a locked or protected
 * file stays in place.
 */
using System.IO;

namespace Stalker_Mod_Manager
{
    static class FileEx
    {
        public static void SafeDelete(string path)
        {
            try {
                File.Delete(path);
            }
            catch (IOException) { }
            catch (System.UnauthorizedAccessException) { }
        }
    }
}
