/*
 * Has the callback write a sibling temp file, so "a.xml" is written as "a.xml (temp)", then moves
 * that file onto the target path. Any exception is returned as Some, and success returns None.
 */
using System;
using System.IO;
using Nemerle.Builtins;
using Nemerle.Core;

namespace Stalker_Mod_Manager
{
  internal static class SafeSaver
  {
    public static option<Exception> Save(string path, FunctionVoid<string> f)
    {
      option<Exception> e = option<Exception>.None._N_constant_object;
      try
      {
        string tempFile = path + " (temp)";
        f.apply_void(tempFile);
        try
        {
          // Clears the target first because File.Move fails when the destination exists; a failed
          // delete is ignored here.
          File.Delete(path);
        }
        catch (Exception)
        {
        }
        File.Move(tempFile, path);
        File.Delete(tempFile);
      }
      catch (Exception ex)
      {
        e = new option<Exception>.Some(ex);
      }
      return e;
    }
  }
}
