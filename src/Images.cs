using System.Drawing;

namespace Stalker_Mod_Manager
{
  internal static class Images
  {
    /// <summary>
    /// A blank placeholder for mods that come without their own image.
    /// </summary>
    public static readonly Bitmap DefaultModImage = new Bitmap(64, 64);
  }
}
