/*
 * Runs scripts on the ScriptNET engine as a licensed component. Script text is passed through
 * ScriptGen.GenScript together with a shared output map, then compiled, then executed with a new
 * Host and the caller's parameters placed in the script context. ScriptGen's requests for other
 * scripts are relayed to the RequestScript event. The Run methods chain Prepare, Compile and
 * Execute and clear the output map afterwards. The editor methods hand this component to a
 * ScriptEditor dialog, which can raise Save and Open through the internal fire methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using ScriptNET;
using ScriptNET.Runtime;

namespace EasyScript
{
  [Guid("21D550DE-F2A7-4AB2-A4DD-65A82BAA2781")]
  [LicenseProvider(typeof(RegLicenseProvider))]
  public class Scripter : System.ComponentModel.Component
  {
    public delegate string RequestScriptEventHandler(string sScriptName);
    public delegate void   SaveEventHandler(ref string sScriptName, string sScriptText);
    public delegate void   OpenEventHandler(ref string sScriptName, ref string sScriptText);

    #region DLL imports

    /// <summary>
    /// Gets the window that has the keyboard focus
    /// </summary>
    [DllImport("user32.dll")]
    static extern IntPtr GetFocus();

    #endregion

    #region static data members

    const string strNoScript = "Script cannot empty";

    /// <summary>
    /// Runs once before the first Scripter is created or used, so the ScriptNET runtime is
    /// initialized before any Compile or Execute call.
    /// </summary>
    static Scripter()
    {
      ScriptNET.Runtime.RuntimeHost.Initialize();
    }

    #endregion

    #region data members

    private bool bDisposed;
    private bool bStartInScript;

    private string strBasePath = "";
    private ScriptGen scriptGen;

    /// <summary>
    /// Passed to ScriptGen by genScript and exposed to scripts as the "out" item by Execute;
    /// PrepareScript and RunScript clear it so entries do not carry over between runs.
    /// </summary>
    private Dictionary<int, string> theOutputList = new Dictionary<int, string>();
            
    /// <summary>
    /// Replaced on every Execute call; Output reads from the most recent host and returns null
    /// before the first run.
    /// </summary>
    private Host scriptHost;
    
    private System.ComponentModel.License license;
    
    #endregion

    #region methods - public instance

		/// <summary>
		/// Routes ScriptGen's script requests to this component's RequestScript event, then
		/// validates the license; LicenseManager.Validate calls RegLicenseProvider.GetLicense
		/// through the LicenseProvider attribute.
		/// </summary>
		public Scripter()
		{
			try
			{
        scriptGen = new ScriptGen();
        scriptGen.RequestScript += new ScriptGen.RequestScriptEventHandler(RequestScriptCallback);
        license = LicenseManager.Validate(typeof(Scripter), this);
			}
			catch(Exception ex)
			{
			}
		}

    /// <summary>
    /// The bDisposed guard makes a second call do nothing; the license is disposed only when
    /// disposing is true.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      if(disposing && license != null)
      {
        license.Dispose();
        license = null;
      }

      scriptGen = null;

      base.Dispose(disposing);
      bDisposed = true;
    }
    
    #endregion

    #region properties - public

    public string BasePath
    {
      get
      {
        return strBasePath;
      }
      set
      {
        strBasePath = value;
      }
    }

    public string Output
    {
      get
      {
        if ( scriptHost == null )
          return null;
        else
          return scriptHost.Output;
      }
    }

    public bool StartInScript
    {
      get
      {
        return bStartInScript;
      }
      set
      {
        bStartInScript = value;
      }
    }
    #endregion

    #region events - public

    [Description("Fires when a running script requests another script with a #include statement.")]
    public event RequestScriptEventHandler RequestScript;

    [Description("Fires when the Save button on the ScriptTestDlg is clicked. Save the script text wherever you will retrieve it from when its time to run it (e.g. file, database)")]
    public event SaveEventHandler Save;

    [Description("Fires when the Open button on the ScriptTestDlg is clicked. This gives you an opportunity to display a selection UI for the user to choose a script to open.")]
    public event OpenEventHandler Open;

    #endregion

    #region methods - internal

    /// <summary>
    /// Returns whether any handler was attached, so the caller can tell an unhandled save from a
    /// handled one; a handler may rename the script through sName.
    /// </summary>
    internal bool fireSaveEvent ( ref string sName, string sScript )
    {
      bool bHadHandler = false;
      if ( Save != null )
      {
        bHadHandler = true;
        Save( ref sName, sScript );
      }
      return bHadHandler;
    }

    /// <summary>
    /// Name and text are passed by reference so a handler can supply the chosen script; with no
    /// subscriber both stay unchanged and false is returned.
    /// </summary>
    internal bool fireOpenEvent ( ref string sName, ref string sScript)
    {
      bool bHadHandler = false;
      if ( Open != null )
      {
        bHadHandler = true;
        Open( ref sName, ref sScript );
      }
      return bHadHandler;
    }

    #endregion

    #region methods - private instance

    /// <summary>
    /// Returns null when no RequestScript handler is attached.
    /// </summary>
    private string RequestScriptCallback(string sScriptName)
    {
      string sScript = null;
      if (RequestScript != null)
      {
        sScript = RequestScript(sScriptName);
      }
      return sScript;
    }

    #endregion

    #region methods - public instance
    
    /// <summary>
    /// Clears the output map before generating, so a prepared script starts with no leftover
    /// entries; null or empty text becomes an EasyScriptException carrying the no-script message.
    /// </summary>
    public string PrepareScript(string sScriptText)
    {
      try
      {
        theOutputList.Clear();
        if (string.IsNullOrEmpty(sScriptText))
          throw new Exception(strNoScript);
        return genScript(sScriptText);
      }
      catch ( Exception ex )
      {
        throw new EasyScriptException(ex);
      }
    }

    /// <summary>
    /// StreamReader detects the encoding from a byte order mark; read and empty-text failures are
    /// wrapped here, and PrepareScript wraps its own failures outside this try.
    /// </summary>
    public string PrepareScriptFile(string sScriptFileName)
    {
      string sScriptText = null;
      try
      {
        using (StreamReader sr = new StreamReader(sScriptFileName, true))
        {
          sScriptText = sr.ReadToEnd();
        }
        if (string.IsNullOrEmpty(sScriptText))
          throw new Exception(strNoScript);
      }
      catch (Exception ex)
      {
        throw new EasyScriptException(ex);
      }
      return PrepareScript(sScriptText);
    }

    /// <summary>
    /// Compiles the text as given, without ScriptGen; RunScript calls PrepareScript first and
    /// compiles the result.
    /// </summary>
    public object CompileScript(string sScriptText)
    {
      try
      {
        if (string.IsNullOrEmpty(sScriptText))
          throw new Exception(strNoScript);
        return ScriptNET.Script.Compile(sScriptText);
      }
      catch ( Exception ex )
      {
        throw new EasyScriptException(ex);
      }
    }

    public object CompileScriptFile(string sScriptFileName)
    {
      string sScriptText = null;
      try
      {
        using (StreamReader sr = new StreamReader(sScriptFileName, true))
        {
          sScriptText = sr.ReadToEnd();
        }
        if ( string.IsNullOrEmpty( sScriptText ) )
          throw new Exception( strNoScript);
      }
      catch ( Exception ex )
      {
        throw new EasyScriptException(ex);
      }
      return CompileScript( sScriptText );
    }

    public object Execute(object compiledScript)
    {
      return Execute(compiledScript, null, null);
    }

    public object Execute(object compiledScript, IList<Parameter> parameters )
    {
      return Execute ( compiledScript, parameters, null);
    }

    /// <summary>
    /// Creates a new Host for each run, then sets Host, the output map under "out" and each
    /// parameter by its Name in the script context before executing. PostRun sits in the finally
    /// block, so it is called whether the script returns or throws.
    /// </summary>
    public object Execute ( object compiledScript, IList<Parameter> parameters, string name )
    {
      object rv = null;
      try
      {
        scriptHost = new Host(scriptGen, BasePath, name);
        scriptHost.SetParams ( parameters );
        Script script = compiledScript as Script;
        script.Context.SetItem("Host", scriptHost);
        script.Context.SetItem("out", theOutputList);
        if ( parameters != null )
        {
          foreach ( Parameter p in parameters )
          {
            script.Context.SetItem ( p.Name, p.Value );
          }
        }
        rv = script.Execute();
      }
      catch ( Exception ex )
      {
        throw new EasyScriptException(ex);
      }
      finally
      {
        scriptHost.PostRun();
      }
      return rv;
    }

    public object RunScript(string sScriptText)
    {
      return RunScript(sScriptText, null, null);
    }

    public object RunScript ( string sScriptText, IList<Parameter> parameters )
    {
      return RunScript( sScriptText, parameters, null);
    }

    /// <summary>
    /// The finally block clears the output map whether the run returns or throws; the name goes to
    /// the Host, and RunScriptFile passes the file path as that name.
    /// </summary>
    public object RunScript(string sScriptText, IList<Parameter> parameters, string name)
    {
      object rv;
      try
      {
        string sScript = PrepareScript( sScriptText );
        rv = Execute(CompileScript(sScript), parameters, name );
      }
      finally
      {
        theOutputList.Clear();
      }
      return rv;
    }

    public object RunScriptFile(string sScriptFileName)
    {
      return RunScriptFile ( sScriptFileName, null );
    }

    public object RunScriptFile ( string sScriptFileName, IList<Parameter> parameters)
    {
      string sScriptText = null;
      try
      {
        using (StreamReader sr = new StreamReader(sScriptFileName, true))
        {
          sScriptText = sr.ReadToEnd();
        }
      }
      catch ( Exception ex )
      {
        throw new EasyScriptException(ex);
      }
      return RunScript(sScriptText, parameters, sScriptFileName);
    }

    /// <summary>
    /// Blocks until the editor closes and returns whatever the dialog left in RetVal.
    /// </summary>
    public object RunScriptEditor(string sScriptName, string sScriptText, IList<Parameter> parameters)
    {
      ScriptEditor dlg = new ScriptEditor(this, sScriptName, sScriptText, parameters);
      dlg.ShowDialog();
      return dlg.RetVal;
    }

    /// <summary>
    /// A missing file is not an error: the editor opens under the given name with null text.
    /// </summary>
    public object RunScriptFileEditor(string sScriptFileName, IList<Parameter> parameters)
    {
      string sScriptText = null;
      if ( File.Exists( sScriptFileName ) )
      {
        try
        {
          using (StreamReader sr = new StreamReader(sScriptFileName, true))
          {
            sScriptText = sr.ReadToEnd();
          }
        }
        catch ( Exception ex )
        {
          throw new EasyScriptException(ex);
        }
      }
      return RunScriptEditor( sScriptFileName, sScriptText, parameters);
    }

    #endregion

    #region methods - internal

    /// <summary>
    /// Hands ScriptGen the base path, the start-in-script flag, the shared output map and a fixed
    /// GUID string; any failure is wrapped as EasyScriptException.
    /// </summary>
    internal string genScript(string sScript)
    {
      try
      {
				return scriptGen.GenScript(strBasePath, sScript, bStartInScript, theOutputList, new Guid("3126B078-5F0A-47D1-B1DD-81989668F3D0").ToString());
			}
			catch ( Exception ex )
			{
        throw new EasyScriptException(ex);
      }
    }

    #endregion
  }

  /// <summary>
  /// Name-value pair that Execute places into the script context, so a script can refer to the
  /// value by Name.
  /// </summary>
  public class Parameter
  {
    private string sName;
    private object oParam;

    public Parameter ( string name, object param )
    {
      sName = name;
      oParam = param;
    }

    public string Name
    {
      get
      {
        return sName;
      }
      set
      {
        sName = value;
      }
    }

    public object Value
    {
      get
      {
        return oParam;
      }
      set
      {
        oParam = value;
      }
    }
  }

  [Serializable]
  public class EasyScriptException : Exception
  {
    /// <summary>
    /// Chosen only when the argument's static type is ScriptException; the catch blocks in Scripter
    /// pass a plain Exception and use the next overload. The ScriptException itself is not kept,
    /// only its message and inner exception.
    /// </summary>
    internal EasyScriptException(ScriptException ex)
      : base(ex.Message, ex.InnerException)
    {
    }

    /// <summary>
    /// Keeps the message; the inner exception is the original's inner exception, or the original
    /// itself when it has none, so the cause is never lost.
    /// </summary>
    internal EasyScriptException(Exception ex)
      : base(ex.Message, ex.InnerException ?? ex)
    {
    }

    internal EasyScriptException(string sErr)
      : base(sErr)
    {
    }
  }
}
