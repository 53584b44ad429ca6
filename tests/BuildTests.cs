/*
 * Drives App end to end on a copied game through GameSetup, then reads the built files, the
 * priorities and fsgame.ltx back from disk. Edits on different lines merge without asking, and
 * edits on the same line ask once and keep the chosen mod's value. Removal must undo a mod's
 * files, and NeedsBuild must react to version and folder changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class BuildTests
  {
    [Fact]
    public void Enable_TwoModsOnDifferentLines_PutsBothEditsIntoTheGamesFile_AndTurnsTheGameDataOn()
    {
      using (var setup = new GameSetup())
      {
        var a = setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        setup.Enable(setup.Install("b", "power = 1.0", "power = 3.0"), choice: ModChoice.Second);

        Assert.True(a.IsActive);
        // The built file has LF line endings while Original uses CRLF, hence the Replace on the
        // expected text.
        Assert.Equal(GameSetup.Original.Replace("health = 1.0", "health = 2.0").Replace("power = 1.0", "power = 3.0").Replace("\r\n", "\n"),
          setup.GameFile("config/system.ltx"));
        Assert.Equal("b", setup.GameFile("textures/b.dds"));
        // 0 means the two mods are left unordered, since nothing of theirs clashed.
        Assert.Equal(0, setup.Game.ModComparer.Compare("a", "b"));
        var entry = File.ReadAllLines(setup.Dir["game/fsgame.ltx"]).Single(line => line.StartsWith("$game_data$"));
        // Split on = and | and trimmed, the entry must read $game_data$, true, false, $fs_root$,
        // gamedata\ once a mod is enabled.
        Assert.Equal(new[] { "$game_data$", "true", "false", "$fs_root$", "gamedata\\" }, entry.Split('=', '|').Select(part => part.Trim()));
      }
    }

    [Fact]
    public void Enable_TwoModsOnOneLine_AsksOnce_AndTheModGivenPriorityWins()
    {
      using (var setup = new GameSetup())
      {
        var asked = new List<string>();
        setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        setup.App.Enable(setup.Game, setup.Install("b", "health = 1.0", "health = 5.0"), (first, second) =>
        {
          asked.Add(first.Name + " over " + second.Name);
          return ModChoice.Second;
        });
        setup.Build();

        // The callback fires once, for the new mod b, with b as first and the already enabled a as
        // second.
        Assert.Equal(new[] { "b over a" }, asked);
        // Returning Second picks a, the second argument, so a ranks above b and a's health = 2.0
        // stays in the build.
        Assert.Equal(1, setup.Game.ModComparer.Compare("a", "b"));
        Assert.Contains("health = 2.0", setup.GameFile("config/system.ltx"));
        Assert.Contains("\na\n1\nb\n", File.ReadAllText(setup.Game.PrioritiesPath).Replace("\r\n", "\n"));
      }
    }

    [Fact]
    public void DisableAndUninstall_TakeTheModsFilesOut()
    {
      using (var setup = new GameSetup())
      {
        var a = setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        var b = setup.Enable(setup.Install("b", "power = 1.0", "power = 3.0"));

        var disabled = setup.App.Disable(setup.Game, a);
        setup.Build();

        Assert.False(disabled.IsActive);
        Assert.True(Directory.Exists(Path.Combine(setup.Game.InactiveModsPath, "a")));
        Assert.DoesNotContain("health = 2.0", setup.GameFile("config/system.ltx"));
        Assert.False(File.Exists(Path.Combine(setup.Game.GamedataPath, "textures/a.dds")));

        setup.App.Uninstall(setup.Game, b);
        setup.Build();

        Assert.False(Directory.Exists(Path.Combine(setup.Game.ActiveModsPath, "b")));
        Assert.False(File.Exists(Path.Combine(setup.Game.GamedataPath, "config/system.ltx")));
        // No letter b may remain anywhere in the priorities file after b is uninstalled.
        Assert.DoesNotContain("b", File.ReadAllText(setup.Game.PrioritiesPath));
      }
    }

    [Fact]
    public void NeedsBuild_WhenTheGameVersionOrTheGameDataChangedWhileModsAreEnabled()
    {
      using (var setup = new GameSetup())
      {
        Assert.False(setup.App.NeedsBuild(setup.Game));
        setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0"));
        Assert.False(setup.App.NeedsBuild(setup.Game));

        setup.Game.Settings.LastGameVersion = "1.0005";
        Assert.True(setup.App.NeedsBuild(setup.Game));
        setup.Build();
        Assert.False(setup.App.NeedsBuild(setup.Game));

        // Backdating the gamedata folder alone makes NeedsBuild true again, so the folder's write
        // time is part of the check.
        Directory.SetLastWriteTime(setup.Game.GamedataPath, new DateTime(2020, 1, 1));
        Assert.True(setup.App.NeedsBuild(setup.Game));
      }
    }
  }
}
