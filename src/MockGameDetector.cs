/*
 * Implements the game detector with fixed values passed to its constructor, so code that uses
 * IGameDetector can run without looking up an installed game in the registry. The path, version
 * and language are returned exactly as given, null included.
 */
namespace Stalker_Mod_Manager
{
  using System.IO;
  
  public class MockGameDetector : IGameDetector
  {
    private const string _gameDataName = "gamedata";
    
    private readonly string _gamePath;
    private readonly string _gameVersion;
    private readonly string _gameLanguage;
    
    public MockGameDetector (
      string gamePath,
      string gameVersion,
      string gameLanguage)
    {
      _gameLanguage = gameLanguage;
      _gameVersion  = gameVersion;
      _gamePath     = gamePath;
    }
    
    public string GetGamePath ()
      {return _gamePath;}

    /// <summary>
    /// Joins the given path with "gamedata", in the same way GameDetector does.
    /// </summary>
    public string GetGameDataPath ()
      {return Path.Combine (GetGamePath (), _gameDataName);}

    public string GetGameVersion ()
      {return _gameVersion;}

    public string GetGameLanguage ()
      {return _gameLanguage;}
    
  }
}
