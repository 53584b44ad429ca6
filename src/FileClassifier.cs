/*
 * Classifies a path as text by its extension, looking it up by binary search in a sorted table.
 */
using System;
using System.IO;

namespace Stalker_Mod_Manager
{
    class FileClassifier
    {
        readonly string[] _text_extensions;

        public FileClassifier()
        {
            // BinarySearch in IsTextFile needs this array sorted with the same default comparer,
            // and the sort below provides that.
            _text_extensions = new string[]{
                ".bat",
                ".c",
                ".cmd",
                ".cpp",
                ".inf",
                ".ini",
                ".log",
                ".ltx",
                ".s",
                ".script",
                ".seq",
                ".txt",
                ".xml" };
            // an inplace sort is nice.
            Array.Sort(_text_extensions);
        }

        public bool IsTextFile(string path)
        {
            // Trailing '~' and '_' are stripped, so "a.ini~" counts as ".ini"; the lookup is
            // case-sensitive, so ".INI" is not text.
            string p = Path.GetExtension(path).TrimEnd(new char[] { '~', '_' });
            return Array.BinarySearch(_text_extensions, p) >= 0;
        }
    }
}
