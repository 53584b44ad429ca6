/*
 * Modal dialog asking which of two named mods takes priority: the constructor fills the prompt and
 * radio labels, OK sets DialogResult and closes, and the caller then reads ModChoice.
 */
namespace Stalker_Mod_Manager
{
  internal class PriorityChoiceForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Panel _bodyPanel;
    private System.Windows.Forms.TableLayoutPanel _bodyTable;
    private System.Windows.Forms.Panel _commandPanel;
    private System.Windows.Forms.Label _mainText;
    private System.Windows.Forms.RadioButton _mod1Radio;
    private System.Windows.Forms.RadioButton _mod2Radio;
    private System.Windows.Forms.Button _okButton;

    private void InitializeComponent()
    {
      _mainText = new System.Windows.Forms.Label();
      _commandPanel = new System.Windows.Forms.Panel();
      _okButton = new System.Windows.Forms.Button();
      _mod1Radio = new System.Windows.Forms.RadioButton();
      _mod2Radio = new System.Windows.Forms.RadioButton();
      _bodyTable = new System.Windows.Forms.TableLayoutPanel();
      _bodyPanel = new System.Windows.Forms.Panel();
      _commandPanel.SuspendLayout();
      _bodyTable.SuspendLayout();
      _bodyPanel.SuspendLayout();
      this.SuspendLayout();
      //
      // _mainText
      //
      _mainText.AutoSize = true;
      _mainText.Location = new System.Drawing.Point(0, 0);
      _mainText.Margin = new System.Windows.Forms.Padding(0, 0, 0, 11);
      _mainText.Size = new System.Drawing.Size(266, 42);
      _mainText.TabIndex = 0;
      Experience.MakeDialogMain(_mainText);
      //
      // _commandPanel
      //
      _commandPanel.Controls.Add(_okButton);
      _commandPanel.BackColor = System.Drawing.SystemColors.Control;
      _commandPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      _commandPanel.Location = new System.Drawing.Point(0, 140);
      _commandPanel.Size = new System.Drawing.Size(328, 47);
      _commandPanel.TabIndex = 1;
      //
      // _okButton
      //
      _okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      _okButton.Location = new System.Drawing.Point(241, 12);
      _okButton.Size = new System.Drawing.Size(75, 23);
      _okButton.TabIndex = 0;
      _okButton.Text = Localizer.Strings[3];
      _okButton.UseVisualStyleBackColor = true;
      _okButton.Click += new System.EventHandler(_okButton_Click);
      //
      // _mod1Radio
      //
      _mod1Radio.AutoSize = true;
      _mod1Radio.Location = new System.Drawing.Point(0, 53);
      _mod1Radio.TabIndex = 1;
      _mod1Radio.TabStop = true;
      _mod1Radio.UseVisualStyleBackColor = true;
      //
      // _mod2Radio
      //
      _mod2Radio.AutoSize = true;
      _mod2Radio.Location = new System.Drawing.Point(0, 79);
      _mod2Radio.TabIndex = 2;
      _mod2Radio.TabStop = true;
      _mod2Radio.UseVisualStyleBackColor = true;
      //
      // _bodyTable
      //
      _bodyTable.Controls.Add(_mod2Radio, 0, 2);
      _bodyTable.Controls.Add(_mod1Radio, 0, 1);
      _bodyTable.Controls.Add(_mainText, 0, 0);
      _bodyTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 400f));
      _bodyTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _bodyTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _bodyTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
      _bodyTable.AutoSize = true;
      _bodyTable.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _bodyTable.ColumnCount = 1;
      _bodyTable.Dock = System.Windows.Forms.DockStyle.Fill;
      _bodyTable.Location = new System.Drawing.Point(12, 12);
      _bodyTable.RowCount = 3;
      _bodyTable.TabIndex = 3;
      //
      // _bodyPanel
      //
      _bodyPanel.Controls.Add(_bodyTable);
      _bodyPanel.AutoSize = true;
      _bodyPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      _bodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      _bodyPanel.Location = new System.Drawing.Point(0, 0);
      _bodyPanel.Padding = new System.Windows.Forms.Padding(12);
      _bodyPanel.TabIndex = 4;
      //
      // PriorityChoiceForm
      //
      this.Controls.Add(_bodyPanel);
      this.Controls.Add(_commandPanel);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ControlBox = false;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = Localizer.Strings[44];
      Experience.MakeDialogBody(this);
      _commandPanel.ResumeLayout(false);
      _bodyTable.ResumeLayout(false);
      _bodyTable.PerformLayout();
      _bodyPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    public PriorityChoiceForm(string mod1, string mod2)
    {
      InitializeComponent();

      // mod1 and mod2 fill the format's first and second placeholders.
      _mainText.Text = string.Format(Localizer.Strings[45], mod1, mod2);
      _mod1Radio.Text = mod1;
      _mod2Radio.Text = mod2;

      // Natural instinct for humans is always to pick ones own mod first.
      _mod1Radio.Checked = true;
    }

    public ModChoice ModChoice
    {
      get
      {
        // Only these two radios share the group, so any state other than the first being checked
        // reports Second.
        if (_mod1Radio.Checked)
          return ModChoice.First;
        else
          return ModChoice.Second;
      }
    }

    private void _okButton_Click(object sender, System.EventArgs e)
    {
      // Setting DialogResult before closing makes ShowDialog return OK.
      this.DialogResult = System.Windows.Forms.DialogResult.OK;

      this.Close();
    }
  }
}
