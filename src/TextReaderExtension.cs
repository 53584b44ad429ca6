/*
 * Lazily yields a reader's lines until ReadLine returns null; reading happens during enumeration,
 * so the reader must stay open until then.
 */
using System.IO;
using System.Collections.Generic;

namespace Stalker_Mod_Manager
{
    static class TextReaderExtension
    {
        public static IEnumerable<string> Lines(this TextReader reader)
        {
            string line;
            while (null != (line = reader.ReadLine())) yield return line;
        }
    }
}
