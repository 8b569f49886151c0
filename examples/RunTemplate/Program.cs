using System;
using System.Collections.Generic;
using System.IO;
using EasyScript;

namespace RunTemplate
{
  /// <summary>
  /// Runs an EasyScript template file with name=value parameters and prints what it wrote, or
  /// with --edit opens the script editor on the file.
  /// </summary>
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      List<string> rest = new List<string>(args);
      bool bEdit = rest.Remove("--edit");
      if (rest.Count == 0)
      {
        Console.Error.WriteLine("Usage: RunTemplate.exe [--edit] <template file> [name=value ...]");
        return 2;
      }

      List<Parameter> parameters = new List<Parameter>();
      foreach (string arg in rest.GetRange(1, rest.Count - 1))
      {
        int iEquals = arg.IndexOf('=');
        if (iEquals < 1)
        {
          Console.Error.WriteLine("Parameters are written name=value: " + arg);
          return 2;
        }
        parameters.Add(new Parameter(arg.Substring(0, iEquals), arg.Substring(iEquals + 1)));
      }

      using (Scripter scripter = new Scripter())
      {
        // #include paths are taken relative to the template's folder.
        scripter.BasePath = Path.GetDirectoryName(Path.GetFullPath(rest[0]));
        try
        {
          if (bEdit)
          {
            scripter.RunScriptFileEditor(rest[0], parameters);
          }
          else
          {
            scripter.RunScriptFile(rest[0], parameters);
            Console.Write(scripter.Output);
          }
        }
        catch (EasyScriptException ex)
        {
          Console.Error.WriteLine(ex.Message);
          return 1;
        }
      }
      return 0;
    }
  }
}
