using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Stalker_Mod_Manager
{
  /// <summary>
  /// The program's work without its window, so that it can run and be tested on its own.
  /// </summary>
  internal class App
  {
    private readonly ISettings _settings;

    public App(ISettings settings)
    {
      _settings = settings;
    }

    /// <summary>
    /// Reads every mod folder of the game, the enabled ones first. The game's priorities are loaded
    /// and brought in line with the installed folders on the way.
    /// </summary>
    public List<InstalledMod> LoadMods(IGamePolicy game)
    {
      Directory.CreateDirectory(game.ActiveModsPath);
      Directory.CreateDirectory(game.InactiveModsPath);

      var dirs = Directory.GetDirectories(game.ActiveModsPath).Select(dir => (dir, isActive: true))
        .Concat(Directory.GetDirectories(game.InactiveModsPath).Select(dir => (dir, isActive: false)))
        .ToList();

      if (File.Exists(game.PrioritiesPath))
      {
        using (var reader = new StreamReader(game.PrioritiesPath))
        {
          game.ModComparer.Load(reader);
        }
      }
      game.ModComparer.Update(dirs.Select(d => Path.GetFileName(d.dir)));

      return dirs.Select(d => LoadMod(d.dir, d.isActive)).ToList();
    }

    private static InstalledMod LoadMod(string dir, bool isActive)
    {
      try
      {
        return new InstalledMod.Mod(new ModMetadata(dir, Path.GetFileName(dir), isActive));
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException)
      {
        return new InstalledMod.Failure($"{Path.GetFileName(dir)}: {e.Message}");
      }
    }
  }
}
