/*
 * Runs Scripter end to end under xUnit. Templates mixing text, code and expressions are run and
 * their Output compared, includes are expanded from disk, from the RequestScript event and from
 * the application folder, code is compiled once and then executed with parameters, bad input is
 * checked for EasyScriptException, and the ScriptEditor dialog is driven by a simulated click.
 * Each test builds its own Scripter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EasyScript;
using Xunit;

namespace EasyScript.Tests
{
  public class ScripterTests
  {
    public ScripterTests()
    {
      // As the nag dialog's Trial button does, so that no dialog waits for a click.
      RegLicenseProvider.Nagged = true;
    }

    [Fact]
    public void TemplateWritesTextCodeExpressionsAndLoop()
    {
      Scripter s = new Scripter();
      // With items 2 and 3, the loop sums total to 5 and writes one "- item" line per element.
      string template = "Dear <%= name %>,\n<% total = 0; foreach (item in items) { total = total + item; %>- <%= item %>\n<% } %>Total: <%= total %>";
      List<Parameter> parameters = new List<Parameter>
      {
        new Parameter("name", "Ann"),
        new Parameter("items", new List<int> { 2, 3 })
      };

      s.RunScript(template, parameters);

      // A line break right after %> in mid-line is written as \r\n.
      Assert.Equal("Dear Ann,\n- 2\r\n- 3\r\nTotal: 5", s.Output);
    }

    [Fact]
    public void PrepareScriptExpandsIncludesFromFileAndEvent()
    {
      // A fresh folder named by a Guid keeps parallel or repeated runs from reading each other's
      // include files.
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
      File.WriteAllText(Path.Combine(dir, "part.inc"), "Host.Write(\"from file\");");
      Scripter s = new Scripter();
      s.BasePath = dir;
      // The handler returns null for every name but virtual.inc, and part.inc is then read from
      // BasePath.
      s.RequestScript += name => name == "virtual.inc" ? "Host.Write(\"from event\");" : null;

      // The last include ends the template, with no line break after it.
      string template = "<%= 1 %>\n<%#include \"part.inc\"%>\nB\n<%#include \"virtual.inc\"%>";
      string script = s.PrepareScript(template);

      Assert.Contains("Host.Write(\"from file\");", script);
      Assert.Contains("Host.Write(\"from event\");", script);
      s.RunScript(template);
      // The output shows that the line breaks around the include lines are dropped, while the one
      // after B is kept.
      Assert.Equal("1from fileB\nfrom event", s.Output);

      // An include on the last line may be followed by a line break, and a file may be included
      // more than once in turn; a file that includes itself is refused.
      script = s.PrepareScript("<%#include \"part.inc\"%>\n<%#include \"part.inc\"%>\n");
      // Splitting on the marker gives one more piece than there are matches, so this counts two
      // expansions.
      Assert.Equal(2, script.Split(new[] { "from file" }, StringSplitOptions.None).Length - 1);
      File.WriteAllText(Path.Combine(dir, "self.inc"), "Host.Write(1);\n#include \"self.inc\"\n");
      Assert.Contains("Recursive", Assert.Throws<EasyScriptException>(() => s.PrepareScript("<%#include \"self.inc\"%>")).Message);
    }

    [Fact]
    public void IncludeWithoutBasePathIsReadBesideEasyScript()
    {
      // The file is deleted in finally, so a failed assertion leaves no stray include for later
      // runs.
      string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "beside.inc");
      File.WriteAllText(file, "Host.Write(\"beside\");");
      try
      {
        Assert.Contains("Host.Write(\"beside\");", new Scripter().PrepareScript("<%#include \"beside.inc\"%>"));
      }
      finally
      {
        File.Delete(file);
      }
    }

    [Fact]
    public void CompiledScriptExecutesWithParameters()
    {
      Scripter s = new Scripter();
      object compiled = s.CompileScript("Host.Write(a + b); return a * b;");

      object rv = s.Execute(compiled, new List<Parameter> { new Parameter("a", 6), new Parameter("b", 7) });

      // 6 * 7 comes back as the script's return value, and Host.Write(6 + 7) gives the text "13".
      Assert.Equal(42, rv);
      Assert.Equal("13", s.Output);
    }

    [Fact]
    public void BadInputGivesEasyScriptException()
    {
      Scripter s = new Scripter();

      // An empty template, a missing file, an unknown directive and an unknown Host member each
      // fail with EasyScriptException.
      Assert.Throws<EasyScriptException>(() => s.RunScript(""));
      Assert.Throws<EasyScriptException>(() => s.RunScriptFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt")));
      Exception ex = Assert.Throws<EasyScriptException>(() => s.PrepareScript("<%#define \"x\"%>\nrest"));
      Assert.Contains("define", ex.Message);
      ex = Assert.Throws<EasyScriptException>(() => s.RunScript("<% Host.Nothing(); %>"));
      Assert.Contains("Line 1", ex.Message);
    }

    [Fact]
    public void EditorRunFillsRetValAndOutput()
    {
      Scripter s = new Scripter();
      using (ScriptEditor dlg = new ScriptEditor(s, null, "<%= x * 2 %><% return x; %>", new List<Parameter> { new Parameter("x", 21) }))
      {
        // Show makes the button visible, and PerformClick only raises Click on a selectable
        // button.
        dlg.Show();
        ((Button)dlg.Controls["BtnRun"]).PerformClick();

        Assert.Equal(21, dlg.RetVal);
        // The expression doubles x = 21, while return x sets RetVal.
        Assert.Equal("42", dlg.Controls["TxtOutput"].Text);
        dlg.Close();
      }
    }
  }
}
