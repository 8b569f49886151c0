// Stand-in for the ScriptNET engine, which no package registry here serves. It holds only what
// EasyScript's Scripter calls: Script.Compile, Script.Context.SetItem, Script.Execute and
// ScriptException. The language it runs is the part that EasyScript templates use; see Parser.cs.
using System;
using ScriptNET.Runtime;

namespace ScriptNET
{
  /// <summary>
  /// A parsed script. Execute runs it against its Context and returns the value of the last
  /// statement run, or the value given to return.
  /// </summary>
  public class Script
  {
    private readonly Func<ScriptContext, object> mBody;
    private readonly ScriptContext mContext = new ScriptContext();

    private Script(Func<ScriptContext, object> body)
    {
      mBody = body;
    }

    public ScriptContext Context
    {
      get { return mContext; }
    }

    /// <summary>
    /// Throws ScriptException, naming the line, on a syntax error.
    /// </summary>
    public static Script Compile(string code)
    {
      return new Script(new Parser(code).ParseProgram());
    }

    public object Execute()
    {
      mContext.Returning = false;
      return mBody(mContext);
    }
  }

  [Serializable]
  public class ScriptException : Exception
  {
    public ScriptException(string message)
      : base(message)
    {
    }

    public ScriptException(string message, Exception inner)
      : base(message, inner)
    {
    }

    internal static ScriptException At(int line, string message)
    {
      return new ScriptException(string.Format("Line {0}: {1}", line, message));
    }
  }
}
