/*
 * Code-behind for a side pane that fills two tree views with book groups and books from the data
 * files, turns the typed passage text or a tree selection into a request string, and passes that
 * string to MainFrm.Instance.RunVerseExport. PopulateTrees must run before the trees can be used,
 * because it builds the nodes and tags them with TreeNodeTag values that TvSelectedItemChanged
 * reads back. Lookups go through the shared MainFrm.Instance singleton and its current data path,
 * which the version combo box sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Text;
using BibleReader.Windows;
using FileDbNs;
using System.Windows.Input;
using WpfUtils;
using Models;
using Resources2;

namespace BibleReader.Views
{
  public partial class LeftPane : UserControl
  {
    /// <summary>
    /// Each row pairs a StringTable key (column 0) with the book number that BuildBookNos returns
    /// (column 1). Several keys share one number, so more than one name can map to the same book.
    /// Rows are searched in order, so the first matching row wins.
    /// </summary>
    private static readonly int[,] BookNames =
    {
      { 3168, 1 }, { 3186, 1 }, { 3194, 2 }, { 3210, 3 }, { 3232, 3 }, { 3240, 4 },
      { 3258, 5 }, { 3284, 5 }, { 3292, 6 }, { 3308, 7 }, { 3324, 8 }, { 3336, 9 },
      { 3354, 10 }, { 3372, 11 }, { 3388, 12 }, { 3404, 13 }, { 3430, 14 }, { 3456, 15 },
      { 3468, 16 }, { 3488, 17 }, { 3504, 18 }, { 3514, 19 }, { 3530, 20 }, { 3550, 21 },
      { 3578, 22 }, { 3612, 22 }, { 3622, 23 }, { 3638, 24 }, { 3658, 25 }, { 3686, 26 },
      { 3704, 27 }, { 3720, 28 }, { 3734, 29 }, { 3746, 30 }, { 3758, 31 }, { 3776, 32 },
      { 3790, 32 }, { 3798, 33 }, { 3812, 34 }, { 3826, 35 }, { 3846, 36 }, { 3868, 37 },
      { 3884, 38 }, { 3906, 38 }, { 3914, 39 }, { 3932, 40 }, { 3950, 40 }, { 3958, 41 },
      { 3970, 41 }, { 3978, 42 }, { 3990, 42 }, { 3998, 43 }, { 4010, 43 }, { 4018, 44 },
      { 4030, 45 }, { 4046, 46 }, { 4074, 47 }, { 4102, 48 }, { 4124, 49 }, { 4146, 50 },
      { 4172, 51 }, { 4196, 52 }, { 4228, 53 }, { 4260, 54 }, { 4280, 55 }, { 4300, 56 },
      { 4314, 57 }, { 4334, 58 }, { 4352, 59 }, { 4366, 59 }, { 4374, 60 }, { 4390, 61 },
      { 4406, 62 }, { 4420, 63 }, { 4434, 64 }, { 4448, 65 }, { 4460, 65 }, { 4468, 66 },
      { 4492, 66 }
    };

    public LeftPane()
    {
      InitializeComponent();
    }

    private void LeftPaneLoaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Does nothing in design mode. Each call adds nodes and never clears TvOT or TvNT, so the
    /// trees are meant to be filled once.
    /// </summary>
    internal void PopulateTrees()
    {
      if (!DesignerProperties.GetIsInDesignMode(this))
      {
        Cursor = Cursors.Wait;
        FileDb version = null;
        FileDb idx = null;
        try
        {
          // Setting index 0 selects the first version. When this changes the selection, it runs
          // CmbVersionSelectionChanged, which sets the data path read on the next lines.
          CmbVersion.SelectedIndex = 0;
          version = MainFrm.Instance.OpenBookDatabase(MainFrm.Instance.GetDataPath() + StringTable.Hm6EIAljY9(2456));
          idx = MainFrm.Instance.OpenBookDatabase(MainFrm.Instance.GetDataPath() + StringTable.Hm6EIAljY9(2470));
          // Group records with myGroup 1 fill TvOT, and records with myGroup 2 fill TvNT. Both
          // loops are otherwise identical, so a change to one usually belongs in the other.
          FilterExpression filterOT = FilterExpression.Parse("myGroup=1");
          Table tblOT = version.SelectRecords(filterOT);
          foreach (Record rec in tblOT)
          {
            TreeViewItem nodeGroup = new TreeViewItem();
            nodeGroup.Header = rec["myGroupName"];
            int groupNode = (int)rec["myGroup"];
            nodeGroup.Tag = new TreeNodeTag(TreeNodeKind.Group, groupNode);
            TvOT.Items.Add(nodeGroup);
            string nGroup = string.Format("myGroup={0}", groupNode);
            FilterExpressionGroup filter = FilterExpressionGroup.Parse(nGroup);
            // Fetches the book records of this group from the second database, passing myN as the
            // only field. Each myN becomes a child node tagged as a Book.
            Table tblGroup = idx.SelectRecords(filter, new string[] { "myN" });
            foreach (Record recBook in tblGroup)
            {
              TreeViewItem nodeBook = new TreeViewItem();
              int iBook = (int)recBook["myN"];
              nodeBook.Header = string.Format(StringTable.Hm6EIAljY9(2836), iBook.ToString());
              nodeBook.Tag = new TreeNodeTag(TreeNodeKind.Book, iBook);
              nodeGroup.Items.Add(nodeBook);
            }
          }
          FilterExpression filterNT = FilterExpression.Parse("myGroup=2");
          Table tblNT = version.SelectRecords(filterNT);
          foreach (Record rec in tblNT)
          {
            TreeViewItem nodeGroup = new TreeViewItem();
            nodeGroup.Header = rec["myGroupName"];
            int groupNode = (int)rec["myGroup"];
            nodeGroup.Tag = new TreeNodeTag(TreeNodeKind.Group, groupNode);
            TvNT.Items.Add(nodeGroup);
            string nGroup = string.Format("myGroup={0}", groupNode);
            FilterExpressionGroup filter = FilterExpressionGroup.Parse(nGroup);
            Table tblGroup = idx.SelectRecords(filter, new string[] { "myN" });
            foreach (Record recBook in tblGroup)
            {
              TreeViewItem nodeBook = new TreeViewItem();
              int iBook = (int)recBook["myN"];
              nodeBook.Header = string.Format(StringTable.Hm6EIAljY9(2836), iBook.ToString());
              nodeBook.Tag = new TreeNodeTag(TreeNodeKind.Book, iBook);
              nodeGroup.Items.Add(nodeBook);
            }
          }
        }
        catch (Exception exc)
        {
          WpfMessageBox.Show(MainFrm.Instance, null, exc.Message, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
        }
        finally
        {
          // Both databases are closed even when a query throws. The null checks cover a failure
          // while opening.
          if (version != null) version.Close();
          if (idx != null) idx.Close();
        }
        Cursor = Cursors.Arrow;
      }
    }

    /// <summary>
    /// Parses the search box as a book token, optionally followed by a space and chapter[:verse].
    /// Any tokens after the second are ignored.
    /// </summary>
    internal void RunSearch(object sender, RoutedEventArgs e)
    {
      Cursor = Cursors.Wait;
      try
      {
        string txt = TxtPsgSearch.Text.Trim();
        // Empty or whitespace-only input only beeps. The cursor is reset here because this return
        // skips the reset at the end.
        if (txt.Length == 0)
        {
          Utils.Win32Api.MessageBeep(Utils.Win32Api.MessageBeepFlags.Information);
          Cursor = Cursors.Arrow;
          return;
        }
        txt = txt.Replace(StringTable.Hm6EIAljY9(2882), StringTable.Hm6EIAljY9(2888));
        StringBuilder sb = new StringBuilder();
        string[] ups = txt.Split(' ');
        string sBook = ups[0];
        int iB = BuildBookNos(sBook);
        // The exception goes to the catch below, which shows its message in a box.
        if (iB < 0) throw new Exception("Not found such the book: " + sBook);
        sb.Append(StringTable.Hm6EIAljY9(2982));
        sb.Append(iB);
        if (ups.Length > 1)
        {
          // For a second token of 3:16, the chapter is "3" and the verse is "16". These are
          // appended exactly as typed, without any number check.
          string[] vs = ups[1].Split(':');
          string sChapter = vs[0];
          sb.Append(StringTable.Hm6EIAljY9(3012));
          sb.Append(sChapter);
          if (vs.Length > 1)
          {
            string sVerse = vs[1];
            sb.Append(StringTable.Hm6EIAljY9(3046));
            sb.Append(sVerse);
          }
        }
        string url = sb.ToString();
        MainFrm.Instance.RunVerseExport(url, 0, 0, 0);
      }
      catch (Exception exc)
      {
        WpfMessageBox.Show(MainFrm.Instance, null, exc.Message, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
      }
      Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// Matches by prefix, ignoring case and spaces. For a 3-character input, only the first 3
    /// characters of each name are compared. If a name is shorter than the input, the whole name is
    /// compared and cannot match. Returns -1 when no row matches.
    /// </summary>
    private int BuildBookNos(string sBook)
    {
      sBook = sBook.Replace(" ", "");
      int nLen = sBook.Length;
      for (int i = 0; i < BookNames.GetLength(0); i++)
      {
        string sName = StringTable.Hm6EIAljY9(BookNames[i, 0]);
        if (String.Compare(sName.Substring(0, Math.Min(nLen, sName.Length)), sBook, true) == 0)
          return BookNames[i, 1];
      }
      return -1;
    }

    private void TvSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      this.Cursor = Cursors.Wait;
      try
      {
        TreeViewItem item = e.NewValue as TreeViewItem;
        if (item != null && item.Tag != null)
        {
          TreeNodeTag node = item.Tag as TreeNodeTag;
          // Switches the main tabs to the first tab before showing the result.
          MainFrm.Instance.Tabs.SelectedIndex = 0;
          if (node.GetKind() != TreeNodeKind.None)
          {
            string url = null;
            if (node.GetKind() == TreeNodeKind.Group)
            {
              // A group node requests "{group id} 1 1".
              url = string.Format("{0} 1 1", node.ID);
            }
            else
            {
              // A book node sits directly under its group node, so the parent's tag gives the
              // group id used with the book number.
              TreeViewItem parentItem = item.Parent as TreeViewItem;
              TreeNodeTag parentNode = parentItem.Tag as TreeNodeTag;
              url = string.Format(StringTable.Hm6EIAljY9(3104), parentNode.ID, node.ID);
            }
            MainFrm.Instance.RunVerseExport(url, 0, 0, 0);
          }
        }
      }
      catch (Exception exc)
      {
        // Prefers the inner exception's message, which is often more specific than the outer one.
        string msg = exc.InnerException != null ? exc.InnerException.Message : exc.Message;
        WpfMessageBox.Show(MainFrm.Instance, null, msg, WpfMessageBoxButtons.OK, WpfMessageBoxImage.Error);
      }
      this.Cursor = Cursors.Arrow;
    }

    private void TbFindInBible_KeyDown(object sender, KeyEventArgs e)
    {
      // Only the Return key starts a search, so typing otherwise is left alone.
      if (e.Key != Key.Return)
      {
        return;
      }
      this.RunSearch(sender, e);
    }

    private void CmbVersionSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The selected item's Tag holds the data path string used by later database opens.
      MainFrm.Instance.SetDataPath((string)(CmbVersion.SelectedItem as ComboBoxItem).Tag);
    }

    private void mnAbout_Click(object sender, RoutedEventArgs e)
    {
      // The dialog is owned by the main window and shown modally, so it blocks until it is closed.
      AboutDlg dlg = new AboutDlg();
      dlg.Owner = MainFrm.Instance;
      dlg.ShowDialog();
    }
  }
}
