/*
 * Tests installing a mod from a folder or a zip archive through App, then building it with
 * ModInstaller. Each test builds a SocGamePolicy over a fresh TempDir and the shared game folder,
 * so mods and the priorities file stay inside that temp root. The failing callbacks make any
 * unexpected chooser, question or refusal fail the test. Build ends most tests by rebuilding one
 * game file from the installed patch, so the stored mod can be compared with the file it came
 * from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class InstallTests
  {
    /// <summary>
    /// The game folder next to the test binaries, ending in a directory separator; every policy
    /// built by Game gets it as the game's install path.
    /// </summary>
    private static readonly string StandInGame = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game") + Path.DirectorySeparatorChar;

    /// <summary>
    /// The stand-in's system.ltx with line 1 changed, line 4 deleted and a line added after line 6.
    /// </summary>
    private const string ModifiedLtx = "[actor]\r\nhealth = 2.0\r\npower = 1.0\r\nsatiety = 1.0\r\njump_speed = 6\r\nwalk_accel = 15\r\nsprint = 3\r\nrun_coef = 2.1\r\nmax_weight = 50\r\n";

    /// <summary>
    /// Makes the priorities folder under the temp root first, then builds a Shadow of Chernobyl
    /// policy whose data root is that temp folder and whose game version is 1.0006.
    /// </summary>
    private static SocGamePolicy Game(TempDir dir)
    {
      Directory.CreateDirectory(dir["priorities"]);
      return new SocGamePolicy(StalkerDB.Type.SoC, StandInGame, "1.0006", dir.Path, new GamePageSettings());
    }

    /// <summary>
    /// Builds a desc.xml with one meta entry giving the name and game version and pointing at
    /// readme.txt; a version other than 1.0006 makes Install ask the version question.
    /// </summary>
    private static string Desc(string name, string gameVersion) =>
      $"<metas>\n\t<meta>\n\t\t<name>{name}</name>\n\t\t<game-version>{gameVersion}</game-version>\n\t\t<readme>readme.txt</readme>\n\t</meta>\n</metas>";

    /// <summary>
    /// Each throws with the text it was given, so a call that a test does not expect fails that
    /// test.
    /// </summary>
    private static readonly Func<List<string>, string> NoChoice = folders => throw new InvalidOperationException("no choice expected");
    private static readonly Func<string, bool> NoQuestion = question => throw new InvalidOperationException(question);
    private static readonly Action<string> NoRefusal = reason => throw new InvalidOperationException(reason);

    /// <summary>
    /// Builds every mod in the policy's inactive folder into dir["out"] with the game's DB, picks
    /// the first mod on any conflict, ignores progress and never cancels; returns the lines of one
    /// output file.
    /// </summary>
    private static string[] Build(SocGamePolicy game, TempDir dir, string file)
    {
      new ModInstaller().Install(dir["out"], game.InactiveModsPath, game.DB, Fn.Of<list<string>, string>(mods => mods.First()),
        Fn.Of<float>(p => { }), Fn.Of(() => { }), Fn.Of(() => false));
      return File.ReadAllLines(Path.Combine(dir["out"], file));
    }

    [Fact]
    public void Install_FromFolder_PatchesTheGamesTextFiles_CopiesTheRest_AndRegistersTheMod()
    {
      using (var dir = new TempDir())
      {
        var game = Game(dir);
        var ltx = dir.Write("My Mod/gamedata/config/system.ltx", ModifiedLtx);
        dir.Write("My Mod/gamedata/config/new.ltx", "not in the game");
        dir.Write("My Mod/gamedata/textures/wall.dds", "binary");

        // The folder has no desc.xml, and NoQuestion throws, so the test also shows that no
        // game-version question is asked.
        var installed = new App(new Settings()).Install(game, dir["My Mod"], "My Mod", NoChoice, NoQuestion, NoRefusal);

        var mod = Option.UnSome(installed);
        Assert.Equal(("My Mod", "My Mod", false), (mod.Name, mod.Folder, mod.IsActive));
        var modDir = Path.Combine(game.InactiveModsPath, "My Mod");
        // system.ltx exists in the game, so it is stored as a patch; new.ltx is text but not in
        // the game, so it is copied like the texture.
        Assert.True(File.Exists(Path.Combine(modDir, "patch/config/system.ltx")));
        Assert.True(File.Exists(Path.Combine(modDir, "copy/config/new.ltx")));
        Assert.Equal("binary", File.ReadAllText(Path.Combine(modDir, "copy/textures/wall.dds")));
        Assert.Equal("My Mod", new ModMetadata(modDir, "My Mod", false).Name);
        Assert.Contains("My Mod", File.ReadAllText(game.PrioritiesPath));
        // Applying the stored patch to the game's system.ltx must give back the mod's file line
        // for line.
        Assert.Equal(File.ReadAllLines(ltx), Build(game, dir, "config/system.ltx"));
      }
    }

    [Fact]
    public void InstallArchive_WithTwoGameDataFolders_InstallsTheChosenOne_WithItsDescriptionAndReadme()
    {
      using (var dir = new TempDir())
      {
        var game = Game(dir);
        dir.Write("zip/A/gamedata/config/system.ltx", "other");
        var script = dir.Write("zip/B/gamedata/scripts/_g.script", "-- Zipped\r\nfunction main()\r\nend\r\n");
        dir.Write("zip/B/desc.xml", Desc("Zipped", "1.0004"));
        dir.Write("zip/B/readme.txt", "read me");
        new Bitmap(6, 3).Save(dir["zip/B/image.png"], ImageFormat.Png);
        ZipFile.CreateFromDirectory(dir["zip"], dir["mod.zip"]);
        List<string> offered = null;
        string question = null;

        // The chooser records the offered folders and picks B's; the question callback records the
        // question and answers yes, because it returns true for any non-null text.
        var installed = new App(new Settings()).InstallArchive(game, dir["mod.zip"],
          folders => (offered = folders).Single(f => f.StartsWith("B")), q => (question = q) != null, NoRefusal);

        Assert.Equal(new[] { Path.Combine("A", "gamedata"), Path.Combine("B", "gamedata") }, offered.OrderBy(f => f));
        // B's desc.xml names 1.0004 while the policy has 1.0006, so the question must cite the
        // mod's version.
        Assert.Contains("1.0004", question);
        var mod = Option.UnSome(installed);
        Assert.Equal("Zipped", mod.Name);
        Assert.Equal("read me", File.ReadAllText(Option.UnSome(mod.ReadmePath)));
        Assert.Equal(new Size(6, 3), Option.UnSome(mod.Image).Size);
        // The script is not in the game, so it is copied and must come back unchanged.
        Assert.Equal(File.ReadAllLines(script), Build(game, dir, "scripts/_g.script"));
      }
    }

    [Fact]
    public void Install_Refusals_AndTheVersionQuestionsNo_LeaveNothingBehind()
    {
      using (var dir = new TempDir())
      {
        var game = Game(dir);
        var app = new App(new Settings());
        dir.Write("1234/gamedata/config/system.ltx", ModifiedLtx);
        dir.Write("Old/gamedata/config/system.ltx", ModifiedLtx);
        dir.Write("Old/desc.xml", Desc("Old", "2.0"));
        Directory.CreateDirectory(Path.Combine(game.ActiveModsPath, "Active"));
        Directory.CreateDirectory(Path.Combine(game.InactiveModsPath, "Inactive"));

        // Runs Install with a callback that keeps the refusal reason, checks that no mod was
        // returned, and gives back the reason, which is null if Install never refused.
        string Refusal(string source, string name)
        {
          string reason = null;
          Assert.True(app.Install(game, dir[source], name, NoChoice, NoQuestion, r => reason = r).IsNone);
          return reason;
        }

        // The name 1234 is refused, and so are names that match the folders made in the active and
        // inactive mod paths, each with its own localized reason.
        Assert.Equal(Localizer.Strings[5], Refusal("1234", "1234"));
        Assert.Equal(Localizer.Strings[6], Refusal("1234", "Active"));
        Assert.Equal(Localizer.Strings[7], Refusal("1234", "Inactive"));
        // Answering no to the version question for the 2.0 mod also returns None.
        Assert.True(app.Install(game, dir["Old"], "Old", NoChoice, q => false, NoRefusal).IsNone);
        // Only the folder made before the refusals is left, and no priorities file was written, so
        // no refused install left partial state.
        Assert.Equal(new[] { "Inactive" }, Directory.GetDirectories(game.InactiveModsPath).Select(Path.GetFileName));
        Assert.False(File.Exists(game.PrioritiesPath));
      }
    }
  }
}
