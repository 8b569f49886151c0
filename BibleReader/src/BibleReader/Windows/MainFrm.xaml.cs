/*
 * Code-behind for the main reading window. On load it shows a splash view, restores the saved
 * window placement and splitter width, and queues the book trees to be filled; on closing it saves
 * the same values back under the key "MainFrm". Whenever the window is activated, and on restore,
 * it checks that the window is still reachable on a screen and moves it to the primary screen if
 * not. RunVerseExport opens the "App" and "KJV" FileDb databases, joins filtered link records with
 * their books, and passes the rows to a script whose output is parsed as XAML into the reader's
 * FlowDocument.
 */
using BibleReader.Classes;
using EasyScript;
using FileDbNs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Documents;
using WindowStateStorage;

namespace BibleReader.Windows
{
  public partial class MainFrm : Window
  {
    /// <summary>
    /// Set by the constructor to the latest window created; RunVerseExport reaches the databases
    /// and data path through it rather than through this.
    /// </summary>
    internal static MainFrm Instance;

    /// <summary>
    /// Prefix put in front of each database name in RunVerseExport, so a value "X" opens "XKJV" and
    /// "XApp".
    /// </summary>
    private string m_DataPath;

    public MainFrm()
    {
      Instance = this;

      InitializeComponent();

      this.Loaded += new RoutedEventHandler(MainFrm_Loaded);
      this.Closing += new CancelEventHandler(MainFrm_ClosingAsync);
      this.Activated += new EventHandler(MainFrm_Activated);
      this.KeyUp += new KeyEventHandler(MainFrm_KeyUpAsync);
    }

    #region Properties

    internal string GetDataPath()
    {
      return m_DataPath;
    }

    internal void SetDataPath(string value)
    {
      m_DataPath = value;
    }

    #endregion

    #region Methods

    internal string GetBaseDataFolder()
    {
      return AppDomain.CurrentDomain.BaseDirectory;
    }

    /// <summary>
    /// Builds {base folder}Databases\{dbName}.fdb. BaseDirectory ends with a separator, so the
    /// format adds none. The caller owns the returned database and must close it.
    /// </summary>
    internal FileDb OpenBookDatabase(string dbName)
    {
      string FileDbPath;
      FileDb Db = new FileDb();

      FileDbPath = string.Format("{0}Databases\\{1}.fdb", GetBaseDataFolder(), dbName);
      Db.Open(FileDbPath, true, FolderLocEnum.Default);
      return Db;
    }

    private void MainFrm_Loaded(object sender, RoutedEventArgs e)
    {
      WindowSettings settings;
      System.Windows.Forms.Screen primaryScreen;
      SynchronizationContext LocalSynchronizationContext;

      // In the designer there are no saved settings or databases, so the handler stops here.
      if (DesignerProperties.GetIsInDesignMode(this) == true)
        return;

      try
      {
        // The splash stays visible and the splitter grid stays hidden until HideSplash is called.
        SplashVw.Visibility = Visibility.Visible;
        SplitterGrid.Visibility = Visibility.Collapsed;

        settings = new WindowSettings();

        // Only when settings were saved earlier; otherwise the XAML size and position stay.
        if (WindowStateRegistry.TryLoadWindowState(settings, "MainFrm"))
        {
          // Restore the position, size and state of the window.
          this.Left = settings.WindowPlacement.Left;
          this.Top = settings.WindowPlacement.Top;
          this.Width = settings.WindowPlacement.Width;
          this.Height = settings.WindowPlacement.Height;
          this.WindowState = settings.WindowPlacement.WindowState;

          // Check to see if the window should be visible on at least one screen. Move it to the primary screen if not.
          if (this.WindowWouldBeVisible(new System.Drawing.Point((int)this.Left, (int)this.Top), new Size((int)this.Width, (int)this.Height)) == false)
          {
            // Get the primary screen.
            primaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(wndScreen => wndScreen.Primary);

            // Only the position moves; the restored width and height are kept.
            this.Left = primaryScreen.Bounds.Left;
            this.Top = primaryScreen.Bounds.Top;
          }

          // Restored as an absolute pixel width, matching the Value saved on closing.
          SplitterGrid.ColumnDefinitions[0].Width = new GridLength(settings.SplitterPos);
        }
      }
      catch (Exception Exc)
      {
        // A failed restore is reported, but the tree population below is still queued.
        MessageBox.Show(this, Exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
      }

      // Post goes through the dispatcher queue, so PopulateTrees runs after this handler returns
      // rather than inside it.
      LocalSynchronizationContext = new System.Windows.Threading.DispatcherSynchronizationContext(System.Windows.Application.Current.Dispatcher);
      // Save context for access
      SynchronizationContext.SetSynchronizationContext(LocalSynchronizationContext);
      LocalSynchronizationContext.Post(delegate
      {
        BooksVw.PopulateTrees();
      }, null);
    }

    /// <summary>
    /// Saves placement and never sets e.Cancel, so closing always goes ahead.
    /// </summary>
    private void MainFrm_ClosingAsync(object sender, CancelEventArgs e)
    {
      try
      {
        WindowSettings settings = new WindowSettings();
        settings.WindowPlacement.Left = (float)this.Left;
        settings.WindowPlacement.Top = (float)this.Top;
        settings.WindowPlacement.Width = (float)this.Width;
        settings.WindowPlacement.Height = (float)this.Height;
        settings.WindowPlacement.WindowState = this.WindowState;

        settings.SplitterPos = (float)this.SplitterGrid.ColumnDefinitions[0].Width.Value;
        WindowStateRegistry.SaveWindowState(settings, "MainFrm");
      }
      catch (Exception Exc)
      {
        MessageBox.Show(this, Exc.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void MainFrm_Activated(object sender, EventArgs e)
    {
      // Move the window to the primary screen if it would not be visible on at least one screen.
      if (this.WindowWouldBeVisible(new System.Drawing.Point((int)this.Left, (int)this.Top), new Size((int)this.Width, (int)this.Height)) == false)
      {
        System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(wndScreen => wndScreen.Primary);

        this.Left = primaryScreen.Bounds.Left;
        this.Top = primaryScreen.Bounds.Top;
      }
    }

    /// <summary>
    /// Picks the screen holding the top-left corner, or the nearest one. It returns true only when
    /// the top edge is not above the screen, a caption-height strip fits above the bottom, and at
    /// least one caption height of the window lies inside both the left and the right screen edges.
    /// Example with a screen from 0 to 1920 wide, caption 23 and a window at X 1900: 1900 + 23 =
    /// 1923 &gt; 1920, so the result is false.
    /// </summary>
    protected bool WindowWouldBeVisible(System.Drawing.Point wndLocation, System.Windows.Size wndSize)
    {
      // Get the screen of the given window location.
      System.Windows.Forms.Screen wndScreen = System.Windows.Forms.Screen.FromPoint(wndLocation);
      // WindowLocation is fixed in relation to the top left corner of the window, so the main test is whether the
      // top right corner of this window will be inside the rectangle of the screen on which the form's top left is located.
      System.Drawing.Rectangle wndRect = wndScreen.Bounds;
      // The caption height serves as the minimum visible margin in every test below.
      int sclTitle = System.Windows.Forms.SystemInformation.CaptionHeight;
      System.Drawing.Rectangle resultRect = wndScreen.Bounds;

      return wndLocation.Y >= wndRect.Top && wndLocation.Y + sclTitle <= wndRect.Bottom && wndLocation.X + sclTitle <= wndRect.Right && (resultRect.Left <= wndLocation.X + wndSize.Width - sclTitle);
    }

    internal void RunVerseExport(string filter, int bookID, int chapter, int verse)
    {
      // Format the output.
      string ScriptText;
      Scripter Scrpt;
      List<Parameter> Parameters;
      Records VrsLst;
      // Kept so the finally block can restore whatever cursor was active before the wait cursor.
      Cursor cursor = Mouse.OverrideCursor;

      try
      {
        Mouse.OverrideCursor = Cursors.Wait;

        FileDb DbKJV = null;
        FileDb DbApp = null;

        try
        {
          DbKJV = Instance.OpenBookDatabase(Instance.GetDataPath() + "KJV");
          DbApp = Instance.OpenBookDatabase(Instance.GetDataPath() + "App");

          // Select all records in the links table that match the filter.
          FilterExpressionGroup FilterExpr = FilterExpressionGroup.Parse(filter);
          // The filter is parsed as FileDb filter text and applied to the App database.
          FileDbNs.Table FwgvLinks = DbApp.SelectRecords(FilterExpr);

          // Select all records in the books table that match the foreign link (bookID) in the FwgvLinks table.
          FilterExpression FwgvLinksFltr = FilterExpression.CreateInExpressionFromTable("BookID", FwgvLinks, "Link");
          FileDbNs.Table Books = DbKJV.SelectRecords(FwgvLinksFltr);
          Record Vrs;

          // Inner join: links whose Link has no matching book are dropped. Chapter, Verse and Text
          // come from the link record, and Name comes from the book.
          var QueryResult = FwgvLinks.Join(Books, o => o["Link"], i => i["BookID"], (o, i) => new { BookID = i["BookID"], Name = i["Name"], Chapter = o["Chapter"], Verse = o["Verse"], Text = o["Text"] });

          // Schema of the rows handed to the script; Link carries the book's BookID.
          Fields Flds = new Fields(5);
          Flds.Add(new Field("Link", DataTypeEnum.Int32, 0));
          Flds.Add(new Field("Name", DataTypeEnum.String, 1));
          Flds.Add(new Field("Chapter", DataTypeEnum.Int32, 2));
          Flds.Add(new Field("Verse", DataTypeEnum.Int32, 3));
          Flds.Add(new Field("Text", DataTypeEnum.String, 4));

          VrsLst = new Records(FwgvLinks.Count);

          foreach (var Vw in QueryResult)
          {
            // Starts with no values, then each field is set by name.
            Vrs = new Record(Flds, (object[])null);

            Vrs["Chapter"] = Vw.Chapter;
            Vrs["Verse"] = Vw.Verse;
            Vrs["Link"] = Vw.BookID;
            Vrs["Name"] = Vw.Name;
            Vrs["Text"] = Vw.Text;

            VrsLst.Add(Vrs);
          }
        }
        finally
        {
          // Both databases are closed even when the query throws; the Records built above are used
          // after closing.
          if (DbKJV != null)
            DbKJV.Close();
          if (DbApp != null)
            DbApp.Close();
        }

        Scrpt = new Scripter();
        Parameters = new List<Parameter>();

        // These names are the ones under which the script receives the rows and the requested
        // chapter and verse.
        Parameters.Add(new Parameter("ChildTable", VrsLst));
        Parameters.Add(new Parameter("Chapter", chapter));
        Parameters.Add(new Parameter("Verse", verse));

        // Execute script with table data.
        ScriptText = ReadResourceText("Scripts/Verses.txt");
        Scrpt.RunScript(ScriptText, Parameters);

        using (MemoryStream outputStream = new MemoryStream())
        {
          // Write Result to output stream.
          using (StreamWriter outputWriter = new StreamWriter(outputStream))
          {
            outputWriter.Write(Scrpt.Output);
            // Flush has to come before Seek, or the buffered text would not yet be in the stream
            // that XamlReader reads.
            outputWriter.Flush();

            outputStream.Seek(0, SeekOrigin.Begin);
            // If the XAML root is not a FlowDocument, the as cast gives null and the reader is
            // left with no document.
            Reader.Document = XamlReader.Load(outputStream) as FlowDocument;
          }
        }
      }
      finally
      {
        // Exceptions are not caught here; they reach the caller after the cursor is restored.
        Mouse.OverrideCursor = cursor;
      }
    }

    internal string ReadResourceText(string resourceName)
    {
      // The name is a relative resource URI within the application.
      StreamResourceInfo resource = System.Windows.Application.GetResourceStream(new Uri(resourceName, UriKind.Relative));

      using (System.IO.TextReader reader = new StreamReader(resource.Stream))
      {
        return reader.ReadToEnd();
      }
    }

    internal void HideSplash()
    {
      // SplashVw is set to null after removal, so later calls do nothing.
      if (SplashVw != null)
      {
        SplitterGrid.Visibility = Visibility.Visible;

        MainGrid.Children.Remove(SplashVw);
        SplashVw = null;
      }
    }

    private void MainFrm_KeyUpAsync(object sender, KeyEventArgs e)
    {
      if (SplashVw != null)
      {
        this.HideSplash();

        // After the first key release that hides the splash, the handler unsubscribes so later
        // keys skip this check.
        this.KeyUp -= this.MainFrm_KeyUpAsync;
      }
    }
    #endregion
  }
}
