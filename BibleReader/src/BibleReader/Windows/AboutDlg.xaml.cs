/*
 * Shows an About window owned by the main window and displaying App.Version; hyperlinks open
 * through the system and OK closes it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace BibleReader.Windows
{
    public partial class AboutDlg : Window
    {
        public AboutDlg()
        {
            // Owner is assigned before InitializeComponent, so the window is owned before its
            // markup loads.
            PrepareWindow(this);
            InitializeComponent();
            VersionLabel.Content = App.Version;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog shown with ShowDialog; false reports a
            // dismissal.
            DialogResult = false;
        }

        /// <summary>
        /// This dialog opens CenterOwner, so the main window becomes its owner.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PrepareWindow(object window)
        {
            ((Window)window).Owner = MainFrm.Instance;
        }
    }
}
