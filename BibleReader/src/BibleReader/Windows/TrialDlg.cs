/*
 * Shows a modal window that keeps licensing values from its caller and hands them unchanged to
 * LicenseInfoDlg when the apply button is clicked. It also opens hyperlinks through Process.Start,
 * and the close button ends it with a false result. The constructor sets the owner and builds the
 * controls before it fits the title and message to appName.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

namespace BibleReader.Windows
{
    public partial class TrialDlg : Window
    {
        /// <summary>
        /// This field and the next three are only passed on to LicenseInfoDlg in BtnLicApply_Click.
        /// </summary>
        private string mLicenseFilePath;
        private string sVer;
        private string mLicFilename;
        private string mProdKey;
        private string sProdLongName;

        public TrialDlg(string appName, string licenseFilePath, string sVer, string licFilename, string prodKey)
        {
            mLicenseFilePath = licenseFilePath;
            this.sVer = sVer;
            mLicFilename = licFilename;
            mProdKey = prodKey;
            sProdLongName = "";
            InitializeWindow(this);
            // InitializeComponent creates TxtEvalMsg, so the Format call below must come after it;
            // each {0} in that text becomes appName.
            InitializeComponent();
            Title = appName + "__Trial___";
            TxtEvalMsg.Text = string.Format(TxtEvalMsg.Text, appName);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process on the link's absolute URI; marking the event handled stops the
            // hyperlink from navigating by itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // In a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return false.
            this.DialogResult = false;
        }

        private void BtnLicApply_Click(object sender, RoutedEventArgs e)
        {
            // Any exception from building or showing the license dialog is caught here and shown
            // to the user in a message box owned by this window.
            try
            {
                LicenseInfoDlg foo = new LicenseInfoDlg(mLicenseFilePath, sVer, mLicFilename, mProdKey);
                foo.Owner = this;
                foo.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// This dialog opens CenterOwner, so the main window becomes its owner.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeWindow(object window)
        {
            ((Window)window).Owner = MainFrm.Instance;
        }
    }
}
