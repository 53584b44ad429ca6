using System.Collections.Generic;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
  using PatchConflict = Nemerle.Builtins.Tuple<string, list<Conflict>>;

  /// <summary>
  /// One line of a file that both mods change: its number and each mod's version of it (null where
  /// a mod deletes the line).
  /// </summary>
  internal class Conflict
  {
    public Conflict(int lineNumber, string line1, string line2)
    {
      LineNumber = lineNumber;
      Line1 = line1;
      Line2 = line2;
    }

    public int LineNumber { get; }

    public string Line1 { get; }

    public string Line2 { get; }
  }

  /// <summary>
  /// Everything two mods both touch: the line conflicts of each file both patch, and the files both
  /// copy.
  /// </summary>
  internal class ModConflicts
  {
    public ModConflicts(list<PatchConflict> patchConflicts, List<string> copyConflicts)
    {
      PatchConflicts = patchConflicts;
      CopyConflicts = copyConflicts;
    }

    public list<PatchConflict> PatchConflicts { get; }

    public IReadOnlyList<string> CopyConflicts { get; }
  }
}
