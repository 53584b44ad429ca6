using System;
using System.Drawing;
using System.Windows.Forms;

namespace Stalker_Mod_Manager
{
    static class Experience
    {
#if DEBUG
        static readonly Font _dialog_body_font;
        static readonly Color _dialog_body_color = Color.FromArgb(255, 0, 0, 0);
        static readonly Font _dialog_main_font;
        static readonly Color _dialog_main_color = Color.FromArgb(255, 0, 51, 153);

        static Experience()
        {
            Font dialog_font = (Environment.OSVersion.Version.Major == 6) ? MakeFont(SystemFonts.DialogFont, familyName: "Segoe UI") : SystemFonts.DialogFont;
            _dialog_body_font = MakeFont(dialog_font, emSize: 9);
            _dialog_main_font = MakeFont(dialog_font, emSize: 12);
        }

        static Font MakeFont(Font font, string familyName = null, float? emSize = null, FontStyle? style = null, GraphicsUnit? unit = null, byte? gdiCharSet = null)
        {
            return new Font(
                familyName ?? font.Name,
                emSize ?? font.Size,
                style ?? font.Style,
                unit ?? font.Unit,
                gdiCharSet ?? font.GdiCharSet);
        }
#endif
      
#if DEBUG
        public static void MakeDialogBody(Control control)
        {
            control.ForeColor = _dialog_body_color;
            control.Font = _dialog_body_font;
        }
#else
        public static void MakeDialogBody(Control control) { }
#endif

#if DEBUG
        public static void MakeDialogMain(Control control)
        {
            control.ForeColor = _dialog_main_color;
            control.Font = _dialog_main_font;
        }
#else
        public static void MakeDialogMain(Control control) { }
#endif
    }
}
