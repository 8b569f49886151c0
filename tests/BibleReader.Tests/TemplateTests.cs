/*
 * Renders two of the program's script templates against record tables built by hand, and checks
 * the FlowDocument XAML they emit. Render reads a template from the compiled WPF resources of the
 * assembly that holds TrialTracker. It runs the template through a Scripter with the given
 * parameters, parses Output as XML and asserts that the root is a FlowDocument, so every test also
 * fails on output that is not well formed. The verses test reads its rows from database files
 * under the test output directory, while the search test builds its rows in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
using EasyScript;
using FileDbNs;
using TrialStorage;
using Xunit;
using Record = FileDbNs.Record;

namespace BibleReader.Tests
{
  public class TemplateTests
  {
    /// <summary>
    /// Every element and attribute lookup below must be qualified with this namespace, because
    /// Render asserts the root is in it; a bare name such as "Paragraph" would match nothing.
    /// </summary>
    private static readonly XNamespace P = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

    public TemplateTests()
    {
      // As the nag dialog's Trial button does, so that no dialog waits for a click.
      RegLicenseProvider.Nagged = true;
    }

    /// <summary>
    /// Runs a template from BibleReader's WPF resources, as MainFrm.ReadResourceText reads it,
    /// and parses its output.
    /// </summary>
    private static XDocument Render(string resourceName, List<Parameter> parameters)
    {
      // WPF stores an assembly's compiled resources under the name "<assembly>.g", with
      // lower-cased keys, which is why the resource name is lower-cased below.
      ResourceManager resources = new ResourceManager("BibleReader.g", typeof(TrialTracker).Assembly);
      string template;
      // A missing resource makes GetStream return null, and the StreamReader constructor then
      // throws ArgumentNullException.
      using (StreamReader reader = new StreamReader(resources.GetStream(resourceName.ToLowerInvariant())))
      {
        template = reader.ReadToEnd();
      }
      Scripter s = new Scripter();
      s.RunScript(template, parameters);
      XDocument doc = XDocument.Parse(s.Output);
      Assert.Equal(P + "FlowDocument", doc.Root.Name);
      return doc;
    }

    [Fact]
    public void VersesTemplateRendersVersesFromTheDatabases()
    {
      // As RunVerseExport does: the links that match the filter, their books, joined into records.
      string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Databases");
      FileDb kjv = new FileDb(), app = new FileDb();
      kjv.Open(Path.Combine(dir, "KJV.fdb"), true, FolderLocEnum.Default);
      app.Open(Path.Combine(dir, "App.fdb"), true, FolderLocEnum.Default);
      // Keeps the App.fdb rows whose Link is 43 and whose Chapter is 3 or whose Verse is 1; the
      // expected paragraph count below depends on what the database holds.
      Table links = app.SelectRecords(FilterExpressionGroup.Parse("Link=43 AND (Chapter=3 OR Verse=1)"));
      // Builds an IN filter on BookID from the Link values of the selected rows, so only the books
      // they refer to are read from KJV.fdb.
      Table books = kjv.SelectRecords(FilterExpression.CreateInExpressionFromTable("BookID", links, "Link"));
      Fields fields = new Fields(5);
      fields.Add(new Field("Link", DataTypeEnum.Int32, 0));
      fields.Add(new Field("Name", DataTypeEnum.String, 1));
      fields.Add(new Field("Chapter", DataTypeEnum.Int32, 2));
      fields.Add(new Field("Verse", DataTypeEnum.Int32, 3));
      fields.Add(new Field("Text", DataTypeEnum.String, 4));
      Records verses = new Records(links.Count);
      // An inner join on boxed values: a link row with no book whose BookID equals its Link gives
      // no record.
      foreach (var v in links.Join(books, o => o["Link"], i => i["BookID"], (o, i) => new { Link = o, Book = i }))
      {
        // The record starts empty and is filled by field name; these names are the ones the
        // template reads from ChildTable.
        Record rec = new Record(fields, (object[])null);
        rec["Chapter"] = v.Link["Chapter"];
        rec["Verse"] = v.Link["Verse"];
        rec["Link"] = v.Book["BookID"];
        rec["Name"] = v.Book["Name"];
        rec["Text"] = v.Link["Text"];
        verses.Add(rec);
      }

      // Chapter 3 and Verse 16 mark the current verse: only the 3:16 paragraph is expected to get
      // the LightYellow background.
      XDocument doc = Render("Scripts/Verses.txt", new List<Parameter> { new Parameter("ChildTable", verses), new Parameter("Chapter", 3), new Parameter("Verse", 16) });

      List<XElement> paragraphs = doc.Root.Elements(P + "Paragraph").ToList();
      Assert.Equal(new[] { "John 1:1", "John 3:16" }, paragraphs.Select(p => p.Element(P + "Bold").Value));
      Assert.StartsWith("For God so loved the world", paragraphs[1].Element(P + "Run").Value);
      // Casting an absent attribute to string gives null, so the first entry means the 1:1
      // paragraph has no Background at all.
      Assert.Equal(new[] { null, "LightYellow" }, paragraphs.Select(p => (string)p.Attribute("Background")));
    }

    [Fact]
    public void SearchTemplateNumbersLinksWithTheirUris()
    {
      // As Search builds its results.
      Fields fields = new Fields(5);
      fields.Add(new Field("BookID", DataTypeEnum.Int32, 0));
      fields.Add(new Field("Name", DataTypeEnum.String, 1));
      fields.Add(new Field("Chapter", DataTypeEnum.Int32, 2));
      fields.Add(new Field("Verse", DataTypeEnum.Int32, 3));
      fields.Add(new Field("Study", DataTypeEnum.String, 4));
      Records results = new Records(2);
      // The first row's Study holds '&' and '<', so the final assertion can only pass if the
      // template escapes it and the parsed Run gives it back unescaped.
      foreach (object[] v in new[] { new object[] { 43, "John", 3, 16, "Love & <life>" }, new object[] { 1, "Genesis", 1, 1, "Creation" } })
      {
        Record rec = new Record(fields);
        rec["BookID"] = v[0];
        rec["Name"] = v[1];
        rec["Chapter"] = v[2];
        rec["Verse"] = v[3];
        rec["Study"] = v[4];
        results.Add(rec);
      }

      XDocument doc = Render("Wpf.Search.SmartHdr.search.ezs", new List<Parameter> { new Parameter("Table", results) });

      List<XElement> links = doc.Descendants(P + "Hyperlink").ToList();
      // Names are numbered from 1 in row order, and each NavigateUri is BookID;Chapter;Verse, as
      // in 43;3;16 for the first row.
      Assert.Equal(new[] { "Hyperlink1", "Hyperlink2" }, links.Select(l => (string)l.Attribute("Name")));
      Assert.Equal(new[] { "43;3;16", "1;1;1" }, links.Select(l => (string)l.Attribute("NavigateUri")));
      Assert.Equal(new[] { "John 3:16", "Genesis 1:1" }, links.Select(l => l.Value));
      Assert.Equal("Love & <life>", doc.Descendants(P + "Run").First().Value);
    }
  }
}
