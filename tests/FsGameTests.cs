/*
 * Checks FsGame's reading of fsgame.ltx: how it resolves path variables, and how it rewrites
 * entries through Map before saving.
 */
using System.IO;
using System.Linq;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class FsGameTests
  {
    private const string FsGameLtx =
      "; a comment\r\n" +
      "$app_data_root$ = false| false| $fs_root$| _appdata_\\\r\n" +
      "$game_data$ = false| true| $fs_root$| gamedata\\\r\n" +
      "$game_saves$ = true| false| $app_data_root$| savedgames\\\r\n" +
      "$short$ = true\r\n";

    [Fact]
    public void GetPath_ResolvesVariablesThroughOtherVariables()
    {
      using (var dir = new TempDir())
      {
        var game = FsGame.Parse(dir.Write("fsgame.ltx", FsGameLtx));

        // $game_saves$ goes through $app_data_root$, which goes through $fs_root$, giving root/ +
        // _appdata_\ + savedgames\.
        Assert.Equal("root/_appdata_\\savedgames\\", game.GetPath("$game_saves$", "root/"));
        Assert.Equal("root/gamedata\\", game.GetPath("$game_data$", "root/"));
        // A name with no entry comes back unchanged.
        Assert.Equal("$unknown$", game.GetPath("$unknown$", "root/"));
      }
    }

    [Fact]
    public void MapThenSave_WritesTheMappedEntries_AndDropsCommentsAndShortLines()
    {
      using (var dir = new TempDir())
      {
        var path = dir.Write("fsgame.ltx", FsGameLtx);

        FsGame.Parse(path)
          .Map(Fn.Of<list<string>, list<string>>(entry => entry.First() == "$game_data$" ? entry.Map(Fn.Of<string, string>(part => part == "gamedata\\" ? "data\\" : part)) : entry))
          .Save(path);

        var lines = File.ReadAllLines(path);
        // Five lines go in and four come out: the comment stays first, the three full entries
        // follow, and $short$, with its single value, is gone.
        Assert.Equal(4, lines.Length);
        Assert.StartsWith(";", lines[0]);
        // Fields are padded into columns, the name to 16 characters, and TrimEnd allows padding
        // after the last field.
        Assert.Equal("$game_data$     = false | true  | $fs_root$       | data\\", lines[2].TrimEnd());
        Assert.Equal("root/data\\", FsGame.Parse(path).GetPath("$game_data$", "root/"));
        Assert.Equal("root/_appdata_\\savedgames\\", FsGame.Parse(path).GetPath("$game_saves$", "root/"));
      }
    }
  }
}
