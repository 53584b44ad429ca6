namespace Stalker_Mod_Manager
{
  using Nemerle.Builtins;
  using Nemerle.Core;
  using Nemerle.Collections;

  using System.IO;

  /// <summary>
  /// Joins list elements into one path, so [a, b, c] becomes a\b\c under Path.Combine rules.
  /// </summary>
  internal static class NPath
    // provides a path combination method like python's os.path.join for
    // Nemerle.Core.list<string>, e.g. [a, b] -> a/b
  {
    public static string Combine (list<string> file)
    {
      var path = new PathAccumulator ();

      // IterRight visits the last element first, and each one goes in front of the path built so
      // far; because Path.Combine drops everything before a rooted part, a later absolute element
      // replaces the earlier ones. An empty list yields "".
      ListExtension.IterRight<string> (file, path);
      return path.Path;
    }

    private sealed class PathAccumulator : FunctionVoid<string>
    {
      internal string Path = "";

      /// <summary>
      /// Each call puts one element in front of the path built so far.
      /// </summary>
      public override void apply_void (string f)
      {
        Path = System.IO.Path.Combine (f, Path);
      }
    }
  }

  public class GameDetector : IGameDetector
  {
    public GameDetector ()
    { 
    }
    
    public string GetGamePath ()
    {
      // Only a found string value counts; a missing key or value falls through to the exception.
      var some = RegValue (_regPathValue) as option<string>.Some;
      if (some != null)
        return some.val;
      // Strings[12] is the "Unable to find the STALKER installation directory" text.
      throw new DirectoryNotFoundException (Localizer.Strings [12]);
    }

    private const string _regKey    = @"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-SHOC";
    private const string _regKey64  = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-SHOC";
    private const string _regLangValue = "InstallLang";
    private const string _regPathValue = "InstallPath";
    private const string _regVersionValue = "InstallVers";
    private const string _gameDataName = "gamedata";


    public string GetGameDataPath ()
    {
      return Path.Combine (GetGamePath (), _gameDataName);
    }


    public string GetGameVersion ()
    {
      var some = RegValue (_regVersionValue) as option<string>.Some;
      if (some != null)
        return some.val;
      // Default when no registry key holds a version value.
      return "1.0000";
    }


    public string GetGameLanguage ()
    {
      var some = RegValue (_regLangValue) as option<string>.Some;
      if (some != null)
        return some.val;
      // Default language when the registry has none.
      return "en";
    }


    private option<string> RegValue (string regValue)
    {
      // The plain key is tried first, then the Wow6432Node key; Find returns the first key that
      // holds the value.
      var keys = new list<string>.Cons (_regKey, new list<string>.Cons (_regKey64, list<string>.Nil._N_constant_object));
      return ListExtension.Find<string, string> (keys, new RegistryLookup (regValue));
    }

    private sealed class RegistryLookup : Function<string, option<string>>
    {
      private readonly string _regValue;

      public RegistryLookup (string regValue)
      {
        _regValue = regValue;
      }

      public override option<string> apply (string regKey)
      {
        // Registry.GetValue returns null when the value is absent and also when the key is absent.
        // The cast throws if the value is not a string.
        var v = (string) Microsoft.Win32.Registry.GetValue (regKey, _regValue, null);
        if (v == null)
          return option<string>.None._N_constant_object;
        return new option<string>.Some (v);
      }
    }
    
  }
}
