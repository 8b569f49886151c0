// Stand-in for the ScriptNET engine's runtime, which no package registry here serves. See Script.cs.
using System.Collections.Generic;

namespace ScriptNET.Runtime
{
  public static class RuntimeHost
  {
    /// <summary>
    /// The stand-in has no configuration or assemblies to load, so there is nothing to prepare.
    /// </summary>
    public static void Initialize()
    {
    }
  }

  /// <summary>
  /// The names a script can read and assign. Assigning to a new name adds it.
  /// </summary>
  public class ScriptContext
  {
    private readonly Dictionary<string, object> mItems = new Dictionary<string, object>();

    /// <summary>
    /// Set by a return statement, so enclosing blocks and loops stop.
    /// </summary>
    internal bool Returning;

    public void SetItem(string name, object value)
    {
      mItems[name] = value;
    }

    internal object GetItem(string name, int line)
    {
      object value;
      if (!mItems.TryGetValue(name, out value))
        throw ScriptException.At(line, "Unknown name '" + name + "'");
      return value;
    }
  }
}
