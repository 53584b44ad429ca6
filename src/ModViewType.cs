namespace Stalker_Mod_Manager
{
  /// <summary>
  /// The values are stored as GamePageSettings.ModListMode, so their order stays as it is.
  /// </summary>
  internal enum ModViewType
  {
    Icons,
    Details,
    Diagram
  }
}
