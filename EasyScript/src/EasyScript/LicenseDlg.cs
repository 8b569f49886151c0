/*
 * Shows a licensing dialog that, on load, fills a read-only box with the machine code built from
 * the product name and product key, and prefills the key box. License Now trims and checks the
 * entered key, stores it through RegLicenseProvider and closes with OK. Cancel closes with Cancel,
 * and the link opens a mail message carrying the machine code.
 */
using System;
using System.Windows.Forms;
using Utils;

namespace EasyScript
{
    internal partial class LicenseDlg : Form
    {
        private const string PRODUCT = "EasyScript 1.0";
        private string mLicKey;
        private string mProdKey;

        #region constructors
        internal LicenseDlg(string sLicKey, string sProdKey)
        {
            InitializeComponent();

            // default
            this.mLicKey = sLicKey;
            this.mProdKey = sProdKey;
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the key passed to the constructor; text typed into the key box is not copied
        /// back here.
        /// </summary>
        internal string LicKey
        {
            get { return this.mLicKey; }
        }

        #endregion

        #region overrides

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region events

        private void LicenseDlg_Load(object sender, EventArgs e)
        {
            // default
            this.TxtMachineCode.Text = Licensing.GetMachineCode(PRODUCT, this.mProdKey);
            this.TxtLicenseKey.Text = this.mLicKey;
        }

        // cancel
        private void btnTrial_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            try
            {
                string sLicKey = this.TxtLicenseKey.Text.Trim();

                // validate license key
                if (String.IsNullOrEmpty(sLicKey)) throw new Exception("You must enter a valid license key");
                    // Any exception from here to the close, including the empty-key one above,
                    // lands in the catch below, so the dialog stays open with its result unset.
                    Licensing.CheckLicense(sLicKey, this.mProdKey);

                // write the license key to the registry
                if (!RegLicenseProvider.SetRegKey(sLicKey))
                    throw new Exception("Unable to write license key to Windows Registry");

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK);
            }
        }

        private void LnkEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string sUrl = String.Format(
                "mailto:{0}?subject=EasyScript%20Machine%20ID&body={1}",
                this.LnkEmail.Tag.ToString(),
                this.TxtMachineCode.Text);

            // Process.Start hands the mailto URL to the shell, which opens the default mail
            // program with the machine code as the body.
            System.Diagnostics.Process.Start(sUrl);
        }
        #endregion
    }
}
