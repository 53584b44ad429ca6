/*
 * Tests startup: moving files from the old per-user and application folders into the new data
 * folder, and finding installed games from Windows registry values.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ProgramTests
  {
    [Fact]
    public void MigrateSettings_MovesTheOldFilesIntoTheDataFolder()
    {
      using (var dir = new TempDir())
      {
        dir.Write("user/Smart S.T.A.L.K.E.R. Mod Manager/settings.xml", "<Settings />");
        dir.Write("app/priorities.dat", "1\n0\n");
        dir.Write("app/snapshots/first/mods.txt", "a");
        dir.Write("app/mods/active/a/desc.xml", "<metas />");
        dir.Write("app/mods/inactive/b/desc.xml", "<metas />");

        Program.MigrateSettings(dir["app"], dir["user"]);

        var root = dir["user/Smart Mod Manager"];
        Assert.Equal("<Settings />", File.ReadAllText(Path.Combine(root, "settings.xml")));
        // The old files had no game in their paths, so they are filed under the Shadow of
        // Chernobyl folders.
        Assert.Equal("1\n0\n", File.ReadAllText(Path.Combine(root, "priorities/SoC.dat")));
        Assert.True(File.Exists(Path.Combine(root, "snapshots/SoC/first/mods.txt")));
        Assert.True(File.Exists(Path.Combine(root, "mods/SoC/active/a/desc.xml")));
        Assert.True(File.Exists(Path.Combine(root, "mods/SoC/inactive/b/desc.xml")));
        Assert.False(Directory.Exists(dir["user/Smart S.T.A.L.K.E.R. Mod Manager"]));
        Assert.False(File.Exists(dir["app/priorities.dat"]));
        Assert.False(Directory.Exists(dir["app/mods"]));
      }
    }

    /// <summary>
    /// The registry root under which both game keys are written; the finally block removes this
    /// whole key.
    /// </summary>
    private const string Key = @"HKEY_LOCAL_MACHINE\Software\GSC Game World\";

    [Fact]
    public void DiscoverGames_ReadsBothGamesFromTheRegistry_TheRussianSoCWithItsOwnDB()
    {
      using (var dir = new TempDir())
      {
        Directory.CreateDirectory(dir["cs"]);
        Directory.CreateDirectory(dir["soc"]);
        try
        {
          // Writing under HKEY_LOCAL_MACHINE, so the test needs rights to change that hive.
          Registry.SetValue(Key + "STALKER-STCS", "InstallPath", dir["cs"]);
          Registry.SetValue(Key + "STALKER-STCS", "InstallVers", "1.5.10");
          Registry.SetValue(Key + "STALKER-SHOC", "InstallPath", dir["soc"]);
          Registry.SetValue(Key + "STALKER-SHOC", "InstallVers", "1.0006");
          Registry.SetValue(Key + "STALKER-SHOC", "InstallLang", "RU");
          var settings = new Settings();

          var games = Program.DiscoverGames(settings, dir["data"]).ToArray();

          Assert.Equal(new[] { "Clear Sky", "Shadow of Chernobyl" }, games.Select(g => g.ShortName));
          Assert.Same(settings.CS_GamePageSettings, games[0].Settings);
          Assert.Same(settings.SoC_GamePageSettings, games[1].Settings);
          Assert.Equal(StalkerDB.Type.CS, games[0].DB.DbType);
          // An install language of RU gives Shadow of Chernobyl the Russian DB type; Clear Sky
          // comes first in the results.
          Assert.Equal(StalkerDB.Type.SoC_Ru, games[1].DB.DbType);
          Assert.Equal("1.0006", games[1].GameVersion);

          // Changing the language to en and deleting Clear Sky's folder shows that a game whose
          // install path is gone is skipped.
          Registry.SetValue(Key + "STALKER-SHOC", "InstallLang", "en");
          Directory.Delete(dir["cs"]);

          var soc = Assert.Single(Program.DiscoverGames(settings, dir["data"]));
          Assert.Equal(StalkerDB.Type.SoC, soc.DB.DbType);
        }
        finally
        {
          // Passing false makes the delete quiet if the key is already gone, so cleanup cannot
          // hide a test failure.
          Registry.LocalMachine.DeleteSubKeyTree(@"Software\GSC Game World", false);
        }
      }
    }
  }
}
