/*
 * Shows a mod's readme file in a read-only text box under the mod's name, with toolbar combo boxes
 * for font family, font size and encoding. Each selection-changed handler updates the text box: an
 * encoding change rereads the whole file from disk, and a font change rebuilds the font from the
 * current family or size. The constructor builds and wires the controls, widens the combos to fit
 * their widest item, then selects defaults, which fires those handlers and performs the first file
 * read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
  internal class ReadmeDisplayForm : Form
  {
    private Panel _bodyPanel;
    private Panel _commandPanel;
    private ToolStripComboBox _encoding;
    private ToolStripComboBox _fontFamily;
    private ToolStripComboBox _fontSize;
    private TextBox _mainText;
    private Button _okButton;
    private Label _titleLabel;
    private ToolStrip _toolbar;

    public ReadmeDisplayForm(ModMetadata mod)
    {
      InitializeComponent();
      // Must be set before SelectEncoding below, because selecting an encoding fires the handler
      // that reads this path.
      _path = Option.UnSome(mod.ReadmePath);
      _titleLabel.Text = mod.Name;
      StretchComboBox(_encoding);
      StretchComboBox(_fontFamily);
      StretchComboBox(_fontSize);
      SelectEncoding();
      SelectFontFamily();
      // The boxed 12 matches list item 12 by value, which fires the size handler and sets a
      // 12-point font.
      _fontSize.SelectedItem = 12;
    }

    private readonly string _path;

    private class FontFamilyEntry
    {
      private readonly FontFamily _fontFamily;

      public FontFamilyEntry(FontFamily fontFamily)
      {
        _fontFamily = fontFamily;
      }

      public FontFamily FontFamily
      {
        get { return _fontFamily; }
      }

      public override string ToString()
      {
        return _fontFamily.Name;
      }
    }

    private class EncodingEntry
    {
      private readonly EncodingInfo _encodingInfo;

      public EncodingEntry(EncodingInfo encodingInfo)
      {
        _encodingInfo = encodingInfo;
      }

      public EncodingInfo EncodingInfo
      {
        get { return _encodingInfo; }
      }

      public Encoding Encoding
      {
        get
        {
          return _encodingInfo.GetEncoding();
        }
      }

      public override string ToString()
      {
        return _encodingInfo.DisplayName;
      }
    }

    #region Events

    private void OnEncodingSelectionChanged()
    {
      var encoding = _encoding.SelectedItem as EncodingEntry;
      if (encoding != null)
        _mainText.Text = File.ReadAllText(_path, encoding.Encoding);
    }

    private void OnFontFamilySelectionChanged()
    {
      var fontFamily = _fontFamily.SelectedItem as FontFamilyEntry;
      if (fontFamily != null)
        _mainText.Font = new Font(fontFamily.FontFamily, _mainText.Font.Size);
    }

    private void OnFontSizeSelectionChanged()
    {
      // Only a pick from the list yields a boxed int; typed text is handled by
      // OnFontSizeTextUpdate instead.
      if (_fontSize.SelectedItem is int size)
      {
        _mainText.Font = new Font(_mainText.Font.FontFamily, size);
      }
    }

    private void OnFontSizeTextUpdate()
    {
      try
      {
        int size = int.Parse(_fontSize.Text);
        // Typed sizes outside 1 to 72, such as 0 or 100, leave the font unchanged, as does text
        // that fails to parse.
        if (size > 0 && size <= 72)
          _mainText.Font = new Font(_mainText.Font.FontFamily, size);
      }
      catch (FormatException)
      {
      }
      catch (OverflowException)
      {
      }
    }

    private void OnShown()
    {
      // Copies the owner's icon, so the form must be shown with an owner set or this throws.
      Icon = Owner.Icon;
    }

    #endregion

    #region Initialization

    private void InitializeComponent()
    {
      _bodyPanel = new Panel();
      _commandPanel = new Panel();
      _encoding = new ToolStripComboBox();
      _fontFamily = new ToolStripComboBox();
      _fontSize = new ToolStripComboBox();
      _mainText = new TextBox();
      _okButton = new Button();
      _titleLabel = new Label();
      _toolbar = new ToolStrip();
      _bodyPanel.SuspendLayout();
      _commandPanel.SuspendLayout();
      _toolbar.SuspendLayout();
      SuspendLayout();

      _bodyPanel.Controls.Add(_mainText);
      _bodyPanel.Controls.Add(_titleLabel);
      _bodyPanel.Dock = DockStyle.Fill;
      _bodyPanel.Padding = new Padding(12);
      _bodyPanel.TabIndex = 1;

      _encoding.AutoSize = false;
      _encoding.Margin = new Padding(0);
      _encoding.DropDownStyle = ComboBoxStyle.DropDownList;
      _encoding.Sorted = true;
      _encoding.Items.AddRange(Encoding.GetEncodings().Select(info => (object)new EncodingEntry(info)).ToArray());
      _encoding.SelectedIndexChanged += (sender, e) => OnEncodingSelectionChanged();

      _fontFamily.AutoSize = false;
      _fontFamily.Margin = new Padding(0);
      _fontFamily.DropDownStyle = ComboBoxStyle.DropDownList;
      _fontFamily.Sorted = true;
      _fontFamily.Items.AddRange(FontFamily.Families
        .Where(family => family.IsStyleAvailable(FontStyle.Regular))
        .Select(family => (object)new FontFamilyEntry(family))
        .ToArray());
      _fontFamily.SelectedIndexChanged += (sender, e) => OnFontFamilySelectionChanged();

      _fontSize.AutoSize = false;
      _fontSize.Margin = new Padding(0);
      _fontSize.DropDownStyle = ComboBoxStyle.DropDown;
      _fontSize.Items.AddRange(new object[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 });
      _fontSize.SelectedIndexChanged += (sender, e) => OnFontSizeSelectionChanged();
      _fontSize.TextUpdate += (sender, e) => OnFontSizeTextUpdate();

      _okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      _okButton.Location = new Point(241, 12);
      _okButton.Size = new Size(75, 23);
      _okButton.TabIndex = 0;
      _okButton.Text = Localizer.Strings[3];
      _okButton.UseVisualStyleBackColor = true;
      _okButton.Click += (sender, e) => Close();

      _commandPanel.Controls.Add(_okButton);
      _commandPanel.BackColor = SystemColors.Control;
      _commandPanel.Dock = DockStyle.Bottom;
      _commandPanel.Location = new Point(0, 140);
      _commandPanel.Size = new Size(328, 47);
      _commandPanel.TabIndex = 0;

      _mainText.BackColor = SystemColors.Window;
      _mainText.Dock = DockStyle.Fill;
      _mainText.Multiline = true;
      _mainText.ReadOnly = true;
      _mainText.ScrollBars = ScrollBars.Vertical;

      _titleLabel.Dock = DockStyle.Top;
      _titleLabel.TextAlign = ContentAlignment.MiddleCenter;
      _titleLabel.Padding = new Padding(0, 0, 0, 11);
      _titleLabel.UseMnemonic = false;
      Experience.MakeDialogMain(_titleLabel);

      _toolbar.Items.Add(_fontFamily);
      _toolbar.Items.Add(_fontSize);
      _toolbar.Items.Add(_encoding);

      Controls.Add(_bodyPanel);
      Controls.Add(_commandPanel);
      Controls.Add(_toolbar);
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      AutoSize = true;
      BackColor = SystemColors.Window;
      FormBorderStyle = FormBorderStyle.Sizable;
      MinimizeBox = false;
      Size = new Size(640, 396);
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = Localizer.Strings[46];
      Experience.MakeDialogBody(this);
      Shown += (sender, e) => OnShown();

      _bodyPanel.ResumeLayout(false);
      _commandPanel.ResumeLayout(false);
      _toolbar.ResumeLayout(false);
      ResumeLayout(false);
    }

    private void SelectEncoding()
    {
      // Finds UTF-8 by comparing code pages; First throws if no entry matches.
      _encoding.SelectedItem = _encoding.Items.Cast<EncodingEntry>().First(entry => IsEncoding(entry, Encoding.UTF8));
    }

    private static bool IsEncoding(EncodingEntry entry, Encoding encoding)
    {
      return entry.EncodingInfo.CodePage == encoding.CodePage;
    }

    private void SelectFontFamily()
    {
      // Prefers the first named family and falls back to the second; First throws when neither is
      // installed.
      _fontFamily.SelectedItem =
       _fontFamily.Items.Cast<FontFamilyEntry>().FirstOrDefault(entry => IsFont(entry, "Candara"))
       ?? _fontFamily.Items.Cast<FontFamilyEntry>().First(entry => IsFont(entry, "Times New Roman"));
    }

    private static bool IsFont(FontFamilyEntry entry, string name)
    {
      return string.Equals(entry.FontFamily.Name, name, StringComparison.InvariantCultureIgnoreCase);
    }

    private void StretchComboBox(ToolStripComboBox box)
    {
      using (Graphics g = CreateGraphics())
      {
        Font font = box.Font;
        int padding = 20;

        // The width is the widest item's measured text plus 20 pixels: a widest item of 131 gives
        // 151. The checked block throws on overflow.
        box.Width = checked(box.Items.Cast<object>().Aggregate(0, (acc, item) => Math.Max(acc, ItemWidth(g, font, item))) + padding);
      }
    }

    private static int ItemWidth(Graphics g, Font font, object item)
    {
      // Rounds the fractional measured width up to a whole pixel.
      return checked((int)Math.Ceiling(g.MeasureString(item.ToString(), font).Width));
    }

    #endregion
  }
}
