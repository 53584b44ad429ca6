// Stand-in for the game's packed data archives, which are the game's own format and not rebuilt
// here: it reads the game's original files from the folder of unpacked files db/ in the game's root,
// by the relative path that ModInstaller passes.
using System.IO;

namespace Stalker_Mod_Manager
{
  internal class StalkerDB
  {
    public enum Type { SoC, SoC_Ru, CS }

    public readonly Type DbType;
    private readonly string _root;

    public StalkerDB(string gameRoot, Type type)
    {
      _root = Path.Combine(gameRoot, "db");
      DbType = type;
    }

    public Stream OpenRead(string path)
    {
      return File.OpenRead(Path.Combine(_root, path));
    }
  }
}
