/*
 * A modal dialog reads a license key typed by the user and decodes it with the product key passed
 * to the constructor. After ShowDialog returns true, the caller reads the accepted key text from
 * LicenseKey and the decoded DocumentInfo from GetLicense. On cancel, both stay null.
 */
using System;
using System.Windows;
using App.Records;
using DocumentModel;

namespace BibleReader.Windows
{
    public partial class EnterLicenseKeyDlg : Window
    {
        private string _productKey;
        private string _licenseKey;
        private DocumentInfo _license;

        internal string LicenseKey
        {
            get { return _licenseKey; }
        }

        internal DocumentInfo GetLicense()
        {
            return _license;
        }

        public EnterLicenseKeyDlg(string prodKey)
        {
            PrepareWindow(this);
            InitializeComponent();
            _productKey = prodKey;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the key box only once the window has loaded.
            txtLicenseKey.Focus();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string key = txtLicenseKey.Text.Trim();
                if (key == "")
                {
                    MessageBox.Show(this, Resources2.StringTable.Hm6EIAljY9(92), null, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // A key that Deserialize cannot decode throws, so _licenseKey and DialogResult are
                // set only after it succeeds. The exception's message is then shown and the dialog
                // stays open for another try.
                _license = (DocumentInfo)RecordSerializer.Deserialize(key, _productKey);
                _licenseKey = key;
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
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
