/*
 * Runs small inline templates through a Scripter and checks what the Host object exposed to them
 * writes. Two tests work outside templates: one checks that dropped hosts with open log files
 * survive finalization, and one checks that AcceleratorKey compares and hashes by its key value.
 * Run sets BasePath before RunScript, because MapPath resolves relative paths against it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EasyScript;
using Utils;
using Xunit;

namespace EasyScript.Tests
{
  public class HostTests
  {
    public HostTests()
    {
      // As the nag dialog's Trial button does, so that no dialog waits for a click.
      RegLicenseProvider.Nagged = true;
    }

    private static string Run(string template, string basePath = "")
    {
      Scripter s = new Scripter();
      s.BasePath = basePath;
      s.RunScript(template);
      return s.Output;
    }

    [Fact]
    public void MapPathResolvesRelativeAndRootedForms()
    {
      string output = Run("<%= Host.MapPath(\"../x.inc\") %>|<%= Host.MapPath(\"./x.inc\") %>|<%= Host.MapPath(\"../../x.inc\") %>|"
        + "<%= Host.MapPath(\"x.inc\") %>|<%= Host.MapPath(\"./.x.inc\") %>|<%= Host.MapPath(\"/x.inc\") %>|<%= Host.MapPath(\"d:/y.inc\") %>|<%= Host.MapPath(\"//srv/y.inc\") %>", "c:/a/b");

      // Against the base c:/a/b, "../x.inc" climbs one folder to c:/a/x.inc and "../../x.inc" two
      // folders to c:/x.inc. A leading "/" is kept under the base rather than the drive root, and
      // a drive or "//" path is returned unchanged.
      Assert.Equal("c:/a/x.inc|c:/a/b/x.inc|c:/x.inc|c:/a/b/x.inc|c:/a/b/.x.inc|c:/a/b/x.inc|d:/y.inc|//srv/y.inc", output);
    }

    [Fact]
    public void XmlEscapeAndWriteElementValue()
    {
      string output = Run("<% Host.Write(Host.XmlEscape(\"a<b & 'c'\")); Host.WriteElementValue(\"n\", \"v\"); Host.WriteElementValue(\"e\", \"\"); Host.WriteElementValue(\"z\", null); %>");

      // An empty string and null both give a self-closing element.
      Assert.Equal("a&lt;b &amp; &apos;c&apos;<n>v</n><e /><z />", output);
    }

    [Fact]
    public void ResetClearsOutput()
    {
      Assert.Equal("after", Run("<% Host.Write(\"before\"); Host.Reset(); Host.Write(\"after\"); %>"));
    }

    [Fact]
    public void FinalizerLeavesAnOpenLogFileAlone()
    {
      // Hosts dropped with their log still open: the writer's file stream can be finalized first,
      // and closing the writer then throws on the finalizer thread, which ends the process.
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
      OpenLogsAndDrop(dir);
      GC.Collect();
      GC.WaitForPendingFinalizers();
      Directory.Delete(dir, true);
    }

    /// <summary>
    /// NoInlining keeps the hosts in their own frame, so they are unreachable when the caller runs
    /// GC.Collect and their finalizers actually run.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void OpenLogsAndDrop(string dir)
    {
      for (int i = 0; i < 20; i++)
      {
        Host host = new Host(null, "", "");
        Assert.True(host.OpenLogFile(Path.Combine(dir, i + ".log"), false));
        host.Log("entry");
      }
    }

    [Fact]
    public void AcceleratorKeyWorksAsDictionaryKey()
    {
      Dictionary<AcceleratorKey, string> keys = new Dictionary<AcceleratorKey, string>();
      keys[new AcceleratorKey(Keys.Control | Keys.S)] = "save";

      Assert.Equal("save", keys[new AcceleratorKey(Keys.Control | Keys.S)]);
      // Control+S and plain S must be different keys.
      Assert.False(keys.ContainsKey(new AcceleratorKey(Keys.S)));
    }
  }
}
