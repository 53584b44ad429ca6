#!/usr/bin/env bash
# Start command: copies the stand-in game installation twice into a scratch folder (kept between
# starts), registers the copies in Mono's registry as the two game editions that
# Program.DiscoverGames reads, gives a serif font the family name Times New Roman, and starts the
# program.
set -e
here=$(cd "$(dirname "$0")" && pwd)
games=${GAMES_DIR:-/tmp/mod-manager-games}
for game in soc cs; do
  [ -d "$games/$game" ] || { mkdir -p "$games"; cp -r "$here/game" "$games/$game"; }
done
fonts=${XDG_CONFIG_HOME:-$HOME/.config}/fontconfig/conf.d
if ! cmp -s "$here/fonts/times-new-roman.conf" "$fonts/50-times-new-roman.conf"; then
  mkdir -p "$fonts" && cp "$here/fonts/times-new-roman.conf" "$fonts/50-times-new-roman.conf" && fc-cache -f
fi
key='HKEY_LOCAL_MACHINE\Software\GSC Game World'
csharp -e "
Microsoft.Win32.Registry.SetValue(@\"$key\STALKER-SHOC\", \"InstallPath\", \"$games/soc\");
Microsoft.Win32.Registry.SetValue(@\"$key\STALKER-SHOC\", \"InstallVers\", \"1.0006\");
Microsoft.Win32.Registry.SetValue(@\"$key\STALKER-SHOC\", \"InstallLang\", \"en\");
Microsoft.Win32.Registry.SetValue(@\"$key\STALKER-STCS\", \"InstallPath\", \"$games/cs\");
Microsoft.Win32.Registry.SetValue(@\"$key\STALKER-STCS\", \"InstallVers\", \"1.5.10\");
" 2>/dev/null || true  # csharp writes the values, then at times fails on its way out
export MONO_IOMAP=all
exec mono "$here/../src/bin/Debug/net48/SmartModManager.exe" "$@"
