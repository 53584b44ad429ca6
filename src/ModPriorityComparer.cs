/*
 * Orders mod names by a partial ranking that is built up one pair at a time. Each mod maps to the
 * set of mods placed directly below it, and comparisons follow those links transitively. Save and
 * Load keep the table as plain text lines, and Update keeps its keys in step with the current list
 * of mods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Nemerle;
using Nemerle.Collections;

namespace Stalker_Mod_Manager {
  internal class ModPriorityComparer : IComparer<string> {
    /// <summary>
    /// The inner tables serve as sets: only their keys matter, and every value is null.
    /// </summary>
    private readonly Hashtable<string, Hashtable<string, object>> _ordering;
    public ModPriorityComparer() {
      _ordering = new Hashtable<string, Hashtable<string, object>>();
    }
    public void Save(TextWriter writer) {
      void Write(object t) { writer.WriteLine(t); }
      // The first line is the format number 1, then the mod count, then for each mod its name, how
      // many mods sit below it, and their names, one per line.
      Write(1);
      Write(_ordering.Count);
      foreach (var entry in _ordering) {
        string mod1 = entry.Key;
        Hashtable<string, object> hash = entry.Value;
        Write(mod1);
        Write(hash.Count);
        foreach (var mod2 in hash) { Write(mod2.Key); }
      }
    }
    public void Load(TextReader reader) {
      string Read() { return reader.ReadLine(); }
      _ordering.Clear();
      // Only format 1 is read; any other number leaves the table empty.
      switch (int.Parse(Read())) {
      case 1:
        int modCount = int.Parse(Read());
        while (modCount-- > 0) {
          string mod1 = Read();
          int lesserCount = int.Parse(Read());
          Hashtable<string, object> hash = new Hashtable<string, object>(lesserCount);
          while (lesserCount-- > 0) {
            hash.Add(Read(), null);
          }
          _ordering.Add(mod1, hash);
        }
        break;
      }
    }
    /// <summary>
    /// With A above B and B above C, Compare(A, C) finds C through B and returns 1. Two mods with
    /// no path between them compare as 0.
    /// </summary>
    public int Compare(string mod1, string mod2) {
      if (IsGreaterThan(mod1, mod2))
        return 1;
      if (IsGreaterThan(mod2, mod1))
        return -1;
      return 0;
    }
    public void MakeGreaterThan(string greaterMod, string lesserMod) {
      // greaterMod must already be a key. The debug check keeps the links free of cycles, which
      // the recursive search in IsGreaterThan needs in order to end.
      Debug.Assert(!IsGreaterThan(lesserMod, greaterMod));
      _ordering[greaterMod].Set(lesserMod, null);
    }
    public void Add(string mod) {
      if (!_ordering.ContainsKey(mod))
        _ordering.Add(mod, new Hashtable<string, object>());
    }
    /// <summary>
    /// Taking the name out of every inner set as well keeps each listed name a key, which the
    /// lookups in IsGreaterThan rely on.
    /// </summary>
    public void Remove(string mod) {
      _ordering.Remove(mod);
      foreach (var entry in _ordering) {
        Hashtable<string, object> hash = entry.Value;
        if (hash.Contains(mod))
          hash.Remove(mod);
      }
    }
    public void Clear() {
      _ordering.Clear();
    }
    /// <summary>
    /// With A and B known and mods giving B and C, C is added, B is kept, and A is removed along
    /// with its links.
    /// </summary>
    public void Update(IEnumerable<string> mods) {
      Hashtable<string, bool> usedMods = new Hashtable<string, bool>();
      foreach (var entry in _ordering) {
        usedMods.Add(entry.Key, false);
      }
      foreach (string mod in mods) {
        if (!_ordering.Contains(mod))
          Add(mod);
        usedMods[mod] = true;
      }
      foreach (var entry in usedMods) {
        if (!entry.Value)
          Remove(entry.Key);
      }
    }
    private bool IsGreaterThan(string greaterMod, string lesserMod) {
      return _ordering[greaterMod].Contains(lesserMod) ||
      _ordering[greaterMod].Any(greater => IsGreaterThan(greater.Key, lesserMod));
    }
  }

}
