/*
 * Supplies the game's install path, data path, version and language.
 */
namespace Stalker_Mod_Manager
{
  public interface IGameDetector
  {
    string GetGamePath ();
    string GetGameDataPath ();
    string GetGameVersion ();
    string GetGameLanguage ();
  }
}
