namespace Stalker_Mod_Manager
{
    partial class SnapshotsForm
    {
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _bodyPanel = new System.Windows.Forms.Panel();
            _buttonGrid = new System.Windows.Forms.TableLayoutPanel();
            _closeButton = new System.Windows.Forms.Button();
            _commandPanel = new System.Windows.Forms.TableLayoutPanel();
            _selectionGrid = new System.Windows.Forms.TableLayoutPanel();
            _contentsPanel = new System.Windows.Forms.GroupBox();
            _contentsView = new System.Windows.Forms.ListView();
            _dateColumn = new System.Windows.Forms.ColumnHeader();
            _deleteButton = new System.Windows.Forms.Button();
            _itemColumn = new System.Windows.Forms.ColumnHeader();
            _listPanel = new System.Windows.Forms.GroupBox();
            _listView = new System.Windows.Forms.ListView();
            _loadButton = new System.Windows.Forms.Button();
            _mainText = new System.Windows.Forms.Label();
            _nameColumn = new System.Windows.Forms.ColumnHeader();
            _saveButton = new System.Windows.Forms.Button();
            _selectionLabel = new System.Windows.Forms.Label();
            _selectionText = new System.Windows.Forms.TextBox();
            _splitPane = new System.Windows.Forms.SplitContainer();
            _bodyPanel.SuspendLayout();
            _buttonGrid.SuspendLayout();
            _commandPanel.SuspendLayout();
            _contentsPanel.SuspendLayout();
            _listPanel.SuspendLayout();
            _selectionGrid.SuspendLayout();
            _splitPane.Panel1.SuspendLayout();
            _splitPane.Panel2.SuspendLayout();
            _splitPane.SuspendLayout();
            SuspendLayout();
            // 
            // _bodyPanel
            // 
            _bodyPanel.Controls.Add(_splitPane);
            _bodyPanel.Controls.Add(_mainText);
            _bodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _bodyPanel.Padding = new System.Windows.Forms.Padding(11);
            _bodyPanel.Size = new System.Drawing.Size(494, 292);
            // 
            // _buttonGrid
            // 
            _buttonGrid.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            _buttonGrid.AutoSize = true;
            _buttonGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            _buttonGrid.ColumnCount = 5;
            _buttonGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _buttonGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _buttonGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _buttonGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _buttonGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _buttonGrid.Controls.Add(_deleteButton, 1, 0);
            _buttonGrid.Controls.Add(_saveButton, 2, 0);
            _buttonGrid.Controls.Add(_loadButton, 3, 0);
            _buttonGrid.Controls.Add(_closeButton, 4, 0);
            _buttonGrid.RowCount = 1;
            _buttonGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            _closeButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _closeButton.Margin = new System.Windows.Forms.Padding(0);
            _closeButton.Size = new System.Drawing.Size(75, 23);
            _closeButton.Text = Localizer.Strings[47];
            _closeButton.UseVisualStyleBackColor = true;
            _closeButton.Click += delegate(object sender, System.EventArgs e) { OnClose(); };
            // 
            // _commandPanel
            // 
            _commandPanel.AutoSize = true;
            _commandPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            _commandPanel.BackColor = System.Drawing.SystemColors.Control;
            _commandPanel.ColumnCount = 1;
            _commandPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _commandPanel.Controls.Add(_selectionGrid, 0, 0);
            _commandPanel.Controls.Add(_buttonGrid, 0, 1);
            _commandPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            _commandPanel.Padding = new System.Windows.Forms.Padding(11);
            _commandPanel.RowCount = 2;
            _commandPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            _commandPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // 
            // _contentsPanel
            // 
            _contentsPanel.Controls.Add(_contentsView);
            _contentsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _contentsPanel.Size = new System.Drawing.Size(235, 238);
            _contentsPanel.Text = Localizer.Strings[48];
            // 
            // _contentsView
            // 
            _contentsView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _contentsView.Columns.Add(_itemColumn);
            _contentsView.Dock = System.Windows.Forms.DockStyle.Fill;
            _contentsView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            _contentsView.Margin = new System.Windows.Forms.Padding(0);
            _contentsView.MultiSelect = false;
            _contentsView.View = System.Windows.Forms.View.Details;
            // 
            // _deleteButton
            // 
            _deleteButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _deleteButton.Margin = new System.Windows.Forms.Padding(0, 0, 28, 0);
            _deleteButton.Size = new System.Drawing.Size(75, 23);
            _deleteButton.Text = Localizer.Strings[49];
            _deleteButton.UseVisualStyleBackColor = true;
            _deleteButton.Click += delegate(object sender, System.EventArgs e) { OnDelete(); };
            // 
            // _listPanel
            // 
            _listPanel.Controls.Add(_listView);
            _listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _listPanel.Text = Localizer.Strings[50];
            // 
            // _listView
            // 
            _listView.Dock = System.Windows.Forms.DockStyle.Fill;
            _listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _listView.Columns.Add(_nameColumn);
            _listView.Columns.Add(_dateColumn);
            _listView.FullRowSelect = true;
            _listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            _listView.HideSelection = false;
            _listView.Margin = new System.Windows.Forms.Padding(0);
            _listView.MultiSelect = false;
            _listView.View = System.Windows.Forms.View.Details;
            _listView.SelectedIndexChanged += delegate(object sender, System.EventArgs e) { OnSelectionChanged(); };
            // 
            // _loadButton
            // 
            _loadButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _loadButton.Margin = new System.Windows.Forms.Padding(0, 0, 28, 0);
            _loadButton.Size = new System.Drawing.Size(75, 23);
            _loadButton.Text = Localizer.Strings[51];
            _loadButton.UseVisualStyleBackColor = true;
            _loadButton.Click += delegate(object sender, System.EventArgs e) { OnLoad(); };
            // 
            // _mainText
            // 
            _mainText.Dock = System.Windows.Forms.DockStyle.Top;
            _mainText.ForeColor = System.Drawing.Color.Navy;
            _mainText.Size = new System.Drawing.Size(472, 32);
            _mainText.Text = Localizer.Strings[53];
            Experience.MakeDialogMain(_mainText);
            // 
            // _saveButton
            // 
            _saveButton.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _saveButton.Margin = new System.Windows.Forms.Padding(0, 0, 7, 0);
            _saveButton.Size = new System.Drawing.Size(75, 23);
            _saveButton.Text = Localizer.Strings[52];
            _saveButton.UseVisualStyleBackColor = true;
            _saveButton.Click += delegate(object sender, System.EventArgs e) { OnSave(); };
            // 
            // _selectionGrid
            // 
            _selectionGrid.AutoSize = true;
            _selectionGrid.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            _selectionGrid.BackColor = System.Drawing.SystemColors.Control;
            _selectionGrid.ColumnCount = 2;
            _selectionGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            _selectionGrid.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            _selectionGrid.Controls.Add(_selectionLabel, 0, 0);
            _selectionGrid.Controls.Add(_selectionText, 1, 0);
            _selectionGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
            _selectionGrid.Margin = new System.Windows.Forms.Padding(0, 0, 0, 7);
            _selectionGrid.Padding = new System.Windows.Forms.Padding(0);
            _selectionGrid.RowCount = 1;
            _selectionGrid.RowStyles.Add(new System.Windows.Forms.RowStyle());
            _selectionGrid.Size = new System.Drawing.Size(494, 45);
            // 
            // _selectionLabel
            // 
            _selectionLabel.AutoSize = true;
            _selectionLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
            _selectionLabel.Margin = new System.Windows.Forms.Padding(0, 0, 7, 0);
            _selectionLabel.Text = Localizer.Strings[37];
            // 
            // _selectionText
            // 
            _selectionText.Anchor = (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            _selectionText.Margin = new System.Windows.Forms.Padding(0);
            _selectionText.TextChanged += delegate(object sender, System.EventArgs e) { OnSelectionTextChanged(); };
            // 
            // _splitPane
            // 
            _splitPane.Dock = System.Windows.Forms.DockStyle.Fill;
            _splitPane.Panel1.Controls.Add(_listPanel);
            _splitPane.Panel2.Controls.Add(_contentsPanel);
            _splitPane.Size = new System.Drawing.Size(472, 238);
            _splitPane.SplitterDistance = 233;
            // 
            // SnapshotsForm
            // 
            AcceptButton = _closeButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            CancelButton = _closeButton;
            ClientSize = new System.Drawing.Size(485, 300);
            MinimizeBox = false;
            MinimumSize = Size;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = Localizer.Strings[54];
            Experience.MakeDialogBody(this);
            Controls.Add(_bodyPanel);
            Controls.Add(_commandPanel);
            Shown += delegate(object sender, System.EventArgs e) { OnShown(); };
            _bodyPanel.ResumeLayout(false);
            _buttonGrid.ResumeLayout(false);
            _commandPanel.ResumeLayout(false);
            _contentsPanel.ResumeLayout(false);
            _listPanel.ResumeLayout(false);
            _selectionGrid.ResumeLayout(false);
            _splitPane.Panel1.ResumeLayout(false);
            _splitPane.Panel2.ResumeLayout(false);
            _splitPane.ResumeLayout(false);
            ResumeLayout(false);
        }
        private System.Windows.Forms.Panel _bodyPanel;
        private System.Windows.Forms.TableLayoutPanel _buttonGrid;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.TableLayoutPanel _commandPanel;
        private System.Windows.Forms.GroupBox _contentsPanel;
        private System.Windows.Forms.ListView _contentsView;
        private System.Windows.Forms.ColumnHeader _dateColumn;
        private System.Windows.Forms.Button _deleteButton;
        private System.Windows.Forms.ColumnHeader _itemColumn;
        private System.Windows.Forms.GroupBox _listPanel;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.Button _loadButton;
        private System.Windows.Forms.Label _mainText;
        private System.Windows.Forms.ColumnHeader _nameColumn;
        private System.Windows.Forms.Button _saveButton;
        private System.Windows.Forms.TableLayoutPanel _selectionGrid;
        private System.Windows.Forms.Label _selectionLabel;
        private System.Windows.Forms.TextBox _selectionText;
        private System.Windows.Forms.SplitContainer _splitPane;
    }
}
