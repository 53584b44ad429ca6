/*
 * Implements ISettings with the install source and window size supplied by the caller, an empty
 * selected game, and fresh default page settings for each game.
 */
using System.Drawing;

namespace Stalker_Mod_Manager
{
  public class MockSettings : ISettings
  {
    /// <summary>
    /// Each game gets its own GamePageSettings instance, so changes to one do not reach the other.
    /// </summary>
    public MockSettings(string lastInstallSource, Size mainWindowSize)
    {
      LastInstallSource = lastInstallSource;
      LastSelectedGame = "";
      MainWindowSize = mainWindowSize;
      SoC_GamePageSettings = new GamePageSettings();
      CS_GamePageSettings = new GamePageSettings();
    }

    public string LastInstallSource { get; set; }

    public string LastSelectedGame { get; set; }

    public Size MainWindowSize { get; set; }

    public GamePageSettings SoC_GamePageSettings { get; set; }

    public GamePageSettings CS_GamePageSettings { get; set; }
  }
}
