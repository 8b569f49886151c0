/*
 * Shows the application's stored license details in a window and builds a machine code from the
 * form's contents. On load, the license text is read from the app data file, decoded with the
 * product key and shown; without a license, default values fill the form. Each form change
 * rebuilds a record from the version, the typed fields and the MAC addresses, and re-encodes it
 * into the machine ID box unless DisplayData is filling fields. A key entered through
 * EnterLicenseKeyDlg is shown only after validation, and Register writes it to the license file
 * only when it differs from the one loaded.
 */
namespace BibleReader.Windows
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using DocumentModel;
    using global::App.Records;
    using MacAddresses;
    using Resources2;
    using TrialStorage;

    /// <summary>
    /// Interaction logic for LicenseInfoDlg.xaml
    /// </summary>
    public partial class LicenseInfoDlg : Window
    {
        private readonly string sVersion;             // Version of the program for the returned license
        private readonly string licDirectory;         // Directory containing license file
        private readonly string licFilename;          // File name containing license of the application
        private readonly string productKey;           // The product keycode
        private string licenseKey;                    // License key for the current user
        private DocumentInfo licenseObj;              // The license object
        private bool processing;                      // Flag that we're processing data

        #region Constructor
        /// <summary>
        /// licenseFilePath is a directory, not a full path; it is passed with licFilename to
        /// TrialTracker for both reading and writing.
        /// </summary>
        public LicenseInfoDlg(string licenseFilePath, string sVer, string licFilename, string prodKey)
        {
            this.InitializeComponent();

            this.sVersion = sVer;
            this.licDirectory = licenseFilePath;
            this.licFilename = licFilename;
            this.productKey = prodKey;
            // Starts empty so Register_Click treats any non-empty key as new and writes it.
            this.licenseKey = "";
            this.licenseObj = new DocumentInfo();

            // The transaction, issue and expiry fields stay hidden until DisplayData shows a
            // decoded license.
            this.lblTransactionID.Visibility = Visibility.Collapsed;
            this.txtTransactionID.Visibility = Visibility.Collapsed;
            this.lblIssueDate.Visibility = Visibility.Collapsed;
            this.txtIssueDate.Visibility = Visibility.Collapsed;
            this.lblExpiryDate.Visibility = Visibility.Collapsed;
            this.txtExpiryDate.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Private Methods

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays true when the file is blank or when reading or decoding throws, so the
                // default values are applied in those cases.
                bool noLicense = true;
                try
                {
                    this.licenseKey = (string)TrialTracker.ReadAppDataText(this.licDirectory, this.licFilename);
                    if (string.IsNullOrWhiteSpace(this.licenseKey) == false)
                    {
                        this.txtLicenseKey.Text = this.licenseKey;
                        this.licenseObj = (DocumentInfo)RecordSerializer.Deserialize(this.licenseKey, this.productKey);
                        this.DisplayData(this.licenseObj);
                        noLicense = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, StringTable.Hm6EIAljY9(244) + Environment.NewLine + Environment.NewLine + ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (noLicense)
                {
                    // Add default values to the form fields
                    this.txtRegisteredTo.Text = StringTable.Hm6EIAljY9(300);
                    this.txtComputerName.Text = Environment.MachineName;
                }

                // Runs whether or not a license was found, producing the machine ID from whatever
                // the form now holds and replacing licenseObj with a freshly built record.
                this.SetForm();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Display the current license information to the user in the window
        /// </summary>
        private void DisplayData(DocumentInfo license)
        {
            // While true, controlLinkEvent skips SetForm, so filling the boxes below does not
            // rebuild the machine ID after each change.
            this.processing = true;
            this.licenseObj = license;

            this.txtRegisteredTo.Text = this.licenseObj.GetOwner();
            this.txtContactName.Text = this.licenseObj.GetPath();
            this.txtEmail.Text = this.licenseObj.GetCategory();
            this.txtComputerName.Text = this.licenseObj.GetLabel();
            this.txtTransactionID.Text = this.licenseObj.GetComment();
            // A missing date shows as empty text instead of throwing on .Value.
            this.txtIssueDate.Text = this.licenseObj.GetCreatedAt() == null ? "" : this.licenseObj.GetCreatedAt().Value.ToShortDateString();
            this.txtExpiryDate.Text = this.licenseObj.GetUpdatedAt() == null ? "" : this.licenseObj.GetUpdatedAt().Value.ToShortDateString();

            this.lblTransactionID.Visibility = Visibility.Visible;
            this.txtTransactionID.Visibility = Visibility.Visible;
            this.lblIssueDate.Visibility = Visibility.Visible;
            this.txtIssueDate.Visibility = Visibility.Visible;
            this.lblExpiryDate.Visibility = Visibility.Visible;
            this.txtExpiryDate.Visibility = Visibility.Visible;

            this.processing = false;
        }

        private void SetForm()
        {
            DocumentInfo lic = new DocumentInfo();
            lic.Version = this.sVersion;
            lic.SetOwner(this.txtRegisteredTo.Text.Trim());
            lic.SetPath(this.txtContactName.Text.Trim());
            lic.SetCategory(this.txtEmail.Text.Trim());
            lic.SetLabel(this.txtComputerName.Text.Trim());
            // Tag carries the result of MacAddressReader.GetMacAddresses, so it becomes part of
            // the encoded record alongside the typed fields.
            lic.Tag = MacAddressReader.GetMacAddresses();

            // The ID box is re-encoded only when no record exists or Equals reports that the new
            // one differs, so unchanged fields keep the current text.
            if (this.licenseObj == null || this.licenseObj.Equals(lic) == false)
            {
                this.txtMachineID.Text = (string)RecordSerializer.SerializeRecord(lic, this.productKey);
            }

            // Stored after the comparison so that the next call compares against the most recently
            // built record.
            this.licenseObj = lic;
        }

        private void MachineCode_Click(object sender, RoutedEventArgs e)
        {
            // The machine ID is inserted into a format string from the string table, and the
            // result is handed to Process.Start to open.
            string url = string.Format(StringTable.Hm6EIAljY9(344), this.txtMachineID.Text);
            Process.Start(url);
        }

        private void btnLicenseKey_Click(object sender, RoutedEventArgs e)
        {
            EnterLicenseKeyDlg licenseDlg = new EnterLicenseKeyDlg(this.productKey);
            licenseDlg.Owner = this;

            licenseDlg.ShowDialog();
            // The key is shown only when the user confirms and TrialTracker validates it against
            // the product key; nothing is saved until Register is clicked.
            if (licenseDlg.DialogResult == true && TrialTracker.ValidateRecords(licenseDlg.LicenseKey, this.productKey))
            {
                this.txtLicenseKey.Text = licenseDlg.LicenseKey;
                this.DisplayData((DocumentInfo)licenseDlg.GetLicense());
            }
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string newKey = this.txtLicenseKey.Text;
                // Skips the write when the key matches the one loaded, for example when the user
                // opens the dialog and registers without entering a new key.
                if (this.licenseKey != newKey)
                {
                    TrialTracker.WriteAppDataFile(this.licDirectory, this.licFilename, newKey);
                }

                // Setting DialogResult closes the dialog; if the write throws, this step is
                // skipped and the window stays open showing the error.
                this.DialogResult = true;
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void controlLinkEvent(object sender, TextChangedEventArgs e)
        {
            // Ignores text changes made by DisplayData, so only user edits or default filling
            // trigger a rebuild.
            if (this.processing == true)
            {
                return;
            }

            this.SetForm();
        }
        #endregion
    }
}
