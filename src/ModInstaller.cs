/*
 * Builds an installed game directory from a folder of mods, where each mod directory can hold line
 * patches against the game's original text files and whole files to copy. Install gathers every
 * mod's patch and copy files by relative path and merges the patch edits for each file line by
 * line. When two mods replace the same line or supply the same copied file, it asks the
 * ResolveConflict callback to pick a mod. It then writes patched copies of originals read through
 * StalkerDB and copies the chosen overlays. CreatePatch produces the text patch format that
 * ExtractEdits parses, and GetConflicts compares two mods ahead of time, reporting copied files
 * both provide and lines both patches replace or delete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using DiffPlex;

using Nemerle;
using Nemerle.Collections;
using Nemerle.Core;
using Nemerle.Utility;

namespace Stalker_Mod_Manager {
  using ModSource = Nemerle.Builtins.Tuple<string, string>;
  using FileSources = Nemerle.Builtins.Tuple<string, Nemerle.Core.list<Nemerle.Builtins.Tuple<string, string>>>;
  using PatchConflict = Nemerle.Builtins.Tuple<string, Nemerle.Core.list<Conflict>>;

  class ModInstaller {
    public ModInstaller() 
    { }

    /// <summary>
    /// Base of the two edit kinds a patch file yields; line numbers are zero-based positions in the
    /// original file as ApplyChanges counts them.
    /// </summary>
    public abstract class Edit {
      protected Edit()
      { }

      /// <summary>
      /// Lines written, in order, just before the original line at LineNumber; a LineNumber equal
      /// to the original's line count appends them at the end.
      /// </summary>
      public sealed class Insertion : Edit {
        public readonly int LineNumber;
        public readonly string[] Lines;

        public Insertion(int LineNumber, string[] Lines)
        {
          this.Lines = Lines;
          this.LineNumber = LineNumber;
        }
      }

      /// <summary>
      /// Replaces the original line at LineNumber with Line; a null Line drops the line, which is
      /// how deletions are represented.
      /// </summary>
      public sealed class Change : Edit {
        public readonly int LineNumber;
        public readonly string Line;

        public Change(int LineNumber, string Line)
        {
          this.Line = Line;
          this.LineNumber = LineNumber;
        }
      }
    }

    /// <summary>
    /// Merged edits for one file across all mods: changes keeps the winning mod's name with its
    /// replacement line so a later clash can name it, and insertions keeps the combined lines per
    /// position.
    /// </summary>
    private struct ChangeList {
      public readonly Hashtable<int, ModSource> changes;
      public readonly Hashtable<int, string[]> insertions;

      public ChangeList(Hashtable<int, ModSource> changes, Hashtable<int, string[]> insertions)
      {
        this.insertions = insertions;
        this.changes = changes;
      }
    }

    /// <summary>
    /// Callbacks drive the run: ResolveConflict gets mod names and returns the chosen one, and
    /// Advance gets the finished fraction from 0 to 1. IsCancelled is polled before each file, and
    /// Stop runs once at the end, cancelled or not. Everything previously in dstDir is removed
    /// first.
    /// </summary>
    public void Install(string dstDir, string modsDir, StalkerDB stalkerDB, Nemerle.Builtins.Function<list<string>, string> ResolveConflict, Nemerle.Builtins.FunctionVoid<float> Advance, Nemerle.Builtins.FunctionVoid Stop, Nemerle.Builtins.Function<bool> IsCancelled)
    {
      try {
        Directory.Delete(dstDir, true);
      } catch (DirectoryNotFoundException) { } // The directory may not exist, that's fine

      var patches = AggregateFiles(modsDir, "patch");
      var copies  = AggregateFiles(modsDir, "copy");
      
      // Patched and copied files share one progress count. With 4 files, the first finished one
      // leaves 3 remaining and reports 1 - 3/4 = 0.25. When there are no files neither loop runs,
      // so the division by a zero count is never reached.
      int fileCount = patches.Length + copies.Length;
      int filesRemaining = fileCount;

      Action incrementProgress = () => {
        filesRemaining--;
        Advance.apply_void(1f - (float)filesRemaining / fileCount);
      };
      
      foreach (FileSources patch in patches) {
        string file = patch.Field0;
        list<ModSource> srcs = patch.Field1;
        // A cancelled run skips the remaining files without reporting progress for them; files
        // already written stay in place.
        if (!IsCancelled.apply()) {
          // collect edits by line numbers
          var changeList = new ChangeList(new Hashtable<int, ModSource>(), new Hashtable<int, string[]>());

          foreach (ModSource modSource in srcs) {
            string mod = modSource.Field0;
            string src = modSource.Field1;
            foreach (Edit edit in ExtractEdits(src)) {
              var insertion = edit as Edit.Insertion;
              var change = edit as Edit.Change;
              if (insertion != null) {
                int lineNum = insertion.LineNumber;
                string[] lines = insertion.Lines;
                if (changeList.insertions.Contains(lineNum)) {
                  string[] old = changeList.insertions[lineNum];
                  // When two mods insert at the same position, their lines are concatenated with
                  // the current mod's lines first. If ArrayExtension.Contains reports either array
                  // within the other, the stored entry is left unchanged instead.
                  if (!(ArrayExtension.Contains(lines, old) || ArrayExtension.Contains(old, lines))) {
                    // throw my hands up and pay the GC tax
                    var r = new string[lines.Length + old.Length];
                    lines.CopyTo(r, 0);
                    old.CopyTo(r, lines.Length);
                    changeList.insertions[lineNum] = r;
                  }
                }
                else
                  changeList.insertions.Add(lineNum, lines);
              } else if (change != null) {
                int lineNum = change.LineNumber;
                string line = change.Line;
                // there can be only one change
                if (changeList.changes.Contains(lineNum)) {
                  string otherMod = changeList.changes[lineNum].Field0;
                  // choosing one entirely over the other
                  string resolution = ResolveConflict.apply(MakeList(new[] { mod, otherMod }));

                  if (mod == resolution) // new mod's edit takes precedence, override
                    changeList.changes[lineNum] = new ModSource(mod, line);
                }
                else
                  changeList.changes.Add(lineNum, new ModSource(mod, line));
              }
            }
          }

          // file is the path relative to a mod's patch folder; the same relative path names the
          // original inside StalkerDB and the output under dstDir.
          var dstPath = Path.Combine(dstDir, file);
          Directory.CreateDirectory(Path.GetDirectoryName(dstPath));
          ApplyChanges(stalkerDB, file, dstPath, changeList);
          incrementProgress();
        }
      }

      // overlays
      foreach (FileSources copy in copies) {
        string file = copy.Field0;
        list<ModSource> src = copy.Field1;
        if (!IsCancelled.apply()) {
          // ResolveConflict is called for every copied file, even when only one mod provides it.
          var mods = new List<string>();
          foreach (ModSource s in src)
            mods.Add(s.Field0);
          string best = ResolveConflict.apply(MakeList(mods));
          // the wanted source
          string srcPath = null;
          foreach (ModSource s in src) {
            if (s.Field0 == best) {
              srcPath = s.Field1;
              break;
            }
          }

          var dstPath = Path.Combine(dstDir, file);
          Directory.CreateDirectory(Path.GetDirectoryName(dstPath));

          // File.Copy throws UnauthorizedAccessException when overwriting a read-only destination,
          // so the attribute is cleared and the copy retried once; a second failure propagates.
          try {
            File.Copy(srcPath, dstPath, true);
          } catch (UnauthorizedAccessException) {
            //  if its read-only
            File.SetAttributes(dstPath, FileAttributes.Normal);
            File.Copy(srcPath, dstPath, true);
          }
          incrementProgress();
        }
      }

      Stop.apply_void();
    }

    /// <summary>
    /// Converts to a Nemerle list in the same order: walking backwards and prepending puts items[0]
    /// at the head. For [a, b] the steps give b :: Nil, then a :: b :: Nil.
    /// </summary>
    internal static list<T> MakeList<T>(IList<T> items)
    {
      list<T> result = list<T>.Nil._N_constant_object;
      for (int i = items.Count - 1; i >= 0; i--)
        result = new list<T>.Cons(items[i], result);
      return result;
    }

    /// <summary>
    /// Maps each relative file path found under any mod's category folder to the mods that provide
    /// it, scanning each mod's overlay/category folder before its plain category folder. The result
    /// follows the hashtable's enumeration order reversed by prepending, so its order carries no
    /// meaning.
    /// </summary>
    private list<FileSources> AggregateFiles(string dir, string category)
    {
      var files = new Hashtable<string, list<ModSource>.Cons>();
      foreach (string m in Directory.GetDirectories(dir)) {
        string mod = Path.GetFileName(m);
        string overlay = Path.Combine(m, Path.Combine("overlay", category));
        string baseDir = Path.Combine(m, category);
        ScanDir(files, mod, overlay); ScanDir(files, mod, baseDir);
      }
      
      list<FileSources> result = list<FileSources>.Nil._N_constant_object;
      foreach (KeyValuePair<string, list<ModSource>.Cons> pair in files)
        result = new list<FileSources>.Cons(new FileSources(pair.Key, pair.Value), result);
      return result;
    }

    private void ScanDir(Hashtable<string, list<ModSource>.Cons> files, string mod, string dir)
    {
      if (Directory.Exists(dir))
        ForFiles(dir, file => AddFile(files, mod, file, Path.Combine(dir, file)));
    }

    /// <summary>
    /// Each file's list is built by prepending, so the most recently scanned mod is at the head.
    /// One mod's folders are scanned one after another, so checking only the head keeps a mod from
    /// appearing twice. Its first entry is the one kept, which is the overlay copy when both exist.
    /// </summary>
    private static void AddFile(Hashtable<string, list<ModSource>.Cons> files, string mod, string s, string src)
    {
      if (files.Contains(s)) {
        if (files[s].Head.Field0 != mod)
          files[s] = new list<ModSource>.Cons(new ModSource(mod, src), files[s]);
      }
      else
        files.Add(s, new list<ModSource>.Cons(new ModSource(mod, src), list<ModSource>.Nil._N_constant_object));
    }

    /// <summary>
    /// Parses the format CreatePatch writes: three sections, each a marker line and a count. Their
    /// entries are a line number and text, a line number alone, or a line number, a line count and
    /// the lines. Enumeration is lazy: the file opens on the first step and closes at the end or on
    /// dispose. The asserts run only in debug builds, and a malformed count makes int.Parse throw.
    /// </summary>
    private IEnumerable<Edit> ExtractEdits(string file)
    {
      using (var reader = new StreamReader(file)) {
        string comment = reader.ReadLine();
        Debug.Assert(comment == "// changes");
        int count = int.Parse(reader.ReadLine());
        for (int t = count; t > 0; t--) {
          int lineNum = int.Parse(reader.ReadLine());
          string line = reader.ReadLine();
          yield return new Edit.Change(lineNum, line);
        }

        comment = reader.ReadLine();
        Debug.Assert(comment == "// deletions");
        count = int.Parse(reader.ReadLine());
        for (int t = count; t > 0; t--) {
          int lineNum = int.Parse(reader.ReadLine());
          // a deletion is a change to nothing
          yield return new Edit.Change(lineNum, null);
        }

        comment = reader.ReadLine();
        Debug.Assert(comment == "// insertions");
        count = int.Parse(reader.ReadLine());
        for (int t = count; t > 0; t--) {
          int lineNum = int.Parse(reader.ReadLine());
          var lines = new string[int.Parse(reader.ReadLine())];
          for (int i = 0; i < lines.Length; i++)
            lines[i] = reader.ReadLine();
          yield return new Edit.Insertion(lineNum, lines);
        }
      }
    }

    /// <summary>
    /// Writes the patch file that ExtractEdits reads: the edits that turn the game's original into
    /// the mod's file, numbered by the original's lines as ApplyChanges counts them. Where n
    /// original lines become m new ones, the first min(n, m) are changes, the rest deletions or one
    /// insertion.
    /// </summary>
    public void CreatePatch(Stream original, string modFile, string patchFile)
    {
      string oldText;
      // Game text is decoded as code page 1251 here and in ApplyChanges, so patch positions and
      // text line up with what the installer reads.
      using (var reader = new StreamReader(original, System.Text.Encoding.GetEncoding(1251)))
        oldText = reader.ReadToEnd();
      string newText = File.ReadAllText(modFile, System.Text.Encoding.GetEncoding(1251));
      // Lines are the diff's units, with whitespace differences counted, so every block position
      // is a zero-based line index into the old or new text.
      var diff = Differ.Instance.CreateCustomDiffs(oldText, newText, false, text => TextReaderExtension.Lines(new StringReader(text)).ToArray());

      var changes = new List<Edit.Change>();
      var deletions = new List<int>();
      var insertions = new List<Edit.Insertion>();
      foreach (var block in diff.DiffBlocks) {
        int common = Math.Min(block.DeleteCountA, block.InsertCountB);
        for (int k = 0; k < common; k++)
          changes.Add(new Edit.Change(block.DeleteStartA + k, diff.PiecesNew[block.InsertStartB + k]));
        for (int k = common; k < block.DeleteCountA; k++)
          deletions.Add(block.DeleteStartA + k);
        if (block.InsertCountB > common)
          insertions.Add(new Edit.Insertion(block.DeleteStartA + common,
            diff.PiecesNew.Skip(block.InsertStartB + common).Take(block.InsertCountB - common).ToArray()));
      }

      Directory.CreateDirectory(Path.GetDirectoryName(patchFile));
      // The patch file itself uses StreamWriter's default UTF-8, matching how ExtractEdits opens
      // it, while its text lines came from code page 1251 decoding.
      using (var writer = new StreamWriter(patchFile)) {
        writer.WriteLine("// changes");
        writer.WriteLine(changes.Count);
        foreach (var change in changes) {
          writer.WriteLine(change.LineNumber);
          writer.WriteLine(change.Line);
        }
        writer.WriteLine("// deletions");
        writer.WriteLine(deletions.Count);
        foreach (int lineNum in deletions)
          writer.WriteLine(lineNum);
        writer.WriteLine("// insertions");
        writer.WriteLine(insertions.Count);
        foreach (var insertion in insertions) {
          writer.WriteLine(insertion.LineNumber);
          writer.WriteLine(insertion.Lines.Length);
          foreach (string line in insertion.Lines)
            writer.WriteLine(line);
        }
      }
    }

    /// <summary>
    /// Streams the original from StalkerDB line by line with a zero-based index i. At each index
    /// the insertions go out first, then the replacement, nothing for a deletion, or the original
    /// line when there is no change. After the last line, insertions keyed by the line count are
    /// appended; edits keyed beyond that are never reached.
    /// </summary>
    private void ApplyChanges(StalkerDB stalkerDB, string srcPath, string dstPath, ChangeList changeList)
    {
      using (var original = stalkerDB.OpenRead(srcPath))
      using (var patched = File.Create(dstPath))
      using (var writer = new StreamWriter(patched, System.Text.Encoding.GetEncoding(1251)))
      using (var reader = new StreamReader(original, System.Text.Encoding.GetEncoding(1251))) {
        int i = 0;
        foreach (string line in TextReaderExtension.Lines(reader)) {
          if (changeList.insertions.Contains(i)) {
            var ins = changeList.insertions[i];
            foreach (string str in ins) {
              writer.WriteLine(str);
            }
          }
          if (changeList.changes.Contains(i)) {
            string s = changeList.changes[i].Field1;
            if (null != s) {
              writer.WriteLine(s);
            }
          } else {
            writer.WriteLine(line);
          }
          ++i;
        }
        if (changeList.insertions.Contains(i)) {
          var ins = changeList.insertions[i];
          foreach (string str in ins) {
            writer.WriteLine(str);
          }
        }
      }
    }

    /// <summary>
    /// Reports where two mods would clash: patched files both provide, with the lines both replace
    /// or delete, and files both place directly under their copy folders; overlay folders are not
    /// compared.
    /// </summary>
    public ModConflicts GetConflicts(string mod1Dir, string mod2Dir)
    {
      var patchConflicts = ListPatchConflicts(mod1Dir, mod2Dir);
      
      var copyFiles1 = ListFiles(Path.Combine(mod1Dir, "copy"));
      var copyFiles2 = ListFiles(Path.Combine(mod2Dir, "copy"));

      var copyConflictFiles = copyFiles1.Intersect(copyFiles2).ToList();

      return new ModConflicts(patchConflicts, copyConflictFiles);
    }

    /// <summary>
    /// Set.Add returns a new set, hence the reassignment. A missing directory surfaces as
    /// DirectoryNotFoundException from Directory.GetFiles and yields an empty set.
    /// </summary>
    private Set<string> ListFiles(string dir)
    {
      try {
        var files = new Set<string>();
        ForFiles(dir, file => {
          files = files.Add(file);
        });
        return files;
      } catch (DirectoryNotFoundException) {
        return new Set<string>();
      }
    }

    private void ForFiles(string dir, Action<string> f)
    {
      ProcessDirectory(dir, "", f);
    }

    /// <summary>
    /// Calls f with each file's path relative to the starting folder, a folder's files before its
    /// subfolders, recursing depth first; path starts empty, so top-level files are passed as bare
    /// names.
    /// </summary>
    private static void ProcessDirectory(string dir, string path, Action<string> f)
    {
      var files = Directory.GetFiles(dir);
      foreach (string file in files)
        f(Path.Combine(path, Path.GetFileName(file)));

      var childrenDirs = Directory.GetDirectories(dir);
      foreach (string childDir in childrenDirs)
        ProcessDirectory(childDir, Path.Combine(path, Path.GetFileName(childDir)), f);
    }

    /// <summary>
    /// Deletions come back as changes with a null line, so deleted lines count too; insertions
    /// never conflict.
    /// </summary>
    private Set<int> ListFileConflictLineNumbers(string file)
    {
      var set = new Set<int>();

      foreach (Edit edit in ExtractEdits(file)) {
        var change = edit as Edit.Change;
        if (change != null) {
          set = set.Add(change.LineNumber);
        }
      }

      return set;
    }

    /// <summary>
    /// lineNumbers comes from file1's own changes, so every file1 change is kept and the lookup for
    /// a matching file2 change finds an entry. Each Conflict pairs the line number with file1's
    /// text, then file2's, null for a deletion; prepending then reversing returns them in file2's
    /// order.
    /// </summary>
    private list<Conflict> ListFileConflicts(string file1, string file2, Set<int> lineNumbers)
    {
      var changesTable = new Hashtable<int, string>();
      foreach (Edit edit in ExtractEdits(file1)) {
        var change = edit as Edit.Change;
        if (change != null) {
          int lineNumber = change.LineNumber;
          string line = change.Line;

          if (lineNumbers.Contains(lineNumber))
            changesTable.Add(lineNumber, line);
        }
      }

      list<Conflict> r = list<Conflict>.Nil._N_constant_object;
      foreach (Edit edit in ExtractEdits(file2)) {
        var change = edit as Edit.Change;
        if (change != null) {
          int lineNumber = change.LineNumber;
          string line = change.Line;

          if (lineNumbers.Contains(lineNumber))
            r = new list<Conflict>.Cons(new Conflict(lineNumber, changesTable[lineNumber], line), r);
        }
      }

      return r.Reverse();
    }

    /// <summary>
    /// Checks every relative path present in both mods' patch folders; a file gets an entry even
    /// when its list of conflicting lines is empty.
    /// </summary>
    private list<PatchConflict> ListPatchConflicts(string mod1Dir, string mod2Dir)
    {
      var patch1Dir = Path.Combine(mod1Dir, "patch");
      var patch2Dir = Path.Combine(mod2Dir, "patch");

      list<PatchConflict> lst = list<PatchConflict>.Nil._N_constant_object;
      foreach (string file in ListFiles(patch1Dir).Intersect(ListFiles(patch2Dir))) {
        var file1 = Path.Combine(patch1Dir, file);
        var file2 = Path.Combine(patch2Dir, file);
        var fileLineNumbers = ListFileConflictLineNumbers(file1);

        lst = new list<PatchConflict>.Cons(new PatchConflict(file, ListFileConflicts(file1, file2, fileLineNumbers)), lst);
      }
      return lst;
    }
  }
}
