/*
 * Starts the application. It installs a handler that reports any unhandled exception in a message
 * box and then ends the process. It migrates data from the older layout into the per-user
 * application data folder, loads the XML settings, detects installed games from the registry and
 * runs the main form. Settings are saved only after Application.Run returns, once the main form
 * has closed. The two ActionFunction classes adapt ordinary delegates to the function objects that
 * ControlEx.Invoke and SafeSaver.Save take.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;

using Microsoft.Win32;

namespace Stalker_Mod_Manager
{
  internal static class Program
  {
    [STAThread]
    public static void Main()
    {
      // Subscribed first, so failures during migration, loading or discovery also reach the
      // handler.
      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

      Application.EnableVisualStyles();
      // ThrowException lets UI-thread exceptions escape the message loop instead of showing the
      // default dialog, so they also arrive at OnUnhandledException.
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);

      var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      var appDataRoot = Path.Combine(appData, Application.ProductName);

      MigrateSettings(Application.StartupPath, appData);

      var settingsFile = Path.Combine(appDataRoot, "settings.xml");
      var settings = LoadSettings(settingsFile);

      var app = new App(settings);
      var games = DiscoverGames(settings, appDataRoot);
      var mainForm = new MainForm(app, settings, games);

      Application.Run(mainForm);

      // Reached only after the main form closes normally; after an unhandled exception the handler
      // calls Environment.Exit, so nothing is saved.
      SaveSettings(settingsFile, settings);
    }

    #region Event handlers

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      void Exit()
      {
        Application.Exit();
        // Application.Exit closes the forms; Environment.Exit(0) then ends the process even if
        // something would otherwise keep it running.
        Environment.Exit(0);
      }

      void HandleException(Exception exception)
      {
        var text = $"{exception.Message}{Environment.NewLine}{exception.StackTrace}";
        var caption = exception.GetType().ToString();

        _ = MessageBox.Show(text, caption);

        Exit();
      }

      // The event can be raised on any thread, so the message box is shown on the active form's
      // thread when there is one, and on the current thread otherwise.
      void PublishOnMainThread(Exception exception)
      {
        void Callback() { HandleException(exception); }

        var activeForm = Form.ActiveForm;
        if (activeForm == null)
        {
          HandleException(exception);
        }
        else
        {
          ControlEx.Invoke(activeForm, new ActionFunction(Callback).apply_void);
        }
      }

      // Objects that are not Exception instances get no message box.
      if (e.ExceptionObject is Exception unhandled)
      {
        PublishOnMainThread(unhandled);
      }
    }
    #endregion

    #region Settings

    private static Settings LoadSettings(string path)
    {
      // Any failure, such as a missing file on first run or malformed XML, yields a default
      // Settings object instead of stopping startup.
      try
      {
        using (var stream = new StreamReader(path))
        {
          var serializer = new XmlSerializer(typeof(Settings));
          return (Settings)serializer.Deserialize(stream);
        }
      }
      catch (Exception)
      {
        return new Settings();
      }
    }

    private static void SaveSettings(string path, Settings settings)
    {
      // SafeSaver.Save chooses the path handed to the local Save; its return value is discarded.
      _ = SafeSaver.Save(path, new ActionFunction<string>(Save));

      void Save(string target)
      {
        // false means an existing target is overwritten rather than appended to.
        using (var stream = new StreamWriter(target, false, Encoding.UTF8))
        {
          var serializer = new XmlSerializer(typeof(Settings));
          serializer.Serialize(stream, settings);
        }
      }
    }

    //
    // migrate settings to new structure (version 0.7.0.0)
    //
    public static void MigrateSettings(string appRoot, string userDataRoot)
    {
      // create new user data directory
      var appDataRoot = Path.Combine(userDataRoot, "Smart Mod Manager");
      DirectoryEx.SafeCreateDirectory(appDataRoot);

      // settings
      {
        var oldAppDataRoot = Path.Combine(userDataRoot, "Smart S.T.A.L.K.E.R. Mod Manager");

        var srcSettingsFile = Path.Combine(oldAppDataRoot, "settings.xml");
        var dstSettingsFile = Path.Combine(appDataRoot, "settings.xml");

        // move/copy settings file
        // Note: it is OK for a certain operation to fail, the settings are recoverable
        try
        {
          // With overwrite false, an already existing new settings file makes the copy throw
          // IOException, which is swallowed, so that file is kept; a missing source is swallowed
          // the same way.
          File.Copy(srcSettingsFile, dstSettingsFile, false);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }

        // delete the old settings directory
        DirectoryEx.SafeDelete(oldAppDataRoot);
      }

      // priority conifguration
      {
        var srcPriortiesFile = Path.Combine(appRoot, "priorities.dat");
        var dstPriortiesDir = Path.Combine(appDataRoot, "priorities");
        DirectoryEx.SafeCreateDirectory(dstPriortiesDir);
        // The old single priorities.dat becomes the SoC entry in the new priorities directory.
        var dstPriortiesFile = Path.Combine(dstPriortiesDir, "SoC.dat");

        // move the priority configuration file
        // Note: it is OK for a certain operation to fail, the priority configuration is recoverable
        try
        {
          File.Copy(srcPriortiesFile, dstPriortiesFile, false);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }

        try
        {
          // The delete is attempted whether or not the copy succeeded, and every exception here is
          // ignored.
          File.Delete(srcPriortiesFile);
        }
        catch (Exception)
        {
        }
      }

      // snapshots
      {
        var dataRoot = Path.Combine(appDataRoot, "snapshots");
        DirectoryEx.SafeCreateDirectory(dataRoot);

        var srcSnapshotsDir = Path.Combine(appRoot, "snapshots");
        var dstSnapshotsDir = Path.Combine(dataRoot, "SoC");

        // MoveOrCopy is a local function declared at the end of this method; C# allows calling it
        // before its declaration.
        MoveOrCopy(srcSnapshotsDir, dstSnapshotsDir);
      }

      // mods
      {
        var dataRoot = Path.Combine(appDataRoot, "mods");
        DirectoryEx.SafeCreateDirectory(dataRoot);

        var dstModsDir = Path.Combine(dataRoot, "SoC");
        DirectoryEx.SafeCreateDirectory(dstModsDir);

        var srcModsDir = Path.Combine(appRoot, "mods");

        // move active and inactive SoC mod directories
        foreach (var name in new[] { "active", "inactive" })
        {
          var srcDir = Path.Combine(srcModsDir, name);
          var dstDir = Path.Combine(dstModsDir, name);

          MoveOrCopy(srcDir, dstDir);
        }

        // Removes the old mods directory after both subdirectories have been handled.
        DirectoryEx.SafeDelete(srcModsDir);
      }

      void MoveOrCopy(string src, string dst)
      {
        DirectoryEx.RemoveReadOnly(src);
        try
        {
          // An IOException ends this step with nothing more attempted; only
          // UnauthorizedAccessException leads to the DirectoryEx.Copy fallback, whose own failures
          // are ignored as well.
          DirectoryEx.Move(src, dst);
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
          // some active mod files are still used (as of a previous version 0.6.2.2, you could enable a mod during
          // another mod installation, the new mod would be added into active mods, to change that, simply log off
          // and log in again - the same is applicable to this update: simply exit the program, install a new version
          // and run the program

          try
          {
            DirectoryEx.Copy(src, dst, 8);
          }
          catch (IOException)
          {
          }
          catch (UnauthorizedAccessException)
          {
          }
        }
      }
    }

    #endregion

    #region Game auto discovery

    /// <summary>
    /// Returns the detected games as a Nemerle list, with the CS policy before the SoC policy and
    /// any game not found left out.
    /// </summary>
    public static Nemerle.Core.list<IGamePolicy> DiscoverGames(Settings settings, string appDataRoot)
    {
      IGamePolicy discoverCS()
      {
        string gamePath = null;
        string gameVersion = null;

        // Both values must be found and the install directory must exist; && stops at the first
        // failing lookup, so later setters do not run.
        if (RegValue(@"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-STCS", @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-STCS", "InstallPath", p => gamePath           = p) &&
            RegValue(@"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-STCS", @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-STCS", "InstallVers", v => gameVersion = v) &&
            Directory.Exists(gamePath))
        {
          return new CsGamePolicy(PathEx.TerminateDirectoryPath(gamePath), gameVersion, appDataRoot, settings.CS_GamePageSettings);
        }
        else
        {
          return null;
        }
      }

      IGamePolicy discoverSoc()
      {
        string gamePath = null;
        string gameVersion = null;
        string gameLanguage = null;

        // SoC also needs a non-empty InstallLang; reading Length is safe because RegValue returns
        // true only after passing non-null data to the setter.
        if (RegValue(@"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-SHOC", @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-SHOC", "InstallPath", p => gamePath           = p) &&
            RegValue(@"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-SHOC", @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-SHOC", "InstallVers", v => gameVersion = v) &&
            RegValue(@"HKEY_LOCAL_MACHINE\Software\GSC Game World\STALKER-SHOC", @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\GSC Game World\STALKER-SHOC", "InstallLang", v => gameLanguage = v) &&
            gameLanguage.Length > 0 &&
            Directory.Exists(gamePath))
        {
          // Example: "RU" or "ru" selects SoC_Ru, while "en" or any other language selects SoC.
          var db = gameLanguage.Equals("ru", StringComparison.OrdinalIgnoreCase) ? StalkerDB.Type.SoC_Ru : StalkerDB.Type.SoC;

          return new SocGamePolicy(db, PathEx.TerminateDirectoryPath(gamePath), gameVersion, appDataRoot, settings.SoC_GamePageSettings);
        }
        else
        {
          return null;
        }
      }

      var discovered = new[] { discoverCS(), discoverSoc() };

      Nemerle.Core.list<IGamePolicy> games = Nemerle.Core.list<IGamePolicy>.Nil._N_constant_object;
      // Walking backwards and prepending keeps the array order: [cs, soc] gives the list [cs,
      // soc], and [cs, null] gives [cs].
      for (var i = discovered.Length - 1; i >= 0; --i)
      {
        if (discovered[i] != null)
        {
          games = new Nemerle.Core.list<IGamePolicy>.Cons(discovered[i], games);
        }
      }

      return games;
    }

    /// <summary>
    /// Tries the native key, then the Wow6432Node key, and passes the first non-null string to f
    /// before returning true; if neither holds the value, f is not called and false is returned.
    /// </summary>
    private static bool RegValue(string key, string key64, string value, Action<string> f)
    {
      foreach (var name in new[] { key, key64 })
      {
        // Registry.GetValue returns null for a missing key and the given default null for a
        // missing value name, so both cases fall through to the next key.
        var data = (string)Registry.GetValue(name, value, null);
        if (data != null)
        {
          f(data);
          return true;
        }
      }

      return false;
    }
    #endregion

    /// <summary>
    /// Wraps a parameterless Action as a Nemerle void function, as the exception handler needs for
    /// ControlEx.Invoke.
    /// </summary>
    internal sealed class ActionFunction : Nemerle.Builtins.FunctionVoid
    {
      public ActionFunction(Action action)
      {
        _action = action;
      }

      public override void apply_void()
      {
        _action();
      }

      private readonly Action _action;
    }

    /// <summary>
    /// The one-argument form, used by SaveSettings to receive the target path from SafeSaver.Save.
    /// </summary>
    internal sealed class ActionFunction<TArg> : Nemerle.Builtins.FunctionVoid<TArg>
    {
      public ActionFunction(Action<TArg> action)
      {
        _action = action;
      }

      public override void apply_void(TArg arg)
      {
        _action(arg);
      }

      private readonly Action<TArg> _action;
    }
  }
}
