/*
 * Checks the conflict report that App.DescribeConflicts builds for a pair of enabled mods, and the
 * text that ReadmeDisplayForm shows from a mod's readme file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ConflictAndReadmeTests
  {
    [Fact]
    public void DescribeConflicts_ShowsTheSharedCopyFile_AndEachModsVersionOfTheSharedLine()
    {
      using (var setup = new GameSetup())
      {
        var a = setup.Enable(setup.Install("a", "health = 1.0", "health = 2.0", texture: "shared"));
        var b = setup.Enable(setup.Install("b", "health = 1.0", "health = 9.0", texture: "shared"));

        var text = setup.App.DescribeConflicts(setup.Game, a, b);

        Assert.Equal(new[]
        {
          "Conflicts between (1) a and (2) b:", "",
          "File Conflicts:", Path.Combine("textures", "shared.dds"), "",
          "Line Conflicts:", Path.Combine("config", "system.ltx"), "line 2:", "(1) health = 2.0", "(2) health = 9.0", ""
        }, text.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
      }
    }

    [Fact]
    public void ReadmeDialog_ShowsTheModsReadme()
    {
      using (var dir = new TempDir())
      {
        dir.Write("desc.xml", "<metas>\n\t<meta>\n\t\t<name>With Readme</name>\n\t\t<readme>readme.txt</readme>\n\t</meta>\n</metas>");
        dir.Write("readme.txt", "How to play");

        using (var form = new ReadmeDisplayForm(new ModMetadata(dir.Path, "with", false)))
        {
          // The text boxes sit one level down, inside the form's top-level controls.
          var texts = form.Controls.Cast<Control>().SelectMany(panel => panel.Controls.OfType<TextBox>());
          Assert.Equal("How to play", Assert.Single(texts).Text);
        }
      }
    }
  }
}
