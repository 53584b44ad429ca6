using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Nemerle.Builtins;
using Nemerle.Collections;
using Nemerle.Core;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace Stalker_Mod_Manager
{
  /// <summary>
  /// The program's work without its window, so that it can run and be tested on its own.
  /// </summary>
  internal class App
  {
    private const string ModsFile = "mods.txt";
    private const string SavesFolder = "saves";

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

    /// <summary>
    /// Unpacks the archive into a scratch folder, installs the mod from there as Install does, named
    /// after the archive unless it describes itself, and removes the folder again.
    /// </summary>
    public option<ModMetadata> InstallArchive(IGamePolicy game, string archive, Func<List<string>, string> chooseGameData,
      Func<string, bool> confirm, Action<string> refuse)
    {
      var scratch = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      try
      {
        Directory.CreateDirectory(scratch);
        using (var unpacked = ArchiveFactory.Open(archive))
        {
          unpacked.WriteToDirectory(scratch, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
        }
        return Install(game, scratch, Path.GetFileNameWithoutExtension(archive), chooseGameData, confirm, refuse);
      }
      finally
      {
        DirectoryEx.SafeDelete(scratch);
      }
    }

    /// <summary>
    /// Installs the mod in the source folder as an inactive mod of the game. Its game data is the
    /// folder named gamedata inside the source (chooseGameData picks one of several by their paths in
    /// the source, null ends the command), or the source itself. Before anything is written, refuse
    /// gets the reason why the mod is invalid, and confirm the question a questionable mod raises.
    /// </summary>
    public option<ModMetadata> Install(IGamePolicy game, string source, string defaultName, Func<List<string>, string> chooseGameData,
      Func<string, bool> confirm, Action<string> refuse)
    {
      option<ModMetadata> none = option<ModMetadata>.None._N_constant_object;
      var found = Directory.GetDirectories(source, "*", SearchOption.AllDirectories)
        .Where(dir => string.Equals(Path.GetFileName(dir), "gamedata", StringComparison.OrdinalIgnoreCase))
        .Select(dir => dir.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar))
        .ToList();
      var chosen = found.Count == 0 ? "" : found.Count == 1 ? found[0] : chooseGameData(found);
      if (chosen == null)
      {
        return none;
      }
      var gameData = Path.Combine(source, chosen);

      // The description is the one beside the game data, if there is one.
      var holder = chosen == "" ? source : Path.GetDirectoryName(gameData);
      var described = File.Exists(Path.Combine(holder, "desc.xml")) ? new ModMetadata(holder, "", false) : null;
      var name = described?.Name ?? defaultName;
      option<string> gameVersion = described?.GameVersion ?? option<string>.None._N_constant_object;

      var validity = Validate(game, name, gameVersion);
      if (validity is ModValidity.Invalid invalid)
      {
        refuse(invalid.reason);
        return none;
      }
      if (validity is ModValidity.Questionable questionable && !confirm(questionable.reason))
      {
        return none;
      }

      // A text file that the game holds becomes a patch of the original, any other file a copy.
      var modDir = Path.Combine(game.InactiveModsPath, name);
      Directory.CreateDirectory(modDir);
      var installer = new ModInstaller();
      var classifier = new FileClassifier();
      var db = game.DB;
      foreach (var file in Directory.GetFiles(gameData, "*", SearchOption.AllDirectories))
      {
        var path = file.Substring(gameData.Length).TrimStart(Path.DirectorySeparatorChar);
        var original = classifier.IsTextFile(path) ? OpenOriginal(db, path) : null;
        if (original != null)
        {
          installer.CreatePatch(original, file, Path.Combine(modDir, "patch", path));
        }
        else
        {
          var target = Path.Combine(modDir, "copy", path);
          Directory.CreateDirectory(Path.GetDirectoryName(target));
          File.Copy(file, target);
        }
      }

      option<string> readme = option<string>.None._N_constant_object;
      if (described?.ReadmePath is option<string>.Some readmePath && File.Exists(readmePath.val))
      {
        var copy = Path.Combine(modDir, Path.GetFileName(readmePath.val));
        File.Copy(readmePath.val, copy, true);
        readme = new option<string>.Some(copy);
      }

      var metaMap = new Hashtable<string, ModMetadata.Meta>();
      metaMap.Add("en", new ModMetadata.Meta(described?.Author ?? "", described?.Description ?? "", gameVersion, name, readme,
        described?.Url ?? option<string>.None._N_constant_object, described?.Version ?? ""));
      var mod = new ModMetadata(modDir, name, false, metaMap, described?.Image ?? option<Bitmap>.None._N_constant_object);

      game.ModComparer.Add(name);
      SavePriorities(game);
      return new option<ModMetadata>.Some(mod);
    }

    /// <summary>
    /// Moves the mod among the enabled ones. Where it shares a copied file or a changed line with
    /// an enabled mod that the priorities do not order yet, choosePriority says which of the two
    /// (the new mod first) is given priority.
    /// </summary>
    public ModMetadata Enable(IGamePolicy game, ModMetadata mod, Func<ModMetadata, ModMetadata, ModChoice> choosePriority)
    {
      var modDir = ModDir(game, mod);
      var installer = new ModInstaller();
      foreach (var otherDir in Directory.GetDirectories(game.ActiveModsPath))
      {
        var other = Path.GetFileName(otherDir);
        var conflicts = installer.GetConflicts(modDir, otherDir);
        if ((conflicts.CopyConflicts.Count > 0 || conflicts.PatchConflicts.Any(file => file.Field1 is list<Conflict>.Cons))
            && game.ModComparer.Compare(mod.Folder, other) == 0)
        {
          if (choosePriority(mod, new ModMetadata(otherDir, other, true)) == ModChoice.First)
          {
            game.ModComparer.MakeGreaterThan(mod.Folder, other);
          }
          else
          {
            game.ModComparer.MakeGreaterThan(other, mod.Folder);
          }
        }
      }
      SavePriorities(game);
      return Move(mod, game.InactiveModsPath, game.ActiveModsPath, true);
    }

    public ModMetadata Disable(IGamePolicy game, ModMetadata mod)
    {
      return Move(mod, game.ActiveModsPath, game.InactiveModsPath, false);
    }

    private static ModMetadata Move(ModMetadata mod, string from, string to, bool isActive)
    {
      var dir = Path.Combine(to, mod.Folder);
      DirectoryEx.Move(Path.Combine(from, mod.Folder), dir);
      return new ModMetadata(dir, mod.Folder, isActive);
    }

    private static string ModDir(IGamePolicy game, ModMetadata mod)
    {
      return Path.Combine(mod.IsActive ? game.ActiveModsPath : game.InactiveModsPath, mod.Folder);
    }

    public void Uninstall(IGamePolicy game, ModMetadata mod)
    {
      Directory.Delete(ModDir(game, mod), true);
      game.ModComparer.Remove(mod.Folder);
      SavePriorities(game);
    }

    /// <summary>
    /// True when mods are enabled and the game or its data folder changed since the last build.
    /// </summary>
    public bool NeedsBuild(IGamePolicy game)
    {
      return Directory.GetDirectories(game.ActiveModsPath).Length > 0 &&
        (game.Settings.LastGameVersion != game.GameVersion || game.Settings.GameDataWriteDate != Directory.GetLastWriteTime(game.GamedataPath));
    }

    /// <summary>
    /// Builds the game's data folder from the enabled mods, turns it on in fsgame.ltx and records
    /// what it was built for.
    /// </summary>
    public void BuildGameData(IGamePolicy game, Action<float> advance, Action stop, Func<bool> isCancelled)
    {
      new ModInstaller().Install(game.GamedataPath, game.ActiveModsPath, game.DB, new HighestPriority(game.ModComparer),
        new Program.ActionFunction<float>(advance), new Program.ActionFunction(stop), new Query(isCancelled));
      game.Configure();
      game.Settings.LastGameVersion = game.GameVersion;
      game.Settings.GameDataWriteDate = Directory.GetLastWriteTime(game.GamedataPath);
    }

    /// <summary>
    /// The game's snapshots, each with the time it was made.
    /// </summary>
    public list<Nemerle.Builtins.Tuple<string, DateTime>> ListSnapshots(IGamePolicy game)
    {
      Directory.CreateDirectory(game.SnapshotsPath);
      return ModInstaller.MakeList(Directory.GetDirectories(game.SnapshotsPath)
        .Select(dir => new Nemerle.Builtins.Tuple<string, DateTime>(Path.GetFileName(dir), Directory.GetCreationTime(dir)))
        .ToList());
    }

    /// <summary>
    /// Keeps the names of the enabled mods, the saved games and the game's settings file in the
    /// snapshot's folder.
    /// </summary>
    public void SaveSnapshot(IGamePolicy game, string name)
    {
      var dir = Path.Combine(game.SnapshotsPath, name);
      Directory.CreateDirectory(dir);
      File.WriteAllLines(Path.Combine(dir, ModsFile), Directory.GetDirectories(game.ActiveModsPath).Select(Path.GetFileName));
      if (Directory.Exists(game.GameSavesPath))
      {
        DirectoryEx.Copy(game.GameSavesPath, Path.Combine(dir, SavesFolder));
      }
      if (File.Exists(game.GameSettingsPath))
      {
        File.Copy(game.GameSettingsPath, Path.Combine(dir, Path.GetFileName(game.GameSettingsPath)));
      }
    }

    /// <summary>
    /// Enables exactly the snapshot's mods that are still installed, as Enable does, and puts its
    /// saved games and settings file back. Yields each mod whose state changed, before and after.
    /// </summary>
    public List<(ModMetadata Old, ModMetadata New)> LoadSnapshot(IGamePolicy game, string name, Func<ModMetadata, ModMetadata, ModChoice> choosePriority)
    {
      var dir = Path.Combine(game.SnapshotsPath, name);
      var wanted = new HashSet<string>(File.ReadAllLines(Path.Combine(dir, ModsFile)));
      var mods = LoadMods(game).OfType<InstalledMod.Mod>().Select(installed => installed.mod).ToList();
      var changed = mods.Where(mod => mod.IsActive && !wanted.Contains(mod.Folder)).Select(mod => (mod, Disable(game, mod))).ToList();
      changed.AddRange(mods.Where(mod => !mod.IsActive && wanted.Contains(mod.Folder)).Select(mod => (mod, Enable(game, mod, choosePriority))).ToList());

      DirectoryEx.SafeDelete(game.GameSavesPath);
      if (Directory.Exists(Path.Combine(dir, SavesFolder)))
      {
        DirectoryEx.Copy(Path.Combine(dir, SavesFolder), game.GameSavesPath);
      }
      var settingsFile = Path.Combine(dir, Path.GetFileName(game.GameSettingsPath));
      if (File.Exists(settingsFile))
      {
        File.Copy(settingsFile, game.GameSettingsPath, true);
      }
      return changed;
    }

    public void DeleteSnapshot(IGamePolicy game, string name)
    {
      DirectoryEx.SafeDelete(Path.Combine(game.SnapshotsPath, name));
    }

    /// <summary>
    /// What the snapshot holds: its mods, its saved games and its settings file, one group each.
    /// </summary>
    public list<Nemerle.Builtins.Tuple<string, list<string>>> GetSnapshotContents(IGamePolicy game, string name)
    {
      var dir = Path.Combine(game.SnapshotsPath, name);
      var saves = Path.Combine(dir, SavesFolder);
      var settingsFile = Path.GetFileName(game.GameSettingsPath);
      var groups = new[]
      {
        (Localizer.Strings[58], File.ReadAllLines(Path.Combine(dir, ModsFile))),
        (Localizer.Strings[59], Directory.Exists(saves) ? Directory.GetFiles(saves).Select(Path.GetFileName).ToArray() : new string[0]),
        (Localizer.Strings[60], File.Exists(Path.Combine(dir, settingsFile)) ? new[] { settingsFile } : new string[0])
      };
      return ModInstaller.MakeList(groups
        .Select(group => new Nemerle.Builtins.Tuple<string, list<string>>(group.Item1, ModInstaller.MakeList(group.Item2)))
        .ToList());
    }

    /// <summary>
    /// The conflicts between two mods as the conflict details show them: the files both copy, and
    /// each line both change with the line of each mod.
    /// </summary>
    public string DescribeConflicts(IGamePolicy game, ModMetadata mod1, ModMetadata mod2)
    {
      var conflicts = new ModInstaller().GetConflicts(ModDir(game, mod1), ModDir(game, mod2));
      var text = new System.Text.StringBuilder();
      text.AppendLine(string.Format(Localizer.Strings[33], mod1.Name, mod2.Name)).AppendLine();
      text.AppendLine(Localizer.Strings[34]);
      foreach (var file in conflicts.CopyConflicts)
      {
        text.AppendLine(file);
      }
      text.AppendLine().AppendLine(Localizer.Strings[35]);
      foreach (var file in conflicts.PatchConflicts)
      {
        text.AppendLine(file.Field0);
        foreach (var conflict in file.Field1)
        {
          text.AppendLine(string.Format(Localizer.Strings[36], conflict.LineNumber + 1));
          text.AppendLine("(1) " + conflict.Line1).AppendLine("(2) " + conflict.Line2);
        }
      }
      return text.ToString();
    }

    public void SavePriorities(IGamePolicy game)
    {
      _ = SafeSaver.Save(game.PrioritiesPath, new Program.ActionFunction<string>(path =>
      {
        using (var writer = new StreamWriter(path))
        {
          game.ModComparer.Save(writer);
        }
      }));
    }

    private static ModValidity Validate(IGamePolicy game, string name, option<string> gameVersion)
    {
      if (name.Filter(char.IsLetter).Length == 0)
      {
        return new ModValidity.Invalid(Localizer.Strings[5]);
      }
      if (Directory.Exists(Path.Combine(game.ActiveModsPath, name)))
      {
        return new ModValidity.Invalid(Localizer.Strings[6]);
      }
      if (Directory.Exists(Path.Combine(game.InactiveModsPath, name)))
      {
        return new ModValidity.Invalid(Localizer.Strings[7]);
      }
      if (gameVersion is option<string>.Some version && !game.IsMatchingGameVersion(version.val))
      {
        return new ModValidity.Questionable(string.Format(Localizer.Strings[26], version.val, game.GameVersion));
      }
      return ModValidity.Valid.Instance;
    }

    private static Stream OpenOriginal(StalkerDB db, string path)
    {
      try
      {
        return db.OpenRead(path);
      }
      catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
      {
        return null;
      }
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

    /// <summary>
    /// Picks the mod that the priorities rank highest of those given.
    /// </summary>
    private sealed class HighestPriority : Function<list<string>, string>
    {
      private readonly ModPriorityComparer _comparer;

      public HighestPriority(ModPriorityComparer comparer)
      {
        _comparer = comparer;
      }

      public override string apply(list<string> mods)
      {
        return mods.Aggregate((best, mod) => _comparer.Compare(mod, best) > 0 ? mod : best);
      }
    }

    private sealed class Query : Function<bool>
    {
      private readonly Func<bool> _query;

      public Query(Func<bool> query)
      {
        _query = query;
      }

      public override bool apply()
      {
        return _query();
      }
    }
  }
}
