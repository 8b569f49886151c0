/*
 * Supplies the license for the Scripter component: it looks for a key in the license context, then
 * in a local-machine registry value. When neither has one and no prompt has been shown in this
 * process, it shows a warning dialog that can lead to a license-entry dialog. A found key is
 * checked against this machine once per process, wrapped in a license object, and saved to the
 * context when it came from the registry.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.Win32;

namespace EasyScript
{
  internal class NagDlg : Form
  {
    #region data members

    private System.ComponentModel.IContainer components;
    private TextBox txtWarning;
    private Button BtnLicense;
    private Button BtnTrial;
    private Button BtnBuyNow;

    /// <summary>
    /// Handed on unchanged to LicenseDlg when the user picks License Now.
    /// </summary>
    private string strLicenseKey;
    private string strProdKey;

    #endregion

    #region methods - private

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NagDlg));
      this.txtWarning = new System.Windows.Forms.TextBox();
      this.BtnLicense = new System.Windows.Forms.Button();
      this.BtnTrial = new System.Windows.Forms.Button();
            this.BtnBuyNow = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtWarning
            // 
            this.txtWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWarning.BackColor = System.Drawing.SystemColors.Window;
            this.txtWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtWarning.Location = new System.Drawing.Point(12, 12);
            this.txtWarning.Multiline = true;
            this.txtWarning.Name = "txtWarning";
            this.txtWarning.ReadOnly = true;
            this.txtWarning.Size = new System.Drawing.Size(458, 184);
            this.txtWarning.TabIndex = 0;
            this.txtWarning.TabStop = false;
            this.txtWarning.Text = resources.GetString("txtWarning.Text");
            // 
            // BtnLicense
            // 
            this.BtnLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnLicense.Location = new System.Drawing.Point(229, 207);
            this.BtnLicense.Name = "BtnLicense";
            this.BtnLicense.Size = new System.Drawing.Size(120, 51);
            this.BtnLicense.TabIndex = 2;
            this.BtnLicense.Text = "License Now";
            this.BtnLicense.UseVisualStyleBackColor = true;
            this.BtnLicense.Click += new System.EventHandler(this.BtnLicense_Click);
            // 
            // BtnTrial
            // 
            this.BtnTrial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnTrial.Location = new System.Drawing.Point(362, 207);
            this.BtnTrial.Name = "BtnTrial";
            this.BtnTrial.Size = new System.Drawing.Size(107, 51);
            this.BtnTrial.TabIndex = 0;
            this.BtnTrial.Text = "Trial";
            this.BtnTrial.UseVisualStyleBackColor = true;
            this.BtnTrial.Click += new System.EventHandler(this.BtnTrial_Click);
            // 
            // BtnBuyNow
            // 
            this.BtnBuyNow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnBuyNow.Location = new System.Drawing.Point(104, 207);
            this.BtnBuyNow.Name = "BtnBuyNow";
            this.BtnBuyNow.Size = new System.Drawing.Size(111, 51);
            this.BtnBuyNow.TabIndex = 1;
            this.BtnBuyNow.Text = "Buy Now";
            this.BtnBuyNow.UseVisualStyleBackColor = true;
            // 
            // NagDlg
            // 
            this.AcceptButton = this.BtnTrial;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 270);
            this.Controls.Add(this.BtnBuyNow);
            this.Controls.Add(this.BtnTrial);
            this.Controls.Add(this.BtnLicense);
            this.Controls.Add(this.txtWarning);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NagDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EasyScript License Warning";
            this.ResumeLayout(false);
            this.PerformLayout();

    }

    #endregion

    #endregion

    #region methods - internal

    internal NagDlg(string sLicKey, string sProdKey)
    {
      strLicenseKey = sLicKey;
      strProdKey = sProdKey;

      InitializeComponent();
    }

    #endregion

    #region methods - event handlers

    /// <summary>
    /// Ignore is not OK, so GetLicense does not re-read the registry and carries on with an empty
    /// key; setting Nagged keeps this dialog from showing again in this process.
    /// </summary>
    private void BtnTrial_Click(object sender, EventArgs e)
    {
      RegLicenseProvider.Nagged = true;
      this.DialogResult = DialogResult.Ignore;
      Close();
    }

    /// <summary>
    /// Setting DialogResult to None leaves this dialog open after the license dialog is cancelled,
    /// so the user can choose again; only an OK from LicenseDlg closes it with OK.
    /// </summary>
    private void BtnLicense_Click(object sender, EventArgs e)
    {
      RegLicenseProvider.Nagged = true;
      LicenseDlg dlg = new LicenseDlg(strLicenseKey, strProdKey);
      if ( dlg.ShowDialog(this) == DialogResult.OK )
      {
        this.DialogResult = DialogResult.OK;
        Close();
      }
      else
      {
        this.DialogResult = DialogResult.None;
      }
    }

    #endregion
  }

  internal class RegLicenseProvider : LicenseProvider
  {
    private const string sRegKey = @"SOFTWARE\SymeLia\EasyScript";
    /// <summary>
    /// Process-wide flag shared by NagDlg and GetLicense; once true, neither the nag dialog nor
    /// CheckLicense runs again.
    /// </summary>
    private static bool bNagged;

    public RegLicenseProvider ()
    {
    }

    internal static bool Nagged
    {
      get
      {
        return bNagged;
      }
      set
      {
        bNagged = value;
      }
    }

    #region methods - public - overrides

    /// <summary>
    /// Any exception, including a failed CheckLicense, is shown in a message box and null is
    /// returned. For example, with no saved key, no registry value and Nagged false, the dialog
    /// appears; choosing Trial leaves the key empty, so null is returned.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      RegLicense lic = null;
      try
      {
        string sLicKey;
        string sProdKey;
        bool bEasyScript = true;

        sLicKey = context.GetSavedLicenseKey(typeof(Scripter), null);
        if ( string.IsNullOrEmpty ( sLicKey ) )
        {
          bEasyScript = false;
          sLicKey = GetRegKey();
        }
        // Upper-cased GUID of the type being licensed, used as the key material for CheckLicense.
        sProdKey = type.GUID.ToString().ToUpper();

        if ( string.IsNullOrEmpty(sLicKey) && !Nagged )
        {
          NagDlg dlg = new NagDlg(sLicKey, sProdKey);
          if ( dlg.ShowDialog() == DialogResult.OK )
          {
            // we got a new license key, so read it back from the registry
            sLicKey = GetRegKey();
            if ( string.IsNullOrEmpty ( sLicKey ) )
            {
              throw new Exception("Unable to retrieve saved license key - contact SymeLia Support");
            }
          }
        }
        if ( ! string.IsNullOrEmpty ( sLicKey ) )
        {
          // we need to license them for this
          if ( ! Nagged)
          {
            Utils.Licensing.CheckLicense(sLicKey, sProdKey);
            Nagged = true;
          }
          lic = new RegLicense(sLicKey);
          // Only a key read from the registry is saved into the context; a key taken from the
          // context is already there.
          if ( ! bEasyScript )
          {
            context.SetSavedLicenseKey ( typeof(Scripter), sLicKey );
          }
        }
      }
      catch ( Exception ex )
      {
        MessageBox.Show ( ex.Message );
      }

      return lic;
    }

    #endregion

    /// <summary>
    /// Reads the default value of the subkey under HKEY_LOCAL_MACHINE; returns null when the subkey
    /// does not exist.
    /// </summary>
    internal static string GetRegKey()
    {
      RegistryKey licKey;
      string sLicKey = null;
      licKey = Registry.LocalMachine.OpenSubKey(sRegKey);
      if ( licKey != null )
      {
        sLicKey = (string)licKey.GetValue(null);
        licKey.Close();
      }
      return sLicKey;
    }

    /// <summary>
    /// Creates the subkey when needed and writes the key as its default value; returns false only
    /// when CreateSubKey yields null.
    /// </summary>
    internal static bool SetRegKey ( string sLicKey )
    {
      RegistryKey licKey;
      bool bOK = false;
      licKey = Registry.LocalMachine.CreateSubKey(sRegKey);
      if ( licKey != null )
      {
        licKey.SetValue(null, sLicKey);
        licKey.Close();
        bOK = true;
      }
      return bOK;
    }
  }
}
