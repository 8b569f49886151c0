using System.Collections.Generic;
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
        + "<%= Host.MapPath(\"x.inc\") %>|<%= Host.MapPath(\"/x.inc\") %>|<%= Host.MapPath(\"d:/y.inc\") %>|<%= Host.MapPath(\"//srv/y.inc\") %>", "c:/a/b");

      Assert.Equal("c:/a/x.inc|c:/a/b/x.inc|c:/x.inc|c:/a/b/x.inc|c:/a/b/x.inc|d:/y.inc|//srv/y.inc", output);
    }

    [Fact]
    public void XmlEscapeAndWriteElementValue()
    {
      string output = Run("<% Host.Write(Host.XmlEscape(\"a<b & 'c'\")); Host.WriteElementValue(\"n\", \"v\"); Host.WriteElementValue(\"e\", \"\"); Host.WriteElementValue(\"z\", null); %>");

      Assert.Equal("a&lt;b &amp; &apos;c&apos;<n>v</n><e /><z />", output);
    }

    [Fact]
    public void ResetClearsOutput()
    {
      Assert.Equal("after", Run("<% Host.Write(\"before\"); Host.Reset(); Host.Write(\"after\"); %>"));
    }

    [Fact]
    public void AcceleratorKeyWorksAsDictionaryKey()
    {
      Dictionary<AcceleratorKey, string> keys = new Dictionary<AcceleratorKey, string>();
      keys[new AcceleratorKey(Keys.Control | Keys.S)] = "save";

      Assert.Equal("save", keys[new AcceleratorKey(Keys.Control | Keys.S)]);
      Assert.False(keys.ContainsKey(new AcceleratorKey(Keys.S)));
    }
  }
}
