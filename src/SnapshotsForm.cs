/*
 * A snapshot manager dialog: it lists named snapshots with their dates and shows the selected
 * one's grouped contents. Save, load and delete pass the name in the text box to delegates the
 * owner assigns. Selecting a row copies its name into the text box and asks GetContents for the
 * right pane. Each text change re-evaluates which buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Stalker_Mod_Manager
{
  internal partial class SnapshotsForm : Form
  {
    /// <summary>
    /// Each of these callbacks receives the current text box contents, which the user may have
    /// typed rather than picked from the list.
    /// </summary>
    public Nemerle.Builtins.FunctionVoid<string> SaveSnapshot;
    public Nemerle.Builtins.FunctionVoid<string> LoadSnapshot;
    public Nemerle.Builtins.FunctionVoid<string> DeleteSnapshot;
    /// <summary>
    /// Maps a snapshot name to a list of pairs: a group title, then the item names shown under that
    /// title.
    /// </summary>
    public Nemerle.Builtins.Function<string, Nemerle.Core.list<Nemerle.Builtins.Tuple<string, Nemerle.Core.list<string>>>> GetContents;

    public SnapshotsForm()
    {
        InitializeComponent();
    }

    #region Properties

    public Nemerle.Core.list<Nemerle.Builtins.Tuple<string, DateTime>> Snapshots
    {
        set
        {
            try
            {
                _listView.SuspendLayout();

                _listView.Items.Clear();

                // Newest snapshots come first; entries with equal dates keep their input order
                // because OrderByDescending is stable.
                foreach (
                  Nemerle.Builtins.Tuple<string, DateTime> Item in
                    value.OrderByDescending(pair => pair.Field1))
                {
                    _listView.Items.Add(
                        new ListViewItem(
                            new string[]
                            {
                                Item.Field0, 
                                Item.Field1.ToShortDateString()
                            }));
                }

                // A width of -1 sizes each column to its longest entry.
                _nameColumn.Width = -1;
                _dateColumn.Width = -1;
            }
            finally
            {
                _listView.ResumeLayout(true);
            }
        }
    }

    private IEnumerable<Nemerle.Builtins.Tuple<string, Nemerle.Core.list<string>>> Contents
    {
        set
        {
            try
            {
                _contentsView.SuspendLayout();

                // Groups are cleared along with items so headers from the previously selected
                // snapshot do not linger.
                _contentsView.Groups.Clear();
                _contentsView.Items.Clear();

                foreach (Nemerle.Builtins.Tuple<string, Nemerle.Core.list<string>> Group in value)
                {
                    ListViewGroup Header = new ListViewGroup(Group.Field0);

                    _contentsView.Groups.Add(Header);

                    foreach (string Item in Group.Field1)
                    {
                        _contentsView.Items.Add(new ListViewItem(Item, Header));
                    }
                }

                _itemColumn.Width = -1;
            }
            finally
            {
                _contentsView.ResumeLayout(true);
            }
        }
    }

    #endregion

    #region Event Handling

    private void OnClose()
    {
        Close();
    }

    private void OnSave()
    {
        SaveSnapshot.apply_void(_selectionText.Text);
    }

    private void OnLoad()
    {
        LoadSnapshot.apply_void(_selectionText.Text);
    }

    private void OnDelete()
    {
        DeleteSnapshot.apply_void(_selectionText.Text);
    }

    private void OnSelectionChanged()
    {
        var Items = _listView.SelectedItems;

        // MultiSelect is off, so at most one row is selected.
        if (Items.Count > 0)
        {
            var name = Items[0].Text;

            // Setting the text raises TextChanged, which updates the buttons before the contents
            // are loaded.
            _selectionText.Text = name;
            Contents = GetContents.apply(name);
        }
        else
        {
            _selectionText.Text = "";
            Contents = Enumerable.Empty<Nemerle.Builtins.Tuple<string, Nemerle.Core.list<string>>>();
        }
    }

    private void OnSelectionTextChanged()
    {
        UpdateButtonState();
    }

    private void OnShown()
    {
        UpdateButtonState();

        Icon = Owner.Icon;
    }

    #endregion

    private void UpdateButtonState()
    {
        var name = _selectionText.Text;

        if (name == "")
        {
            _deleteButton.Enabled = false;
            _saveButton.Enabled = false;
            _loadButton.Enabled = false;
        }
        else
        {
            // Only the selected row is compared. With row "A" selected, typing "A" enables Delete
            // and Load but not Save; typing "B" enables only Save, even if a row named "B" exists.
            var Exists = _listView.SelectedItems.Cast<ListViewItem>().Any(item => item.Text == name);

            _deleteButton.Enabled = Exists;
            _saveButton.Enabled = !Exists;
            _loadButton.Enabled = Exists;
        }
    }
  }
}
