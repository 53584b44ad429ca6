/*
 * Sets the defaults for persisted settings: an empty install source and selected game, a
 * golden-ratio main window, and a separate GamePageSettings for each game. Each GamePageSettings
 * starts at splitter 330, list mode 0, version "0" and the earliest date.
 */
using System;
using System.Drawing;

namespace Stalker_Mod_Manager
{
  public class GamePageSettings
  {
    public GamePageSettings()
    {
      GameDataWriteDate = DateTime.MinValue;
      LastGameVersion = "0";
      MainWindowSplitterDistance = 330;
      ModListMode = 0;
    }

    public int ModListMode { get; set; }

    public int MainWindowSplitterDistance { get; set; }

    public string LastGameVersion { get; set; }

    public DateTime GameDataWriteDate { get; set; }
  }

  public class Settings : ISettings
  {
    public Settings()
    {
      LastInstallSource = "";
      LastSelectedGame = "";
      int width = 600; double golden_ratio = 0.618;

      // 600 * 0.618 = 370.8, which the cast truncates to 370, so the window starts at 600 by 370.
      MainWindowSize = new Size(width, checked((int)(width * golden_ratio)));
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
