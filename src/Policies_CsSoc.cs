/*
 * Supplies per-game paths and setup for two games, one policy class each; the classes match except
 * for the display name, the SoC or CS folder suffix, and how the database type is chosen. Mod,
 * priority and snapshot locations are built under the user data folder, while gamedata, saves and
 * settings locations are read from the game's fsgame.ltx on every access. Configure rewrites the
 * $game_data$ entry of that file and then creates the gamedata folder it names.
 */
namespace Stalker_Mod_Manager
{
  using Nemerle.Builtins;
  using Nemerle.Core;
  using System;
  using System.IO;

  internal class SocGamePolicy : IGamePolicy
  {
    /// <summary>
    /// Chosen by the caller, unlike CsGamePolicy, which always uses StalkerDB.Type.CS.
    /// </summary>
    private readonly StalkerDB.Type dbType;
    private readonly string gameRoot;
    private readonly string gameVersion;
    private readonly string userDataPath;
    private readonly GamePageSettings settings;
    /// <summary>
    /// One comparer per policy; ModComparer hands out this same instance on every get.
    /// </summary>
    private readonly ModPriorityComparer modComparer = new ModPriorityComparer();

    public SocGamePolicy(StalkerDB.Type dbType, string gameRoot, string gameVersion, string userDataPath, GamePageSettings settings)
    {
      this.settings = settings;
      this.userDataPath = userDataPath;
      this.gameVersion = gameVersion;
      this.gameRoot = gameRoot;
      this.dbType = dbType;
    }

    public string ActiveModsPath
    {
      get
      {  return Path.Combine(userDataPath, @"mods\SoC\active");
      }
    }

    public StalkerDB DB
    {
      get
      {
        // A new StalkerDB is built on each access, so callers holding one do not share state
        // through this property.
        return new StalkerDB(gameRoot, dbType);
      }
    }

    public string GamedataPath
    {
      get
      {  return FsGame.Parse(FsGamePath).GetPath("$game_data$", gameRoot);
      }
    }

    public string GameSavesPath
    {
      get
      {
        return FsGame.Parse(FsGamePath).GetPath("$game_saves$", gameRoot);
      }
    }

    public string GameSettingsPath
    {
      get
      {
        // The settings file sits in the folder named by $app_data_root$, not directly under the
        // game root.
        string appDataRoot = FsGame.Parse(FsGamePath).GetPath("$app_data_root$", gameRoot);
        return Path.Combine(appDataRoot, "user.ltx");
      }
    }

    public string GameVersion
    {
      get
      {
        return gameVersion;
      }
    }

    public string InactiveModsPath
    {
      get
      {  return Path.Combine(userDataPath, @"mods\SoC\inactive");
      }
    }

    public ModPriorityComparer ModComparer
    {
      get
      {
        return modComparer;
      }
    }

    public string PrioritiesPath
    {
      get
      {  return Path.Combine(userDataPath, @"priorities\SoC.dat");
      }
    }

    public GamePageSettings Settings
    {
      get
      {
        return settings;
      }
    }

    public string ShortName
    {
      get
      {
        return "Shadow of Chernobyl";
      }
    }

    public string SnapshotsPath
    {
      get
      {
        return Path.Combine(userDataPath, @"snapshots\SoC");
      }
    }

    private string FsGamePath
    {
      get
      {  return Path.Combine(gameRoot, "fsgame.ltx");
      }
    }

    /// <summary>
    /// The rewrite runs before GamedataPath is read, so the folder created afterwards is the one
    /// named by the updated file.
    /// </summary>
    public void Configure()
    {
      try
      {
        FsGame.Parse(FsGamePath)
          .Map(new EnableGamedataEntry())
          .Save(FsGamePath);
      }
      catch (UnauthorizedAccessException)
      {
      }
      DirectoryEx.SafeCreateDirectory(GamedataPath);
    }

    /// <summary>
    /// Trailing zeros are dropped from both sides before comparing: "1.5.10" and "1.5.1" both
    /// become "1.5.1" and match, while "1.0" becomes "1." and does not match "1". A null version
    /// throws NullReferenceException.
    /// </summary>
    public bool IsMatchingGameVersion(string version)
    {  return version.TrimEnd('0') == gameVersion.TrimEnd('0');
    }

    /// <summary>
    /// Rewrites one parsed fsgame.ltx entry, given as its list of fields.
    /// </summary>
    private sealed class EnableGamedataEntry : Function<list<string>, list<string>>
    {
      public override list<string> apply(list<string> entry)
      {
        var first = entry as list<string>.Cons;
        // Only entries whose first field is $game_data$ are touched; every other entry passes
        // through unchanged.
        if (first != null && first.hd == "$game_data$")
        {
          var second = first.tl as list<string>.Cons;
          if (second != null)
          {
            var third = second.tl as list<string>.Cons;
            // Needs at least three fields; the second and third become "true" and "false" and the
            // rest are kept, so ["$game_data$","false","true","$fs_root$","gamedata\\"] becomes
            // ["$game_data$","true","false","$fs_root$","gamedata\\"].
            if (third != null)
              return new list<string>.Cons("$game_data$", new list<string>.Cons("true", new list<string>.Cons("false", third.tl)));
          }
        }
        // Entries with fewer than three fields are returned as they are.
        return entry;
      }
    }
  }

  /// <summary>
  /// Follows the same rules as SocGamePolicy, with CS folders and a fixed database type.
  /// </summary>
  internal class CsGamePolicy : IGamePolicy
  {
    private readonly string gameRoot;
    private readonly string gameVersion;
    private readonly string userDataPath;
    private readonly GamePageSettings settings;
    private readonly ModPriorityComparer modComparer = new ModPriorityComparer();

    public CsGamePolicy(string gameRoot, string gameVersion, string userDataPath, GamePageSettings settings)
    {
      this.settings = settings;
      this.userDataPath = userDataPath;
      this.gameVersion = gameVersion;
      this.gameRoot = gameRoot;
    }

    public string ActiveModsPath
    {
      get
      {  return Path.Combine(userDataPath, @"mods\CS\active");
      }
    }

    public StalkerDB DB
    {
      get
      {
        // The database type is fixed here rather than passed in.
        return new StalkerDB(gameRoot, StalkerDB.Type.CS);
      }
    }

    public string GamedataPath
    {
      get
      {  return FsGame.Parse(FsGamePath).GetPath("$game_data$", gameRoot);
      }
    }

    public string GameSavesPath
    {
      get
      {
        return FsGame.Parse(FsGamePath).GetPath("$game_saves$", gameRoot);
      }
    }

    public string GameSettingsPath
    {
      get
      {
        string appDataRoot = FsGame.Parse(FsGamePath).GetPath("$app_data_root$", gameRoot);
        return Path.Combine(appDataRoot, "user.ltx");
      }
    }

    public string GameVersion
    {
      get
      {
        return gameVersion;
      }
    }

    public string InactiveModsPath
    {
      get
      {  return Path.Combine(userDataPath, @"mods\CS\inactive");
      }
    }

    public ModPriorityComparer ModComparer
    {
      get
      {
        return modComparer;
      }
    }

    public string PrioritiesPath
    {
      get
      {  return Path.Combine(userDataPath, @"priorities\CS.dat");
      }
    }

    public GamePageSettings Settings
    {
      get
      {
        return settings;
      }
    }

    public string ShortName
    {
      get
      {
        return "Clear Sky";
      }
    }

    public string SnapshotsPath
    {
      get
      {
        return Path.Combine(userDataPath, @"snapshots\CS");
      }
    }

    private string FsGamePath
    {
      get
      {  return Path.Combine(gameRoot, "fsgame.ltx");
      }
    }

    /// <summary>
    /// The same order as in SocGamePolicy: rewrite fsgame.ltx first, then create the gamedata
    /// folder it names.
    /// </summary>
    public void Configure()
    {
      try
      {
        FsGame.Parse(FsGamePath)
          .Map(new EnableGamedataEntry())
          .Save(FsGamePath);
      }
      catch (UnauthorizedAccessException)
      {
      }
      DirectoryEx.SafeCreateDirectory(GamedataPath);
    }

    /// <summary>
    /// Compares versions with trailing zeros dropped, so "1.5.10" matches "1.5.1".
    /// </summary>
    public bool IsMatchingGameVersion(string version)
    {  return version.TrimEnd('0') == gameVersion.TrimEnd('0');
    }

    private sealed class EnableGamedataEntry : Function<list<string>, list<string>>
    {
      public override list<string> apply(list<string> entry)
      {
        var first = entry as list<string>.Cons;
        if (first != null && first.hd == "$game_data$")
        {
          var second = first.tl as list<string>.Cons;
          if (second != null)
          {
            var third = second.tl as list<string>.Cons;
            // Three or more fields are required; shorter $game_data$ entries are returned
            // unchanged.
            if (third != null)
              return new list<string>.Cons("$game_data$", new list<string>.Cons("true", new list<string>.Cons("false", third.tl)));
          }
        }
        return entry;
      }
    }
  }
}
