/*
 * Tests ModInstaller's merge of several mods into one output folder, and its conflict report for
 * two mods. TwoMods writes a game DB with one config file in code page 1251 and two mods, each
 * holding patch and copy folders. The build tests pass callbacks that choose between conflicting
 * mods, report progress, signal the end and answer whether to cancel, and they check what each one
 * saw.
 */
using System.IO;
using System.Linq;
using System.Text;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ModInstallerTests
  {
    private static readonly Encoding Cp1251 = Encoding.GetEncoding(1251);

    /// <summary>
    /// Writes a mod's patch for config/system.ltx as three sections under fixed header lines:
    /// changes, deletions and insertions.
    /// </summary>
    private static void Patch(TempDir dir, string mod, string changes, string deletions, string insertions)
    {
      dir.Write($"mods/{mod}/patch/config/system.ltx",
        $"// changes\n{changes}// deletions\n{deletions}// insertions\n{insertions}");
    }

    /// <summary>
    /// Mod a changes line 1 and appends a line; mod b changes line 1 too and deletes line 2. Both
    /// copy one texture, b another file.
    /// </summary>
    private static TempDir TwoMods()
    {
      var dir = new TempDir();
      Directory.CreateDirectory(dir["game/db/config"]);
      File.WriteAllText(dir["game/db/config/system.ltx"], "line0\nline1\nline2\nЗона\n", Cp1251);
      Patch(dir, "a", "1\n1\nA1\n", "0\n", "1\n4\n1\nA-end\n");
      Patch(dir, "b", "1\n1\nB1\n", "1\n2\n", "0\n");
      dir.Write("mods/a/copy/textures/t.dds", "A");
      dir.Write("mods/b/copy/textures/t.dds", "B");
      dir.Write("mods/b/copy/b.txt", "only b");
      return dir;
    }

    [Fact]
    public void Install_MergesPatchesAndCopies_AndResolvesConflictsWithTheChosenMod()
    {
      using (var dir = TwoMods())
      {
        // A file left from an earlier build must be gone afterwards, so Install replaces the
        // output folder.
        dir.Write("out/stale.txt", "from an earlier install");
        var asked = 0;
        var progress = 0f;
        var stopped = false;

        // The chooser counts its calls and prefers b whenever b is offered, so every conflict goes
        // to b.
        new ModInstaller().Install(dir["out"], dir["mods"], new StalkerDB(dir["game"], StalkerDB.Type.SoC),
          Fn.Of<list<string>, string>(mods => { asked++; return mods.Contains("b") ? "b" : mods.First(); }),
          Fn.Of<float>(p => progress = p), Fn.Of(() => { stopped = true; }), Fn.Of(() => false));

        Assert.Equal(new[] { "line0", "B1", "Зона", "A-end" }, File.ReadAllLines(dir["out/config/system.ltx"], Cp1251));
        Assert.Equal("B", File.ReadAllText(dir["out/textures/t.dds"]));
        Assert.Equal("only b", File.ReadAllText(dir["out/b.txt"]));
        Assert.False(File.Exists(dir["out/stale.txt"]));
        Assert.Equal(3, asked);
        Assert.Equal(1f, progress);
        Assert.True(stopped);
      }
    }

    [Fact]
    public void Install_Cancelled_WritesNothingButStillStops()
    {
      using (var dir = TwoMods())
      {
        var stopped = false;
        new ModInstaller().Install(dir["out"], dir["mods"], new StalkerDB(dir["game"], StalkerDB.Type.SoC),
          Fn.Of<list<string>, string>(mods => mods.First()), Fn.Of<float>(p => { }), Fn.Of(() => { stopped = true; }), Fn.Of(() => true));

        // Cancelling at once leaves no output folder at all, yet the stop callback still runs.
        Assert.False(Directory.Exists(dir["out"]));
        Assert.True(stopped);
      }
    }

    [Fact]
    public void GetConflicts_ListsLinesBothModsChange_AndFilesBothCopy()
    {
      using (var dir = TwoMods())
      {
        var conflicts = new ModInstaller().GetConflicts(dir["mods/a"], dir["mods/b"]);

        var file = Assert.Single(conflicts.PatchConflicts);
        Assert.Equal(Path.Combine("config", "system.ltx"), file.Field0);
        var line = Assert.Single(file.Field1);
        Assert.Equal((1, "A1", "B1"), (line.LineNumber, line.Line1, line.Line2));
        Assert.Equal(new[] { Path.Combine("textures", "t.dds") }, conflicts.CopyConflicts);
      }
    }
  }
}
