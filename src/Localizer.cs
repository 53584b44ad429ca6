/*
 * Loads translated UI texts when the class first initializes and exposes them by fixed index. The
 * static constructor registers each English text with an index. It then reads key/value pairs from
 * a language file chosen by the current UI culture and stores each translation at its key's index.
 * Any key the file does not cover, including when no file can be opened, falls back to the English
 * text itself and is also listed in Unlocalized. As a result, every index in Strings holds some
 * text once initialization ends.
 */
namespace Stalker_Mod_Manager
{
  using System;
  using Nemerle.Builtins;
  using Nemerle.Collections;

  using System.IO;
  using System.Collections.Generic;

  using Entry = Nemerle.Builtins.Tuple<bool, int>;

  public static class Localizer
  {
    /// <summary>
    /// Indexed by the numbers assigned in FillStringMap; for example, Strings[12] holds the text
    /// thrown when the game's install path cannot be found in the registry.
    /// </summary>
    public static readonly string[] Strings;
    /// <summary>
    /// The English keys that got no translation from the language file, in the order the map yields
    /// them; empty when the file covered every key.
    /// </summary>
    public static readonly string[] Unlocalized;

    /// <summary>
    /// Each key maps to (translated, index). Repeated keys are skipped by the Contains check, so
    /// one index serves every use of a text. The indices 0 to 61 must stay dense, because the array
    /// size comes from the key count.
    /// </summary>
    private static void FillStringMap (Hashtable<string, Entry> map)
    {
      if (!map.Contains ("Portions of this software are based on:"))
        map.Add ("Portions of this software are based on:", new Entry (false, 0));

      if (!map.Contains ("Additional thanks for their contributions go to:"))
        map.Add ("Additional thanks for their contributions go to:", new Entry (false, 1));

      if (!map.Contains ("Contact:"))
        map.Add ("Contact:", new Entry (false, 2));

      // This repeated check finds the key already present and adds nothing, and the same holds for
      // each later repeat such as "OK", so each key is added once.
      if (!map.Contains ("Contact:"))
        map.Add ("Contact:", new Entry (false, 2));

      if (!map.Contains ("OK"))
        map.Add ("OK", new Entry (false, 3));

      if (!map.Contains ("About {0} {1}"))
        map.Add ("About {0} {1}", new Entry (false, 4));

      if (!map.Contains ("The mod name is invalid. It should contain some letters."))
        map.Add ("The mod name is invalid. It should contain some letters.", new Entry (false, 5));

      if (!map.Contains ("A mod with this name is already installed."))
        map.Add ("A mod with this name is already installed.", new Entry (false, 6));

      if (!map.Contains ("A mod with this name is already installed, but not enabled."))
        map.Add ("A mod with this name is already installed, but not enabled.", new Entry (false, 7));

      if (!map.Contains ("The STALKER directory is not accessible. The mod manager needs to be run by the same user who has installed the game."))
        map.Add ("The STALKER directory is not accessible. The mod manager needs to be run by the same user who has installed the game.", new Entry (false, 8));

      if (!map.Contains ("Error"))
        map.Add ("Error", new Entry (false, 9));

      if (!map.Contains ("OK"))
        map.Add ("OK", new Entry (false, 3));

      // The key holds a real newline, so a file entry matches it only after Unescape turns the
      // escaped newline into one.
      if (!map.Contains ("More than one game data folder has been found.\nChoose which to install."))
        map.Add ("More than one game data folder has been found.\nChoose which to install.", new Entry (false, 10));

      if (!map.Contains ("Game Data Choice"))
        map.Add ("Game Data Choice", new Entry (false, 11));

      if (!map.Contains ("Unable to find the STALKER installation directory. The game might not have been installed properly."))
        map.Add ("Unable to find the STALKER installation directory. The game might not have been installed properly.", new Entry (false, 12));

      if (!map.Contains ("Install a mod from an archive"))
        map.Add ("Install a mod from an archive", new Entry (false, 13));

      if (!map.Contains ("Cancel"))
        map.Add ("Cancel", new Entry (false, 14));

      if (!map.Contains ("Install a mod from a folder"))
        map.Add ("Install a mod from a folder", new Entry (false, 15));

      if (!map.Contains ("OK"))
        map.Add ("OK", new Entry (false, 3));

      if (!map.Contains ("Install From..."))
        map.Add ("Install From...", new Entry (false, 16));

      if (!map.Contains ("About..."))
        map.Add ("About...", new Entry (false, 17));

      if (!map.Contains ("Installation in progress."))
        map.Add ("Installation in progress.", new Entry (false, 18));

      if (!map.Contains ("Mod is enabled"))
        map.Add ("Mod is enabled", new Entry (false, 19));

      if (!map.Contains ("&Install..."))
        map.Add ("&Install...", new Entry (false, 20));

      if (!map.Contains ("Icons View"))
        map.Add ("Icons View", new Entry (false, 21));

      if (!map.Contains ("Details View"))
        map.Add ("Details View", new Entry (false, 22));

      if (!map.Contains ("Diagram View"))
        map.Add ("Diagram View", new Entry (false, 23));

      if (!map.Contains ("Updating STALKER:"))
        map.Add ("Updating STALKER:", new Entry (false, 24));

      if (!map.Contains ("&Uninstall"))
        map.Add ("&Uninstall", new Entry (false, 25));

      if (!map.Contains ("This mod is made for version {0} of the game. Version {1} of the game is installed. The mod may work incorrectly. Do you want to install it?"))
        map.Add ("This mod is made for version {0} of the game. Version {1} of the game is installed. The mod may work incorrectly. Do you want to install it?", new Entry (false, 26));

      if (!map.Contains ("Version Mismatch"))
        map.Add ("Version Mismatch", new Entry (false, 27));

      if (!map.Contains ("Error"))
        map.Add ("Error", new Entry (false, 9));

      if (!map.Contains ("Warning"))
        map.Add ("Warning", new Entry (false, 28));

      if (!map.Contains ("Archives"))
        map.Add ("Archives", new Entry (false, 29));

      if (!map.Contains ("Install Mod"))
        map.Add ("Install Mod", new Entry (false, 30));

      if (!map.Contains ("Install mod from the folder:"))
        map.Add ("Install mod from the folder:", new Entry (false, 31));

      if (!map.Contains ("OK"))
        map.Add ("OK", new Entry (false, 3));

      if (!map.Contains ("Mod Conflict Details"))
        map.Add ("Mod Conflict Details", new Entry (false, 32));

      if (!map.Contains ("Conflicts between (1) {0} and (2) {1}:"))
        map.Add ("Conflicts between (1) {0} and (2) {1}:", new Entry (false, 33));

      if (!map.Contains ("File Conflicts:"))
        map.Add ("File Conflicts:", new Entry (false, 34));

      if (!map.Contains ("Line Conflicts:"))
        map.Add ("Line Conflicts:", new Entry (false, 35));

      if (!map.Contains ("line {0}:"))
        map.Add ("line {0}:", new Entry (false, 36));

      if (!map.Contains ("line {0}:"))
        map.Add ("line {0}:", new Entry (false, 36));

      if (!map.Contains ("Name"))
        map.Add ("Name", new Entry (false, 37));

      if (!map.Contains ("Version"))
        map.Add ("Version", new Entry (false, 38));

      if (!map.Contains ("Author"))
        map.Add ("Author", new Entry (false, 39));

      if (!map.Contains ("Description"))
        map.Add ("Description", new Entry (false, 40));

      if (!map.Contains ("Status"))
        map.Add ("Status", new Entry (false, 41));

      if (!map.Contains ("active"))
        map.Add ("active", new Entry (false, 42));

      if (!map.Contains ("inactive"))
        map.Add ("inactive", new Entry (false, 43));

      if (!map.Contains ("active"))
        map.Add ("active", new Entry (false, 42));

      if (!map.Contains ("inactive"))
        map.Add ("inactive", new Entry (false, 43));

      if (!map.Contains ("OK"))
        map.Add ("OK", new Entry (false, 3));

      if (!map.Contains ("Mod Conflict"))
        map.Add ("Mod Conflict", new Entry (false, 44));

      if (!map.Contains ("{0} conflicts with {1}.\r\nWhich mod should be given priority?"))
        map.Add ("{0} conflicts with {1}.\r\nWhich mod should be given priority?", new Entry (false, 45));

      if (!map.Contains ("Readme"))
        map.Add ("Readme", new Entry (false, 46));

      if (!map.Contains ("Close"))
        map.Add ("Close", new Entry (false, 47));

      if (!map.Contains ("Contents"))
        map.Add ("Contents", new Entry (false, 48));

      if (!map.Contains ("Delete"))
        map.Add ("Delete", new Entry (false, 49));

      if (!map.Contains ("Snapshots"))
        map.Add ("Snapshots", new Entry (false, 50));

      if (!map.Contains ("Load"))
        map.Add ("Load", new Entry (false, 51));

      if (!map.Contains ("Save"))
        map.Add ("Save", new Entry (false, 52));

      if (!map.Contains ("A snapshot keeps the enabled mods, the saved games and the settings."))
        map.Add ("A snapshot keeps the enabled mods, the saved games and the settings.", new Entry (false, 53));

      if (!map.Contains ("Game Snapshots"))
        map.Add ("Game Snapshots", new Entry (false, 54));

      if (!map.Contains ("Home page:"))
        map.Add ("Home page:", new Entry (false, 55));

      if (!map.Contains ("License"))
        map.Add ("License", new Entry (false, 56));

      if (!map.Contains ("&Snapshots..."))
        map.Add ("&Snapshots...", new Entry (false, 57));

      if (!map.Contains ("Mods"))
        map.Add ("Mods", new Entry (false, 58));

      if (!map.Contains ("Saved Games"))
        map.Add ("Saved Games", new Entry (false, 59));

      if (!map.Contains ("Settings"))
        map.Add ("Settings", new Entry (false, 60));

      if (!map.Contains ("&Readme..."))
        map.Add ("&Readme...", new Entry (false, 61));
    }


    /// <summary>
    /// Strings is allocated before the file is read, because the finally block writes English
    /// fallbacks into it even when reading fails.
    /// </summary>
    static Localizer ()
    {
      // The capacity of 1 is only a starting size; the table grows as FillStringMap adds its keys.
      var map = new Hashtable<string, Entry> (1);
      
      FillStringMap (map);



      // The size is the number of distinct keys, 62, which matches the highest index, 61, plus
      // one.
      Strings = new string [map.Count];

      try
      {
        using (var sr = GetLocalizationFile ())
        {
          // The loop reads at most as many entries as there are keys. With 62 keys, a file holding
          // 70 entries has its last 8 ignored, and a file entry whose key is not in the map still
          // uses up one of the 62 reads.
          var cnt = map.Count;

          while (cnt > 0)
          {
            // Each entry takes three lines: key, value and a discarded separator. If the file ends
            // early, ReadLine returns null and Unescape throws, which ends the loop through the
            // catch while keeping the translations already stored.
            var key   = Unescape (sr.ReadLine ());
            var value = Unescape (sr.ReadLine ());
            sr.ReadLine ();
            
            if (map.Contains (key))
            {
              var i = map [key].Field1;
              Strings [i] = value;
              // Marking the entry true stops the finally block from overwriting this translation
              // with the English key. If a key appears twice in the file, its later value replaces
              // the earlier one.
              map [key] = new Entry (true, i);
            }
            
            --cnt;
          }
        }
      }
      catch (Exception)
      { }
      finally
      {
        // Runs whether or not the file was read, so without a language file every index gets its
        // English key and every key lands in Unlocalized.
        var unlocalized = new UnlocalizedCollector ();

        map.Iter (unlocalized);
        
        Unlocalized = unlocalized.Keys.ToArray ();
      }
    }

    /// <summary>
    /// Opens the language file in the application's startup folder, named after the current UI
    /// culture's two-letter code; for example, a German UI gives language-de.txt. If that file is
    /// missing, it falls back to language-en.txt. If that is missing too, or any other error
    /// occurs, the exception reaches the static constructor's catch. The caller disposes the
    /// reader.
    /// </summary>
    private static TextReader GetLocalizationFile ()
    {
      var filePattern = "language-{0}.txt";
      
      try
      {
        var lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        var filePath = Path.Combine (System.Windows.Forms.Application.StartupPath, string.Format (filePattern, lang));
        return new StreamReader (filePath, System.Text.Encoding.UTF8); // throws FileNotFoundException
      }
      catch (FileNotFoundException)
      {
        // try English localization
        return new StreamReader (Path.Combine (System.Windows.Forms.Application.StartupPath, string.Format (filePattern, "en")), System.Text.Encoding.UTF8);
      }
      catch (Exception)
      {
        // A bare throw keeps the original stack trace; errors other than FileNotFoundException,
        // such as a missing directory, get no English fallback.
        throw;
      }
    }

    /// <summary>
    /// Turns an escaped backslash into one backslash, then the characters backslash and r into a
    /// carriage return, then backslash and n into a newline; for example, the file text
    /// Choose\nwhich becomes two lines. A null line throws.
    /// </summary>
    private static string Unescape (string str)
    {
      return str.Replace ("\\\\", "\\").Replace ("\\r", "\r").Replace ("\\n", "\n");
    }

    /// <summary>
    /// map.Iter calls this for every key and entry after loading; Field0 tells whether a
    /// translation was stored and Field1 is the index into Strings.
    /// </summary>
    private sealed class UnlocalizedCollector : FunctionVoid<string, Entry>
    {
      internal readonly List<string> Keys = new List<string> ();

      public override void apply_void (string key, Entry val)
      {
        if (!val.Field0)
        {
          Keys.Add (key);
          // Puts the English key into the slot that no translation filled, so no index used by the
          // map is left null.
          Strings [val.Field1] = key;
        }
      }
    }
  }
}
