/*
 * Gives each test its own folder under the temp path (TempDir), wraps C# lambdas as the Nemerle
 * function objects the program's APIs take (Fn), and copies the game folder beside the test
 * binaries into a TempDir to drive App on it (GameSetup). GameSetup loads mods in its constructor,
 * so Install, Enable and Build can be called straight away, and Dispose deletes everything with
 * the folder.
 */
using System;
using System.IO;
using Nemerle.Builtins;
using Nemerle.Core;

namespace Stalker_Mod_Manager.Tests
{
  /// <summary>
  /// A fresh folder for one test, removed afterwards.
  /// </summary>
  internal sealed class TempDir : IDisposable
  {
    /// <summary>
    /// A GUID in N form keeps tests from sharing a folder.
    /// </summary>
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "smm-test-" + Guid.NewGuid().ToString("N"));

    public TempDir()
    {
      Directory.CreateDirectory(Path);
    }

    public string this[string relative] => System.IO.Path.Combine(Path, relative);

    public string Write(string relative, string text)
    {
      var file = this[relative];
      // Creates missing parent folders, so nested relative paths such as
      // name/gamedata/config/system.ltx work.
      Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
      File.WriteAllText(file, text);
      return file;
    }

    public void Dispose()
    {
      // Deletes recursively, so every file the test wrote goes with the folder.
      Directory.Delete(Path, true);
    }
  }

  internal static class Fn
  {
    public static Function<R> Of<R>(Func<R> f) => new F0<R>(f);

    public static Function<A, R> Of<A, R>(Func<A, R> f) => new F1<A, R>(f);

    public static FunctionVoid Of(Action f) => new A0(f);

    public static FunctionVoid<A> Of<A>(Action<A> f) => new A1<A>(f);

    private sealed class F0<R> : Function<R>
    {
      private readonly Func<R> _f;
      public F0(Func<R> f) { _f = f; }
      public override R apply() => _f();
    }

    private sealed class F1<A, R> : Function<A, R>
    {
      private readonly Func<A, R> _f;
      public F1(Func<A, R> f) { _f = f; }
      public override R apply(A a) => _f(a);
    }

    private sealed class A0 : FunctionVoid
    {
      private readonly Action _f;
      public A0(Action f) { _f = f; }
      public override void apply_void() => _f();
    }

    private sealed class A1<A> : FunctionVoid<A>
    {
      private readonly Action<A> _f;
      public A1(Action<A> f) { _f = f; }
      public override void apply_void(A a) => _f(a);
    }
  }

  /// <summary>
  /// A copy of the stand-in game, with its mods and priorities kept in the same scratch folder.
  /// </summary>
  internal sealed class GameSetup : IDisposable
  {
    public const string Original = "[actor]\r\nhealth = 1.0\r\npower = 1.0\r\nsatiety = 1.0\r\nradiation = 0.0\r\njump_speed = 6\r\nwalk_accel = 15\r\nrun_coef = 2.1\r\nmax_weight = 50\r\n";

    public readonly TempDir Dir = new TempDir();
    public readonly App App = new App(new Settings());
    public readonly SocGamePolicy Game;

    public GameSetup()
    {
      // Tests run on a copy, so the game folder beside the binaries stays unchanged from one test
      // to the next.
      DirectoryEx.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game"), Dir["game"]);
      Directory.CreateDirectory(Dir["priorities"]);
      Game = new SocGamePolicy(StalkerDB.Type.SoC, Dir["game"] + Path.DirectorySeparatorChar, "1.0006", Dir.Path, new GamePageSettings());
      App.LoadMods(Game);
    }

    /// <summary>
    /// Installs a mod that changes one line of system.ltx and copies one texture, its own unless
    /// another is named.
    /// </summary>
    public ModMetadata Install(string name, string from, string to, string texture = null)
    {
      // The mod's system.ltx is the whole Original file with one line replaced.
      Dir.Write($"{name}/gamedata/config/system.ltx", Original.Replace(from, to));
      // The texture's content is the mod's name, which BuildTests reads back to tell whose file
      // won.
      Dir.Write($"{name}/gamedata/textures/{texture ?? name}.dds", name);
      // UnSome throws if App.Install returns None, which fails the test at this point.
      return Option.UnSome(App.Install(Game, Dir[name], name, null, null, null));
    }

    public ModMetadata Enable(ModMetadata mod, ModChoice choice = ModChoice.First)
    {
      // The callback ignores the two mods it is given and returns the fixed choice each time it is
      // asked.
      var enabled = App.Enable(Game, mod, (first, second) => choice);
      Build();
      return enabled;
    }

    public void Build()
    {
      // All three callbacks do nothing, and the last one always answers false.
      App.BuildGameData(Game, done => { }, () => { }, () => false);
    }

    public string GameFile(string path) => File.ReadAllText(Path.Combine(Game.GamedataPath, path));

    public void Dispose() => Dir.Dispose();
  }
}
