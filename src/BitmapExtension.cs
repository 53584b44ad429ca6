/*
 * Scales bitmaps into new images with bicubic interpolation; the source is only read, and the
 * caller owns the returned bitmap.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Stalker_Mod_Manager
{
    static class BitmapExtension
    {
        /// <summary>
        /// Stretches to exactly width by height, so a different aspect ratio distorts the image.
        /// </summary>
        public static Bitmap Resize(this Bitmap src, int width, int height)
        {
            var dst = new Bitmap(width, height);
            using (var h = Graphics.FromImage(dst))
            {
                h.InterpolationMode = InterpolationMode.HighQualityBicubic;
                h.PixelOffsetMode = PixelOffsetMode.HighQuality;
                h.DrawImage(src, 0, 0, width, height);
            }
            return dst;
        }

        // WARNING: the original bitmap remains untouched.
        public static Bitmap ResizeProportional(this Bitmap src, int width, int height)
        {
            var dst = new Bitmap(width, height);
            // Takes the centred square on the shorter side: a 400x300 source gives (50, 0, 300,
            // 300), which is then scaled to fill dst, so a non-square dst still distorts.
            Rectangle srcRect = (src.Width >= src.Height)
                ? new Rectangle((src.Width - src.Height) / 2, 0, src.Height, src.Height)
                : new Rectangle(0, (src.Height - src.Width) / 2, src.Width, src.Width);
            var dstRect = new Rectangle(0, 0, dst.Width, dst.Height);
            using (var h = Graphics.FromImage(dst))
            {
                h.InterpolationMode = InterpolationMode.HighQualityBicubic;
                h.PixelOffsetMode = PixelOffsetMode.HighQuality;
                h.DrawImage(src, dstRect, srcRect, GraphicsUnit.Pixel);
            }
            return dst;
        }
    }
}
