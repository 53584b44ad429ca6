/*
 * Loads an icon from the running executable's own resources. A null module name returns the handle
 * of the process's main module, and the number is passed as an integer resource identifier.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Stalker_Mod_Manager
{
  internal static class ResourceLoader
  {
    [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Ansi)]
    private static extern IntPtr GetModuleHandle(string moduleName);

    [DllImport("user32.dll", EntryPoint = "LoadIcon", CharSet = CharSet.Ansi)]
    private static extern IntPtr LoadIcon(IntPtr instance, IntPtr iconName);

    public static Icon LoadIcon(int iconNumber)
    {
      return Icon.FromHandle(LoadIcon(GetModuleHandle(null), new IntPtr(iconNumber)));
    }
  }
}
