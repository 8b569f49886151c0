namespace BibleReader
{
#pragma warning disable 1591

using System;
using System.Windows;

using System.Reflection;
using BibleReader.Windows;

public class App : Application, System.Windows.Markup.IComponentConnector
{
    private static string _version;
    internal static DocumentModel.DocumentInfo SharedState;
    private bool _contentLoaded;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [STAThread]
    public static void Main()
    {
        App v = new App();
        v.Start();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Start()
    {
        try
        {
            if (CompareValues(Resources2.StringTable.Hm6EIAljY9(1878), Resources2.StringTable.Hm6EIAljY9(1934)))
            {
                SetEnabledState(Launch, IsTrialExpired(Resources2.StringTable.Hm6EIAljY9(1878), Resources2.StringTable.Hm6EIAljY9(1934), Resources2.StringTable.Hm6EIAljY9(1960)));
            }
            else
            {
                HasSetting(Resources2.StringTable.Hm6EIAljY9(2028));
            }
            this.InitializeComponent();
            RunApplication(this);
        }
        catch (Exception ex)
        {
            ShowMessage(GetExceptionMessage(ex), null, MessageBoxButton.OK, MessageBoxImage.Hand);
            TrialDlg loDlg = new TrialDlg(Resources2.StringTable.Hm6EIAljY9(2104), Resources2.StringTable.Hm6EIAljY9(1878), (string)GetVersion(), Resources2.StringTable.Hm6EIAljY9(1934), Resources2.StringTable.Hm6EIAljY9(1960));
            SetOwner(loDlg, MainFrm.Instance);
            loDlg.ShowDialog();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void RunOrShowTrial()
    {
        TrialDlg loDlg;
        if (HasSetting(Resources2.StringTable.Hm6EIAljY9(2028)))
        {
            RunApplication(this);
            return;
        }
        loDlg = new TrialDlg(Resources2.StringTable.Hm6EIAljY9(2104), Resources2.StringTable.Hm6EIAljY9(1878), (string)GetVersion(), Resources2.StringTable.Hm6EIAljY9(1934), Resources2.StringTable.Hm6EIAljY9(1960));
        SetOwner(loDlg, MainFrm.Instance);
        loDlg.ShowDialog();
    }

    internal static string Version
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        get
        {
            Assembly loAssembly;
            AssemblyName loAssemblyName;
            if (IsEmptyString(_version))
            {
                loAssembly = ((Assembly)GetThisAssembly());
                loAssemblyName = ((AssemblyName)GetAssemblyName(loAssembly));
                _version = GetAssemblyVersion(loAssemblyName).ToString();
            }
            return _version;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
        System.Uri loResourceLocator;
        SetStartupUri(this, new System.Uri(Resources2.StringTable.Hm6EIAljY9(2160), System.UriKind.Relative));
        if (this._contentLoaded)
        {
            return;
        }
        this._contentLoaded = (true);
        loResourceLocator = new System.Uri(Resources2.StringTable.Hm6EIAljY9(2204), System.UriKind.Relative);
        LoadXamlComponent(this, loResourceLocator);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [System.Diagnostics.DebuggerNonUserCode()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        this._contentLoaded = true;
    }

    internal static LaunchState Launch = new LaunchState();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool CompareValues(object first, object second)
    {
        return (TrialStorage.TrialTracker.AppDataFileExists(first, second));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool IsTrialExpired(object first, object second, object third)
    {
        return (TrialStorage.TrialTracker.VerifyLicense(first, second, third));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetEnabledState(object state, bool enabled)
    {
        ((LaunchState)state).SetEnabled(enabled);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool HasSetting(object key)
    {
        return (TrialStorage.TrialTracker.IsTrialActive(key));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static int RunApplication(object application)
    {
        return (((Application)application).Run());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetExceptionMessage(object exception)
    {
        return (((Exception)exception).Message);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static MessageBoxResult ShowMessage(object text, object caption, MessageBoxButton button, MessageBoxImage icon)
    {
        return (System.Windows.MessageBox.Show((string)text, (string)caption, button, icon));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetVersion()
    {
        return (Version);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetOwner(object window, object owner)
    {
        ((System.Windows.Window)window).Owner = (System.Windows.Window)owner;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static bool IsEmptyString(object value)
    {
        return (string.IsNullOrEmpty((string)value));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetThisAssembly()
    {
        return (System.Reflection.Assembly.GetExecutingAssembly());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetAssemblyName(object assembly)
    {
        return (((Assembly)assembly).GetName());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetAssemblyVersion(object assemblyName)
    {
        return (((AssemblyName)assemblyName).Version);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void SetStartupUri(object application, object uri)
    {
        ((Application)application).StartupUri = (System.Uri)uri;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void LoadXamlComponent(object component, object uri)
    {
        System.Windows.Application.LoadComponent(component, (System.Uri)uri);
    }

    internal class LaunchState
    {
        internal bool LaunchFlag;
        internal System.DateTime StartTime = System.DateTime.MinValue;
        private bool _enabled;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool GetEnabled()
        {
            return this._enabled;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetEnabled(bool enabled)
        {
            this._enabled = enabled;
        }
    }
#pragma warning restore 1591
}
}
