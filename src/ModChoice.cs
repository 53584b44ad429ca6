/*
 * Picks which of two mods, passed in order, wins a shared line.
 */
namespace Stalker_Mod_Manager
{
  internal enum ModChoice
  {
    First,
    Second
  }
}
