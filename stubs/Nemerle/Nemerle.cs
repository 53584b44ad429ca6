// Stand-in for the Nemerle runtime library (Nemerle.dll), which no registry serves: only the members
// that the program calls, written from how it calls them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Nemerle.Core
{
  public abstract class list<T> : IEnumerable<T>
  {
    public sealed class Cons : list<T>
    {
      public readonly T hd;
      public readonly list<T> tl;

      public Cons(T hd, list<T> tl)
      {
        this.hd = hd;
        this.tl = tl;
      }

      public T Head => hd;
    }

    public sealed class Nil : list<T>
    {
      public static readonly Nil _N_constant_object = new Nil();

      private Nil()
      {
      }
    }

    public int Length
    {
      get
      {
        var n = 0;
        for (var l = this; l is Cons c; l = c.tl)
          ++n;
        return n;
      }
    }

    public list<U> Map<U>(Builtins.Function<T, U> f)
    {
      var mapped = new List<U>();
      foreach (var x in this)
        mapped.Add(f.apply(x));
      return list<U>.FromList(mapped);
    }

    public option<T> Find(Builtins.Function<T, bool> f)
    {
      foreach (var x in this)
        if (f.apply(x))
          return new option<T>.Some(x);
      return option<T>.None._N_constant_object;
    }

    /// <summary>
    /// Drops every element equal to x.
    /// </summary>
    public list<T> Remove(T x)
    {
      var kept = new List<T>();
      foreach (var y in this)
        if (!EqualityComparer<T>.Default.Equals(x, y))
          kept.Add(y);
      return FromList(kept);
    }

    public list<T> Reverse()
    {
      list<T> r = Nil._N_constant_object;
      foreach (var x in this)
        r = new Cons(x, r);
      return r;
    }

    internal static list<T> FromList(IList<T> items)
    {
      list<T> r = Nil._N_constant_object;
      for (var i = items.Count - 1; i >= 0; --i)
        r = new Cons(items[i], r);
      return r;
    }

    public IEnumerator<T> GetEnumerator()
    {
      for (var l = this; l is Cons c; l = c.tl)
        yield return c.hd;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public abstract class option<T>
  {
    public sealed class Some : option<T>
    {
      public readonly T val;

      public Some(T val)
      {
        this.val = val;
      }
    }

    public sealed class None : option<T>
    {
      public static readonly None _N_constant_object = new None();

      private None()
      {
      }
    }

    public bool IsNone => this is None;
  }

  public static class Option
  {
    public static T UnSome<T>(option<T> o)
    {
      if (o is option<T>.Some some)
        return some.val;
      throw new ArgumentException("option is None");
    }
  }

  public class MatchFailureException : Exception
  {
  }
}

namespace Nemerle.Builtins
{
  public class Tuple<T0, T1>
  {
    public readonly T0 Field0;
    public readonly T1 Field1;

    public Tuple(T0 field0, T1 field1)
    {
      Field0 = field0;
      Field1 = field1;
    }
  }

  public class Tuple<T0, T1, T2, T3, T4>
  {
    public readonly T0 Field0;
    public readonly T1 Field1;
    public readonly T2 Field2;
    public readonly T3 Field3;
    public readonly T4 Field4;

    public Tuple(T0 field0, T1 field1, T2 field2, T3 field3, T4 field4)
    {
      Field0 = field0;
      Field1 = field1;
      Field2 = field2;
      Field3 = field3;
      Field4 = field4;
    }
  }

  public abstract class Function<R>
  {
    public abstract R apply();
  }

  public abstract class Function<A, R>
  {
    public abstract R apply(A a);
  }

  public abstract class Function<A, B, R>
  {
    public abstract R apply(A a, B b);
  }

  public abstract class FunctionVoid
  {
    public abstract void apply_void();
  }

  public abstract class FunctionVoid<A>
  {
    public abstract void apply_void(A a);
  }

  public abstract class FunctionVoid<A, B>
  {
    public abstract void apply_void(A a, B b);
  }
}

namespace Nemerle.Collections
{
  public class Hashtable<K, V> : Dictionary<K, V>
  {
    public Hashtable()
    {
    }

    public Hashtable(int capacity) : base(capacity)
    {
    }

    public Hashtable(IDictionary<K, V> other) : base(other)
    {
    }

    public bool Contains(K key) => ContainsKey(key);

    public void Set(K key, V value)
    {
      this[key] = value;
    }

    public void Iter(Builtins.FunctionVoid<K, V> f)
    {
      foreach (var pair in this)
        f.apply_void(pair.Key, pair.Value);
    }
  }

  /// <summary>
  /// An immutable set: Add returns a new set and leaves this one as it is.
  /// </summary>
  public class Set<T> : IEnumerable<T>
  {
    /// <summary>
    /// Enumeration follows HashSet order in this stub, unlike Nemerle's Set, which keeps its items
    /// in a balanced tree and enumerates them in sorted order.
    /// </summary>
    private readonly HashSet<T> _items;

    public Set() : this(new HashSet<T>())
    {
    }

    private Set(HashSet<T> items)
    {
      _items = items;
    }

    public Set<T> Add(T x)
    {
      var items = new HashSet<T>(_items);
      items.Add(x);
      return new Set<T>(items);
    }

    public bool Contains(T x) => _items.Contains(x);

    public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace Nemerle.Utility
{
  using Nemerle.Core;

  public static class NString
  {
    public static list<string> Split(string str, list<char> separators)
    {
      return list<string>.FromList(str.Split(new List<char>(separators).ToArray()));
    }
  }
}
