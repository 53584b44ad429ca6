/*
 * Settings contract: last install source and game, main window size, and separate page settings
 * for each game.
 */
using System.Drawing;

namespace Stalker_Mod_Manager
{
  public interface ISettings
  {
    string LastInstallSource { get; set; }
    string LastSelectedGame { get; set; }
    Size MainWindowSize { get; set; }
    GamePageSettings SoC_GamePageSettings { get; set; }
    GamePageSettings CS_GamePageSettings { get; set; }
  }
}
