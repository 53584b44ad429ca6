/*
 * Tests that ModMetadata round-trips through its folder. Building it with a meta map and a bitmap
 * writes desc.xml and the image, and building it from a path alone reads them back. The load is
 * repeated with desc.xml flattened onto one line. A minimal desc.xml shows which fields come back
 * empty or None.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Nemerle.Collections;
using Nemerle.Core;
using Xunit;

namespace Stalker_Mod_Manager.Tests
{
  public class ModMetadataTests
  {
    [Fact]
    public void SavedMod_LoadsWithTheSameDescriptionAndImage()
    {
      using (var dir = new TempDir())
      {
        var meta = new ModMetadata.Meta("Author", "Text", new option<string>.Some("1.0006"), "Weapons",
          new option<string>.Some(Path.Combine("elsewhere", "readme.txt")), new option<string>.Some("http://mods.example"), "1.2");
        var metaMap = new Hashtable<string, ModMetadata.Meta>();
        metaMap.Add("en", meta);
        // Called for its side effect of writing desc.xml and the image into the folder; the object
        // itself is discarded.
        _ = new ModMetadata(dir.Path, "weapons", false, metaMap, new option<Bitmap>.Some(new Bitmap(8, 4)));

        // As saved, one element a line, and then written on one line.
        foreach (var oneLine in new[] { false, true })
        {
          if (oneLine)
            File.WriteAllText(dir["desc.xml"], string.Concat(File.ReadAllLines(dir["desc.xml"]).Select(line => line.Trim())));
          var loaded = new ModMetadata(dir.Path, "weapons", true);

          Assert.Equal(("Weapons", "Author", "Text", "1.2"), (loaded.Name, loaded.Author, loaded.Description, loaded.Version));
          Assert.Equal("1.0006", Option.UnSome(loaded.GameVersion));
          // The readme was saved with a relative path in a subfolder, yet it loads as readme.txt
          // directly in the mod folder.
          Assert.Equal(dir["readme.txt"], Option.UnSome(loaded.ReadmePath));
          Assert.Equal("http://mods.example", Option.UnSome(loaded.Url));
          Assert.Equal(new Size(8, 4), Option.UnSome(loaded.Image).Size);
          Assert.True(loaded.IsActive);
        }
      }
    }

    [Fact]
    public void Load_WithoutImageOrOptionalElements_GivesNone()
    {
      using (var dir = new TempDir())
      {
        dir.Write("desc.xml", "<metas>\n\t<meta>\n\t\t<name>Plain</name>\n\t</meta>\n</metas>");

        var loaded = new ModMetadata(dir.Path, "plain", false);

        // A missing author loads as an empty string, while missing optional fields load as None.
        Assert.Equal(("Plain", ""), (loaded.Name, loaded.Author));
        Assert.True(loaded.Url.IsNone);
        Assert.True(loaded.ReadmePath.IsNone);
        Assert.True(loaded.Image.IsNone);
      }
    }
  }
}
