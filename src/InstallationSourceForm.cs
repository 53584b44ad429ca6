/*
 * Modal dialog that asks whether to install from an archive or from a directory; OK sets
 * DialogResult.OK and closes it, Cancel is the form's CancelButton, and the caller reads
 * InstallationSource afterwards.
 */
using System;
using System.Windows.Forms;

using Drawing = System.Drawing;

using Nemerle;
using Nemerle.Builtins;

namespace Stalker_Mod_Manager
{
  internal partial class InstallationSourceForm : Form
  {
    private RadioButton      _archiveRadio;
    private Panel            _bodyPanel;
    private TableLayoutPanel _bodyTable;
    private Button           _cancelButton;
    private Panel            _commandPanel;
    private RadioButton      _directoryRadio;
    private Button           _okButton;

#pragma warning disable 10003
    private void InitializeComponent()
    {
        this._archiveRadio = new RadioButton();
        this._bodyPanel = new Panel();
        this._bodyTable = new TableLayoutPanel();
        this._cancelButton = new Button();
        this._commandPanel = new Panel();
        this._directoryRadio = new RadioButton();
        this._okButton = new Button();
        this._commandPanel.SuspendLayout();
        base.SuspendLayout();
        this._archiveRadio.AutoSize = true;
        this._archiveRadio.Location = new Drawing.Point(12, 12);
        this._archiveRadio.Size = new Drawing.Size(189, 17);
        this._archiveRadio.TabIndex = 0;
        this._archiveRadio.TabStop = true;
        this._archiveRadio.Text = Localizer.Strings[13] + " (*.7z, *.zip, *.rar)";
        this._archiveRadio.UseVisualStyleBackColor = true;
        this._bodyPanel.Controls.Add(this._bodyTable);
        this._bodyPanel.AutoSize = true;
        this._bodyPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._bodyPanel.Dock = DockStyle.Fill;
        this._bodyPanel.Location = new Drawing.Point(0, 0);
        this._bodyPanel.Padding = new Padding(12);
        this._bodyTable.ColumnStyles.Add(new ColumnStyle());
        this._bodyTable.Controls.Add(this._archiveRadio, 0, 0);
        this._bodyTable.Controls.Add(this._directoryRadio, 0, 1);
        this._bodyTable.RowStyles.Add(new RowStyle());
        this._bodyTable.RowStyles.Add(new RowStyle());
        this._bodyTable.AutoSize = true;
        this._bodyTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._bodyTable.ColumnCount = 1;
        this._bodyTable.Dock = DockStyle.Fill;
        this._bodyTable.Location = new Drawing.Point(12, 12);
        this._bodyTable.RowCount = 3;
        this._bodyTable.TabIndex = 3;
        this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._cancelButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this._cancelButton.Location = new Drawing.Point(120, 11);
        this._cancelButton.Size = new Drawing.Size(75, 23);
        this._cancelButton.TabIndex = 3;
        this._cancelButton.Text = Localizer.Strings[14];
        this._cancelButton.UseVisualStyleBackColor = true;
        this._commandPanel.Controls.Add(this._cancelButton);
        this._commandPanel.Controls.Add(this._okButton);
        this._commandPanel.BackColor = Drawing.SystemColors.Control;
        this._commandPanel.Dock = DockStyle.Bottom;
        this._commandPanel.Location = new Drawing.Point(0, 65);
        this._commandPanel.Size = new Drawing.Size(207, 46);
        this._commandPanel.TabIndex = 4;
        this._directoryRadio.AutoSize = true;
        this._directoryRadio.Location = new Drawing.Point(12, 35);
        this._directoryRadio.Size = new Drawing.Size(159, 17);
        this._directoryRadio.TabIndex = 1;
        this._directoryRadio.TabStop = true;
        this._directoryRadio.Text = Localizer.Strings[15];
        this._directoryRadio.UseVisualStyleBackColor = true;
        this._okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this._okButton.Location = new Drawing.Point(39, 11);
        this._okButton.Size = new Drawing.Size(75, 23);
        this._okButton.TabIndex = 2;
        this._okButton.Text = Localizer.Strings[3];
        this._okButton.UseVisualStyleBackColor = true;
        this._okButton.Click += new EventHandler(this._okButton_Click);
        base.Controls.Add(this._bodyPanel);
        base.Controls.Add(this._commandPanel);
        base.AcceptButton = this._okButton;
        base.AutoScaleDimensions = new Drawing.SizeF(6f,13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        base.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.BackColor = Drawing.SystemColors.Window;
        base.CancelButton = this._cancelButton;
        base.ClientSize = new Drawing.Size(260, 114);
        base.ControlBox = false;
        base.FormBorderStyle = FormBorderStyle.FixedDialog;
        base.ShowInTaskbar = false;
        base.StartPosition = FormStartPosition.CenterParent;
        this.Text = Localizer.Strings[16];
        Experience.MakeDialogBody(this);
        this._commandPanel.ResumeLayout(false);
        base.ResumeLayout(false);
        base.PerformLayout();
    }

      #pragma warning restore 10003

    public InstallationSourceForm()
    {
      InitializeComponent();
    }

    public InstallationSource InstallationSource
    {
      // Archive is reported only while the archive radio is checked; any other state, including
      // neither radio checked, reports Directory.
      get => _archiveRadio.Checked ? InstallationSource.Archive : InstallationSource.Directory;
    }

    private void _okButton_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;

      Close();
    }
  }
}
