/*
 * Searches the Bible text and shows the matches as a clickable document. The user's input becomes
 * a filter expression that selects verses from the study database. Those verses are joined in
 * memory with their book rows from the detailed Bible database. An EasyScript template turns the
 * joined rows into XAML, which is loaded as a FlowDocument. Pressing Enter in the search box runs
 * the same handler as the button. Each numbered hyperlink in the result passes its verse range
 * back to the main window for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.IO;
using System.Windows.Markup;
using System.Windows.Documents;
using FileDbNs;
using WpfUtils;
using EasyScript;
namespace BibleReader.Views
{
	public partial class Search : UserControl
	{
		#region Constructors
		public Search()
		{
			InitializeComponent();
		}
		#endregion
		#region Event Handlers
		private void BtnTextSearch_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The wait cursor is reset to the arrow on the empty-input return and again after the
			// finally block.
			this.Cursor = System.Windows.Input.Cursors.Wait;
			FileDb bibStudy = null, bib = null;
			try
			{
				Scripter scpStudy = new Scripter();
				string srch = TxtTextSearch.Text.Trim();
				if (srch.Length == 0)
				{
					Utils.Win32Api.MessageBeep(Utils.Win32Api.MessageBeepFlags.Information);
					this.Cursor = System.Windows.Input.Cursors.Arrow;
					return;
				}
				// Collapses doubled quotes, so ""grace"" becomes "grace" before the phrase check
				// below.
				srch = srch.Replace("\"\"", "\"");
				bib = BibleReader.Windows.MainFrm.Instance.OpenBookDatabase(BibleReader.Windows.MainFrm.Instance.GetDataPath() + "DetailedBible.mrdb");
				bibStudy = BibleReader.Windows.MainFrm.Instance.OpenBookDatabase(BibleReader.Windows.MainFrm.Instance.GetDataPath() + "BibleStudy.mrdb");
				StringBuilder whereClause = new StringBuilder();
				// When a testament is chosen, all terms are wrapped in one group, so the testament
				// condition applies to every term joined with OR.
				if ((RadOT.IsChecked == true) || (RadNT.IsChecked == true))
					whereClause.Append("(");
				if (srch[0] == '"')
				{   // Exact phrase search
					// phrases[1] is the text after the first quote: "love one another" splits into
					// "", "love one another", "". Both sides are upper-cased, so the match ignores
					// case, and single quotes are doubled to escape them.
					string[] phrases = srch.Split('"');
					whereClause.Append("((INSTR(UCase(dt.[text]), ");
					whereClause.Append("'" + phrases[1].ToUpper().Replace("'", "''") + "'");
					whereClause.Append(") > 0))");
				}
				else
				{   // Words
					string[] searchTerms = srch.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string searchTerm in searchTerms)
					{
						// A joiner goes in only after the clause already holds a term, past the
						// opening parenthesis that a testament scope puts first.
						if (whereClause.Length > 1)
						{
							// All Words joins the terms with AND; otherwise any one term is
							// enough.
							if (RadAllWords.IsChecked == true)
								whereClause.Append(" AND ");
							else
								whereClause.Append(" OR ");
						}
						whereClause.Append("("); // Use parentheses for each term
						// Whole words use equality on dt.[word]. Partial matching uses INSTR, so
						// the term lov becomes ( INSTR(dt.[word], 'lov') > 0).
						if (RadWholeWords.IsChecked == true)
							whereClause.Append(" dt.[word] = ");
						else
							whereClause.Append(" INSTR(dt.[word], ");
						whereClause.Append("'" + searchTerm.Replace("'", "''") + "'");
						if (RadWholeWords.IsChecked != true)
							whereClause.Append(") > 0");
						whereClause.Append(")");    // End of user specified term
					}
				}
				if ((RadOT.IsChecked == true) || (RadNT.IsChecked == true))
				{
					// Closes the group opened at the start, then restricts on bi.[testament].
					whereClause.Append(") AND ");
					if (RadOT.IsChecked == true)
						whereClause.Append(" bi.[testament] = 'OT' ");
					else if (RadNT.IsChecked == true)
						whereClause.Append(" bi.[testament] = 'NT' ");
				}

				FilterExpressionGroup searchCriteria = FilterExpressionGroup.Parse(whereClause.ToString());
				// Verses come from the study database; their BookIDs then select only the needed
				// book rows from the detailed database.
				FileDbNs.Table matchingVerses = bibStudy.SelectRecords(searchCriteria);
				FilterExpression matchingBooksFilter = FilterExpression.CreateInExpressionFromTable("BookID", matchingVerses, "BookID");
				FileDbNs.Table matchingBooks = bib.SelectRecords(matchingBooksFilter);
				// An inner join, so a verse whose BookID has no book row is left out of the
				// results.
				var query =
						from verse in matchingVerses
						join book in matchingBooks on verse["BookID"] equals book["BookID"]
						select new
						{
							BookID = book["BookID"],
							Name = book["Name"],
							Chapter = verse["Chapter"],
							Verse = verse["Verse"],
							Text = verse["Study"],
						};
				// The template receives these field names. The verse text comes from the verse's
				// Study column, not from the book record.
				Fields fields = new Fields(5);
				fields.Add(new Field("BookID", DataTypeEnum.Int32, 0));
				fields.Add(new Field("Name", DataTypeEnum.String, 1));
				fields.Add(new Field("Chapter", DataTypeEnum.Int32, 2));
				fields.Add(new Field("Verse", DataTypeEnum.Int32, 3));
				fields.Add(new Field("Study", DataTypeEnum.String, 4));

				Record rec = null;
				Records resultsRecords = new Records(matchingVerses.Count);
				foreach (var result in query)
				{
					rec = new FileDbNs.Record(fields);
					rec["BookID"] = result.BookID;
					rec["Study"] = result.Text;
					rec["Chapter"] = result.Chapter;
					rec["Name"] = result.Name;
					rec["Verse"] = result.Verse;
					resultsRecords.Add(rec);
				}

				List<EasyScript.Parameter> parameters = new List<EasyScript.Parameter>();
				parameters.Add(new EasyScript.Parameter("Table", resultsRecords));
				// The script output is XAML text. It is written to a memory stream, flushed and
				// rewound to the start so XamlReader can read it.
				string scriptText = BibleReader.Windows.MainFrm.Instance.ReadResourceText("Wpf.Search.SmartHdr.search.ezs");
				scpStudy.RunScript(scriptText, parameters);
				MemoryStream stream = new MemoryStream();
				StreamWriter writer = new StreamWriter(stream);
				writer.Write(scpStudy.Output);
				writer.Flush();
				stream.Seek(0, SeekOrigin.Begin);
				FlowDocument doc = XamlReader.Load(stream) as FlowDocument;
				SearchDoc.Document = doc;
				int i = 1;
				Hyperlink hl;
				// Links must be named Hyperlink1, Hyperlink2 and so on in order; the loop stops at
				// the first missing number.
				while ((hl = doc.FindName("Hyperlink" + i) as Hyperlink) != null)
				{
					hl.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
					i++;
				}
			}
			catch (Exception ex)
			{
				// The inner exception's message is shown when there is one.
				string err = (ex.InnerException != null?ex.InnerException.Message:ex.Message);
				WpfMessageBox.Show(BibleReader.Windows.MainFrm.Instance, null, err, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
			}
			finally
			{
				if (bib != null) bib.Close();
				if (bibStudy != null) bibStudy.Close();
			}
			this.Cursor = System.Windows.Input.Cursors.Arrow;
		}
		private void TexSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				BtnTextSearch_Click(sender, e);
			}
		}
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			try
			{
				// The URI is read as "bookID;first;last". For "5;3;7", the tag is "<Link-5;3<>"
				// and 5, 3 and 7 are passed as numbers. Too few parts or a non-numeric part
				// throws, and the catch shows the error.
				string[] parms = e.Uri.OriginalString.Split(';');
				string bookID = parms[0];
				string firstValue = parms[1];
				string lastValue = parms[2];
				string tag = string.Format(@"<Link-{0};{1}<>", bookID, firstValue);
				BibleReader.Windows.MainFrm.Instance.RunVerseExport(tag, int.Parse(bookID), int.Parse(firstValue), int.Parse(lastValue));
				// Switches to the first tab after the export.
				BibleReader.Windows.MainFrm.Instance.Tabs.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				string err = (ex.InnerException != null ? ex.InnerException.Message : ex.Message);
				WpfMessageBox.Show(BibleReader.Windows.MainFrm.Instance, null, err, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
			}
		}
		#endregion
    }
}
