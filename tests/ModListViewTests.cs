using System.Drawing;
using Nemerle.Collections;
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
        var metaMap = new Hashtable<string, ModMetadata.Meta>();
        metaMap.Add("en", new ModMetadata.Meta("", "", option<string>.None._N_constant_object, "Pictured",
          option<string>.None._N_constant_object, option<string>.None._N_constant_object, "1.0"));
        var mod = new ModMetadata(dir.Path, "Pictured", false, metaMap, new option<Bitmap>.Some(new Bitmap(8, 8)));

        view.AddMod(mod);
        view.ModViewType = ModViewType.Details;
        view.Selection = new option<ModMetadata>.Some(mod);

        Assert.Equal(view.LargeImageList.Images.Count, view.SmallImageList.Images.Count);
        Assert.Equal(mod, Option.UnSome(view.Selection));
      }
    }
  }
}
