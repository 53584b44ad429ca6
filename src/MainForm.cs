/*
 * Builds the main window and passes each command of a game tab to App, then shows the result in
 * that tab's mod list. Each GamePage holds one game with its controls and calls back into the form
 * for the install, enable, uninstall, snapshot and conflict commands. Rebuilds of game data run
 * through Build on a background thread, which sends every window update through ControlEx.Invoke
 * and reads the volatile _cancelled flag set by the status bar's cancel button. Window size,
 * selected tab and splitter positions are read from settings at start and written back on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nemerle.Builtins;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
  /// <summary>
  /// The main window: one tab for each game found, then the About tab.
  /// </summary>
  internal class MainForm : Form
  {
    private readonly App _app;
    private readonly ISettings _settings;
    private readonly TabControl _tabs;
    private readonly ToolStripStatusLabel _status;
    private readonly ToolStripProgressBar _progress;
    private readonly ToolStripButton _cancel;
    /// <summary>
    /// Written on the window's thread by the cancel button and read on the build thread through the
    /// isCancelled query, hence volatile; Start clears it before each game.
    /// </summary>
    private volatile bool _cancelled;

    public MainForm(App app, ISettings settings, list<IGamePolicy> games)
    {
      _app = app;
      _settings = settings;

      Text = Application.ProductName;
      Size = settings.MainWindowSize;
      StartPosition = FormStartPosition.CenterScreen;

      _tabs = new TabControl { Dock = DockStyle.Fill };
      foreach (var game in games)
      {
        _tabs.TabPages.Add(new GamePage(this, game));
      }
      // The About tab is added last, after the game tabs in the order of the games.
      _tabs.TabPages.Add(new AboutDialog());
      Controls.Add(_tabs);
      _status = new ToolStripStatusLabel();
      _progress = new ToolStripProgressBar { Visible = false };
      _cancel = new ToolStripButton(Localizer.Strings[14]) { Visible = false };
      _cancel.Click += (sender, e) => _cancelled = true;
      Controls.Add(new StatusStrip { Items = { _status, _progress, _cancel } });

      // Reselects the tab of the game selected last time, matched by short name; when none
      // matches, the tab selection is left as it is.
      foreach (var page in GamePages)
      {
        if (page.Game.ShortName == settings.LastSelectedGame)
        {
          _tabs.SelectedTab = page;
        }
      }
    }

    /// <summary>
    /// Every tab except the About tab, collected again on each read.
    /// </summary>
    private GamePage[] GamePages => _tabs.TabPages.OfType<GamePage>().ToArray();

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // With no game found only the error is shown, and the loops below do nothing.
      if (GamePages.Length == 0)
      {
        ShowError(Localizer.Strings[12]);
      }

      // Each page gets its saved splitter position and its mods after the window is shown, then
      // the games whose data is out of date are rebuilt in one background run.
      foreach (var page in GamePages)
      {
        page.SplitterDistance = page.Game.Settings.MainWindowSplitterDistance;
        page.LoadMods(_app);
      }
      // NeedsBuild is asked per page, and Build returns at once when no page needs it.
      Build(GamePages.Where(page => _app.NeedsBuild(page.Game)));
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // While maximised or minimised, RestoreBounds holds the normal size, so that size is saved
      // instead of the current one.
      _settings.MainWindowSize = WindowState == FormWindowState.Normal ? Size : RestoreBounds.Size;
      if (_tabs.SelectedTab is GamePage selected)
      {
        _settings.LastSelectedGame = selected.Game.ShortName;
      }
      foreach (var page in GamePages)
      {
        page.Game.Settings.MainWindowSplitterDistance = page.SplitterDistance;
      }

      base.OnFormClosed(e);
    }

    private void ShowError(string text)
    {
      _ = MessageBox.Show(this, text, Localizer.Strings[9], MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private void ShowStatus(string text)
    {
      _status.Text = text;
      Update();
    }

    /// <summary>
    /// Asks for a folder or an archive and installs the mod in it as an inactive mod of the game.
    /// </summary>
    private void Install(GamePage page)
    {
      // The first dialog only picks the kind of source; closing it any way other than OK ends the
      // command.
      InstallationSource kind;
      using (var sourceForm = new InstallationSourceForm())
      {
        if (sourceForm.ShowDialog(this) != DialogResult.OK)
        {
          return;
        }
        kind = sourceForm.InstallationSource;
      }

      string source;
      if (kind == InstallationSource.Archive)
      {
        // The filter offers 7z, zip and rar archives, and the folder of the chosen file becomes
        // the next starting folder.
        using (var dialog = new OpenFileDialog { Title = Localizer.Strings[30], Filter = Localizer.Strings[29] + "|*.7z;*.zip;*.rar", InitialDirectory = _settings.LastInstallSource })
        {
          if (dialog.ShowDialog(this) != DialogResult.OK)
          {
            return;
          }
          source = dialog.FileName;
          _settings.LastInstallSource = Path.GetDirectoryName(source);
        }
      }
      else
      {
        using (var dialog = new FolderBrowserDialog { Description = Localizer.Strings[31], SelectedPath = _settings.LastInstallSource })
        {
          if (dialog.ShowDialog(this) != DialogResult.OK)
          {
            return;
          }
          source = dialog.SelectedPath;
          // For a folder source the folder itself is remembered as the next starting point, not
          // its parent.
          _settings.LastInstallSource = source;
        }
      }

      // Confirm callback for App: yes on the warning box lets a questionable mod be installed.
      bool Confirm(string question) =>
        MessageBox.Show(this, question, Localizer.Strings[27], MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;

      ShowStatus(Localizer.Strings[18]);
      try
      {
        // An archive is named after its file name without extension and a folder after its last
        // path segment; ShowError serves as the refuse callback.
        var installed = kind == InstallationSource.Archive
          ? _app.InstallArchive(page.Game, source, ChooseGameData, Confirm, ShowError)
          : _app.Install(page.Game, source, Path.GetFileName(source), ChooseGameData, Confirm, ShowError);
        // Only a finished install adds the mod to the list; a refusal, a declined question or a
        // cancelled game data choice all come back as None.
        if (installed is option<ModMetadata>.Some mod)
        {
          page.ModList.AddMod(mod.val);
        }
      }
      catch (UnauthorizedAccessException)
      {
        // Access denied while writing ends with an error message; finally clears the status text
        // in every case.
        ShowError(Localizer.Strings[8]);
      }
      finally
      {
        ShowStatus("");
      }
    }

    /// <summary>
    /// Enables or disables the mod, shows its new state and builds the game's data again.
    /// </summary>
    private void SetEnabled(GamePage page, ModMetadata mod, bool enable)
    {
      try
      {
        // Enable may ask the user through ChoosePriority about each conflicting enabled mod that
        // is not yet ordered, before the folder moves.
        var moved = enable ? _app.Enable(page.Game, mod, ChoosePriority) : _app.Disable(page.Game, mod);
        // The moved mod has a new folder path and state, so it replaces the old list entry.
        page.ModList.ReplaceMod(mod, moved);
      }
      catch (UnauthorizedAccessException)
      {
        ShowError(Localizer.Strings[8]);
        // No rebuild follows a failed move.
        return;
      }
      Build(new[] { page });
    }

    private ModChoice ChoosePriority(ModMetadata first, ModMetadata second)
    {
      using (var form = new PriorityChoiceForm(first.Name, second.Name))
      {
        // The dialog result is ignored; the ModChoice the form holds when it closes is taken.
        _ = form.ShowDialog(this);
        return form.ModChoice;
      }
    }

    private void ShowSnapshots(GamePage page)
    {
      var game = page.Game;
      using (var form = new SnapshotsForm())
      {
        // Refresh reads the snapshot folders again after each save, load and delete, so the form
        // shows what is on disk.
        void Refresh() => form.Snapshots = _app.ListSnapshots(game);

        form.SaveSnapshot = new Program.ActionFunction<string>(name =>
        {
          _app.SaveSnapshot(game, name);
          Refresh();
        });
        form.LoadSnapshot = new Program.ActionFunction<string>(name =>
        {
          // Each mod whose state the snapshot changed replaces its old entry; one rebuild then
          // follows all of them.
          foreach (var (old, loaded) in _app.LoadSnapshot(game, name, ChoosePriority))
          {
            page.ModList.ReplaceMod(old, loaded);
          }
          Build(new[] { page });
          Refresh();
        });
        form.DeleteSnapshot = new Program.ActionFunction<string>(name =>
        {
          _app.DeleteSnapshot(game, name);
          Refresh();
        });
        // GetContents takes a function object rather than a delegate, so the lambda is wrapped in
        // SnapshotContents.
        form.GetContents = new SnapshotContents(name => _app.GetSnapshotContents(game, name));
        Refresh();
        _ = form.ShowDialog(this);
      }
    }

    /// <summary>
    /// Shows what two mods both change, for a line of the diagram.
    /// </summary>
    private void ShowConflicts(GamePage page, ModMetadata mod1, ModMetadata mod2)
    {
      using (var form = new Form { Text = Localizer.Strings[32], ClientSize = new Size(480, 320), MinimizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
      {
        var ok = new Button { Text = Localizer.Strings[3], DialogResult = DialogResult.OK };
        // WordWrap is off so the conflicting lines keep their own layout and scroll sideways.
        form.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = _app.DescribeConflicts(page.Game, mod1, mod2) });
        form.Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Controls = { ok } });
        form.AcceptButton = ok;
        // OK serves as both accept and cancel button, so Enter and Escape both close the window.
        form.CancelButton = ok;
        _ = form.ShowDialog(this);
      }
    }

    private void Uninstall(GamePage page, ModMetadata mod)
    {
      _app.Uninstall(page.Game, mod);
      page.ModList.RemoveMod(mod);
      // Only removing an enabled mod changes the built data, so only then is the game rebuilt.
      if (mod.IsActive)
      {
        Build(new[] { page });
      }
    }

    /// <summary>
    /// Builds each game's data on a worker thread, one game after another, with the progress in
    /// the status bar and the tabs locked until it ends.
    /// </summary>
    private void Build(IEnumerable<GamePage> pages)
    {
      // The games are taken from the pages now, before the worker thread starts.
      var games = pages.Select(page => page.Game).ToList();
      if (games.Count == 0)
      {
        return;
      }

      // Start, Stop and Advance touch controls, so the worker runs each of them through
      // ControlEx.Invoke on the window's thread.
      void Start()
      {
        _cancelled = false;
        _tabs.Enabled = false;
        _progress.Value = 0;
        _progress.Visible = _cancel.Visible = true;
        ShowStatus(Localizer.Strings[24]);
      }
      // done is scaled by the bar's Maximum; with the default Maximum of 100, a value of 0.25
      // shows as 25.
      void Advance(float done) => ControlEx.Invoke(this, () => _progress.Value = (int)(done * _progress.Maximum));
      void Stop()
      {
        _progress.Visible = _cancel.Visible = false;
        _tabs.Enabled = true;
        ShowStatus("");
      }

      // One background thread builds the games in order, and IsBackground lets the process exit
      // while a build is running. Stop is handed to BuildGameData as its stop callback; on access
      // denied the catch stops the display itself, shows the error and goes on with the next game.
      new System.Threading.Thread(() =>
      {
        foreach (var game in games)
        {
          ControlEx.Invoke(this, Start);
          try
          {
            _app.BuildGameData(game, Advance, () => ControlEx.Invoke(this, Stop), () => _cancelled);
          }
          catch (UnauthorizedAccessException)
          {
            ControlEx.Invoke(this, () =>
            {
              Stop();
              ShowError(Localizer.Strings[8]);
            });
          }
        }
      }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Lets the user pick one of several game data folders; null when cancelled.
    /// </summary>
    private string ChooseGameData(List<string> folders)
    {
      using (var form = new Form { Text = Localizer.Strings[11], ClientSize = new Size(360, 200), FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
      {
        var list = new ListBox { Dock = DockStyle.Fill, DataSource = folders };
        var ok = new Button { Text = Localizer.Strings[3], DialogResult = DialogResult.OK };
        var cancel = new Button { Text = Localizer.Strings[14], DialogResult = DialogResult.Cancel };
        var commands = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Controls = { cancel, ok } };
        form.Controls.Add(list);
        form.Controls.Add(new Label { Dock = DockStyle.Top, AutoSize = true, Text = Localizer.Strings[10] });
        form.Controls.Add(commands);
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        // Cancel or closing the window returns null, which Install takes as the end of the
        // command.
        return form.ShowDialog(this) == DialogResult.OK ? (string)list.SelectedItem : null;
      }
    }

    /// <summary>
    /// One game's tab: its mods on the left, the selected mod's description on the right.
    /// </summary>
    private sealed class GamePage : TabPage
    {
      public readonly IGamePolicy Game;
      public readonly ModListView ModList;

      private readonly SplitContainer _split;
      private readonly ComboBox _viewSelector;
      private readonly Label _nameText;
      private readonly Label _versionText;
      private readonly Label _authorText;
      private readonly TextBox _descriptionText;
      private readonly Label _urlText;
      private readonly CheckBox _enabled;
      private readonly Button _uninstall;
      private readonly Button _readme;
      private bool _showingSelection;

      public GamePage(MainForm form, IGamePolicy game) : base(game.ShortName)
      {
        Game = game;

        // The list orders mods by the game's priorities through ModComparison.
        ModList = new ModListView { Dock = DockStyle.Fill, CompareMods = new ModComparison(game.ModComparer) };
        ModList.SelectionChanged += (sender, e) => ShowSelection();

        _viewSelector = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        _viewSelector.Items.AddRange(new object[] { Localizer.Strings[21], Localizer.Strings[22], Localizer.Strings[23] });
        _viewSelector.SelectedIndexChanged += (sender, e) =>
        {
          // The chosen view is saved in settings and cast to ModViewType by its index, so the
          // three entries follow the order of that enum's values.
          Game.Settings.ModListMode = _viewSelector.SelectedIndex;
          ModList.ModViewType = (ModViewType)_viewSelector.SelectedIndex;
        };
        // Set after the handler is attached, so the saved view is applied to the list and stored
        // again at once.
        _viewSelector.SelectedIndex = game.Settings.ModListMode;

        _nameText = new Label { AutoSize = true, UseMnemonic = false };
        Experience.MakeDialogMain(_nameText);
        _versionText = new Label { AutoSize = true, UseMnemonic = false };
        _authorText = new Label { AutoSize = true, UseMnemonic = false };
        var descriptionLabel = new Label { AutoSize = true, Text = Localizer.Strings[40] };
        _descriptionText = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        _urlText = new Label { AutoSize = true, UseMnemonic = false };

        var details = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(6) };
        details.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        foreach (Control control in new Control[] { _nameText, _versionText, _authorText, descriptionLabel, _descriptionText, _urlText })
        {
          // Only the description row stretches; the other rows take their natural height.
          details.RowStyles.Add(control == _descriptionText ? new RowStyle(SizeType.Percent, 100f) : new RowStyle());
          details.Controls.Add(control);
        }

        var install = new Button { AutoSize = true, Text = Localizer.Strings[20] };
        install.Click += (sender, e) => form.Install(this);
        // Disabled until a mod is selected; ShowSelection turns it on.
        _enabled = new CheckBox { AutoSize = true, Text = Localizer.Strings[19], Enabled = false };
        _enabled.CheckedChanged += (sender, e) =>
        {
          // Acts only on user clicks: _showingSelection is set while ShowSelection updates the
          // box, so showing a mod does not enable or disable it.
          if (!_showingSelection && ModList.Selection is option<ModMetadata>.Some selected)
          {
            form.SetEnabled(this, selected.val, _enabled.Checked);
          }
        };
        _uninstall = new Button { AutoSize = true, Text = Localizer.Strings[25], Enabled = false };
        _uninstall.Click += (sender, e) =>
        {
          if (ModList.Selection is option<ModMetadata>.Some selected)
          {
            form.Uninstall(this, selected.val);
          }
        };
        var snapshots = new Button { AutoSize = true, Text = Localizer.Strings[57] };
        snapshots.Click += (sender, e) => form.ShowSnapshots(this);
        _readme = new Button { AutoSize = true, Text = Localizer.Strings[61], Enabled = false };
        _readme.Click += (sender, e) =>
        {
          if (ModList.Selection is option<ModMetadata>.Some selected)
          {
            using (var readme = new ReadmeDisplayForm(selected.val))
            {
              // Mono docks none of the controls of a sizable form that sizes itself.
              readme.AutoSize = false;
              _ = readme.ShowDialog(form);
            }
          }
        };
        // Clicking a line of the diagram between two mods opens their conflict details.
        ModList.DisplayConflict = new ConflictDisplay((mod1, mod2) => form.ShowConflicts(this, mod1, mod2));
        var commands = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, Controls = { _enabled, install, _uninstall, snapshots, _readme } };

        _split = new SplitContainer { Dock = DockStyle.Fill };
        _split.Panel1.Controls.Add(ModList);
        _split.Panel1.Controls.Add(_viewSelector);
        _split.Panel2.Controls.Add(details);
        _split.Panel2.Controls.Add(commands);
        Controls.Add(_split);
      }

      public int SplitterDistance
      {
        get => _split.SplitterDistance;
        set => _split.SplitterDistance = value;
      }

      /// <summary>
      /// Lists the game's mods; the ones that could not be read are reported in one message.
      /// </summary>
      public void LoadMods(App app)
      {
        var failures = new List<string>();
        // Each entry is either a mod that was read or a failure message; mods that could not be
        // read are not added to the list.
        foreach (var installed in app.LoadMods(Game))
        {
          if (installed is InstalledMod.Mod mod)
          {
            ModList.AddMod(mod.mod);
          }
          else if (installed is InstalledMod.Failure failure)
          {
            failures.Add(failure.message);
          }
        }

        if (failures.Count > 0)
        {
          // All failures share one warning box, one per line.
          _ = MessageBox.Show(FindForm(), string.Join(Environment.NewLine, failures), Localizer.Strings[9], MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }

      private void ShowSelection()
      {
        // With nothing selected every field is emptied and the enable and uninstall commands are
        // disabled.
        var mod = ModList.Selection is option<ModMetadata>.Some selected ? selected.val : null;
        _nameText.Text = mod?.Name ?? "";
        _versionText.Text = mod?.Version ?? "";
        _authorText.Text = mod?.Author ?? "";
        _descriptionText.Text = mod?.Description ?? "";
        _urlText.Text = mod?.Url is option<string>.Some url ? url.val : "";
        // The flag brackets only the change of the check box, the one step whose handler would
        // otherwise move the mod.
        _showingSelection = true;
        _enabled.Checked = mod?.IsActive ?? false;
        _showingSelection = false;
        _enabled.Enabled = _uninstall.Enabled = !(mod is null);
        // The readme button works only for a mod that names a readme file.
        _readme.Enabled = mod?.ReadmePath is option<string>.Some;
      }
    }

    /// <summary>
    /// Adapts a delegate to the function type that SnapshotsForm.GetContents takes; apply only
    /// forwards the snapshot name.
    /// </summary>
    private sealed class SnapshotContents : Function<string, list<Nemerle.Builtins.Tuple<string, list<string>>>>
    {
      private readonly Func<string, list<Nemerle.Builtins.Tuple<string, list<string>>>> _contents;

      public SnapshotContents(Func<string, list<Nemerle.Builtins.Tuple<string, list<string>>>> contents)
      {
        _contents = contents;
      }

      public override list<Nemerle.Builtins.Tuple<string, list<string>>> apply(string name)
      {
        return _contents(name);
      }
    }

    /// <summary>
    /// Adapts a delegate to the function type that ModListView.DisplayConflict takes; apply_void
    /// only forwards both mods.
    /// </summary>
    private sealed class ConflictDisplay : FunctionVoid<ModMetadata, ModMetadata>
    {
      private readonly Action<ModMetadata, ModMetadata> _display;

      public ConflictDisplay(Action<ModMetadata, ModMetadata> display)
      {
        _display = display;
      }

      public override void apply_void(ModMetadata mod1, ModMetadata mod2)
      {
        _display(mod1, mod2);
      }
    }

    /// <summary>
    /// Orders two mods by the game's priorities, which know each mod by its folder name.
    /// </summary>
    private sealed class ModComparison : Function<ModMetadata, ModMetadata, int>
    {
      private readonly ModPriorityComparer _comparer;

      public ModComparison(ModPriorityComparer comparer)
      {
        _comparer = comparer;
      }

      public override int apply(ModMetadata a, ModMetadata b)
      {
        return _comparer.Compare(a.Folder, b.Folder);
      }
    }
  }
}
