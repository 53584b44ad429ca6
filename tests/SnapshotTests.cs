/*
 * Tests snapshots through GameSetup: saving, listing, showing contents, loading and deleting. A
 * snapshot records which mods are enabled along with the saved games and settings. Loading one
 * restores the mod states and the saves folder, and reports each mod whose state changed.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class SnapshotTests
  {
    [Fact]
    public void SaveSnapshot_ThenGetContents_ShowsItsModsSavedGamesAndSettings()
    {
      using (var setup = new GameSetup())
      {
        setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        setup.Install("b", "power = 1.0", "power = 3.0");

        setup.App.SaveSnapshot(setup.Game, "first");

        Assert.Equal(new[] { "first" }, setup.App.ListSnapshots(setup.Game).Select(snapshot => snapshot.Field0));
        var contents = setup.App.GetSnapshotContents(setup.Game, "first").Select(group => (group.Field0, string.Join(",", group.Field1)));
        // Only a was enabled when the snapshot was saved, so only a is listed under Mods.
        Assert.Equal(new[] { ("Mods", "a"), ("Saved Games", "quicksave.sav"), ("Settings", "user.ltx") }, contents);
      }
    }

    [Fact]
    public void LoadSnapshot_EnablesItsMods_AndPutsItsSavedGamesBack_ThenDeleteRemovesIt()
    {
      using (var setup = new GameSetup())
      {
        var a = setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        var b = setup.Install("b", "power = 1.0", "power = 3.0");
        setup.App.SaveSnapshot(setup.Game, "first");
        // After the snapshot the state is reversed: b enabled, a disabled, one save overwritten
        // and another added.
        setup.Enable(b);
        setup.App.Disable(setup.Game, a);
        var saves = setup.Game.GameSavesPath;
        File.WriteAllText(Path.Combine(saves, "quicksave.sav"), "later");
        File.WriteAllText(Path.Combine(saves, "other.sav"), "later");

        // Conflicts are resolved toward the first mod; the result lists both mods with their new
        // state.
        var changed = setup.App.LoadSnapshot(setup.Game, "first", (first, second) => ModChoice.First);

        Assert.Equal(new[] { ("a", true), ("b", false) }, changed.Select(c => (c.New.Folder, c.New.IsActive)).OrderBy(c => c.Folder));
        Assert.Equal(new[] { "a" }, Directory.GetDirectories(setup.Game.ActiveModsPath).Select(Path.GetFileName));
        // The save added after the snapshot is removed, and the overwritten one gets back its
        // content from snapshot time.
        Assert.Equal(new[] { "quicksave.sav" }, Directory.GetFiles(saves).Select(Path.GetFileName));
        Assert.Equal("stand-in saved game\n", File.ReadAllText(Path.Combine(saves, "quicksave.sav")));

        setup.App.DeleteSnapshot(setup.Game, "first");

        Assert.Empty(setup.App.ListSnapshots(setup.Game));
      }
    }
  }
}
