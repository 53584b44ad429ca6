/*
 * Checks that App.LoadMods reads a mod from each folder under the active and inactive paths,
 * reports a folder without metadata as a Failure, and brings the stored priorities in line with
 * the folders it finds. The test builds the whole scene on disk: mod folders written by WriteMod,
 * one empty folder and a priorities file. It then asserts on the returned list and on
 * game.ModComparer.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Nemerle.Collections;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class AppTests
  {
    internal static void WriteMod(string dir, string name)
    {
      Directory.CreateDirectory(dir);
      var metaMap = new Hashtable<string, ModMetadata.Meta>();
      metaMap.Add("en", new ModMetadata.Meta("", "", option<string>.None._N_constant_object, name,
        option<string>.None._N_constant_object, option<string>.None._N_constant_object, "1.0"));
      // The instance is discarded, so LoadMods can only see what this constructor leaves in dir.
      _ = new ModMetadata(dir, Path.GetFileName(dir), false, metaMap, option<Bitmap>.None._N_constant_object);
    }

    [Fact]
    public void LoadMods_ReadsEachFolder_ReportsTheBrokenOne_AndUpdatesThePriorities()
    {
      using (var dir = new TempDir())
      {
        var game = new SocGamePolicy(StalkerDB.Type.SoC, dir["game/"], "1.0006", dir.Path, new GamePageSettings());
        WriteMod(Path.Combine(game.ActiveModsPath, "a"), "Mod A");
        WriteMod(Path.Combine(game.InactiveModsPath, "b"), "Mod B");
        Directory.CreateDirectory(Path.Combine(game.InactiveModsPath, "broken"));
        // Names a folder, gone, that exists under neither mod path, so after loading, Save must no
        // longer write it.
        dir.Write("priorities/SoC.dat", "1\n3\na\n1\ngone\nb\n1\na\ngone\n0\n");

        var installed = new App(new MockSettings("", new Size(600, 370))).LoadMods(game);

        var mods = installed.OfType<InstalledMod.Mod>().Select(m => (m.mod.Name, m.mod.Folder, m.mod.IsActive));
        Assert.Equal(new[] { ("Mod A", "a", true), ("Mod B", "b", false) }, mods);
        Assert.Contains("broken", Assert.Single(installed.OfType<InstalledMod.Failure>()).message);
        Assert.Equal(1, game.ModComparer.Compare("b", "a"));
        Assert.Equal(0, game.ModComparer.Compare("broken", "a"));
        var saved = new StringWriter();
        game.ModComparer.Save(saved);
        Assert.DoesNotContain("gone", saved.ToString());
      }
    }
  }
}
