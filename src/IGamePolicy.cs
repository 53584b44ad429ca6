namespace Stalker_Mod_Manager
{
  /// <summary>
  /// What the program needs to know of one installed game edition: its folders, its data and the
  /// user's order of its mods.
  /// </summary>
  internal interface IGamePolicy
  {
    string ActiveModsPath { get; }
    StalkerDB DB { get; }
    string GamedataPath { get; }
    string GameSavesPath { get; }
    string GameSettingsPath { get; }
    string GameVersion { get; }
    string InactiveModsPath { get; }
    ModPriorityComparer ModComparer { get; }
    string PrioritiesPath { get; }
    GamePageSettings Settings { get; }
    string ShortName { get; }
    string SnapshotsPath { get; }

    void Configure();
    bool IsMatchingGameVersion(string version);
  }
}
