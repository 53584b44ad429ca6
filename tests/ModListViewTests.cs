/*
 * Checks that a mod with an image, shown in the details view, gets matching large and small icon
 * lists, and that setting Selection in code with no event handler attached keeps the chosen mod.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ModListViewTests
  {
    [Fact]
    public void ModWithImage_HasAnIconInTheDetailsView_AndIsSelectedWithNoOneListening()
    {
      using (var dir = new TempDir())
      using (var view = new ModListView())
      {
        AppTests.WriteMod(dir.Path, "Pictured");
        new Bitmap(8, 8).Save(dir["image.png"], ImageFormat.Png);
        var mod = new ModMetadata(dir.Path, "Pictured", false);

        view.AddMod(mod);
        view.ModViewType = ModViewType.Details;
        // No handler is attached to the view, so this assignment must not depend on any listener.
        view.Selection = new option<ModMetadata>.Some(mod);

        Assert.Equal(view.LargeImageList.Images.Count, view.SmallImageList.Images.Count);
        Assert.Equal(mod, Option.UnSome(view.Selection));
      }
    }
  }
}
