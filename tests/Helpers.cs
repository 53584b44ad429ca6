using System;
using System.IO;
using Nemerle.Builtins;

namespace Stalker_Mod_Manager.Tests
{
  /// <summary>
  /// A fresh folder for one test, removed afterwards.
  /// </summary>
  internal sealed class TempDir : IDisposable
  {
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "smm-test-" + Guid.NewGuid().ToString("N"));

    public TempDir()
    {
      Directory.CreateDirectory(Path);
    }

    public string this[string relative] => System.IO.Path.Combine(Path, relative);

    public string Write(string relative, string text)
    {
      var file = this[relative];
      Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
      File.WriteAllText(file, text);
      return file;
    }

    public void Dispose()
    {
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
}
