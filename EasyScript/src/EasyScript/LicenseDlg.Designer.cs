namespace EasyScript
{
    partial class LicenseDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnLicense = new System.Windows.Forms.Button();
            this.btnTrial = new System.Windows.Forms.Button();
            this.l1 = new System.Windows.Forms.Label();
            this.l2 = new System.Windows.Forms.Label();
            this.TxtMachineCode = new System.Windows.Forms.TextBox();
            this.TxtLicenseKey = new System.Windows.Forms.TextBox();
            this.LnkEmail = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // btnLicense
            // 
            this.btnLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnLicense.Location = new System.Drawing.Point(359, 303);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(121, 47);
            this.btnLicense.TabIndex = 2;
            this.btnLicense.Text = "License Now";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // btnTrial
            // 
            this.btnTrial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTrial.Location = new System.Drawing.Point(496, 303);
            this.btnTrial.Name = "btnTrial";
            this.btnTrial.Size = new System.Drawing.Size(107, 47);
            this.btnTrial.TabIndex = 3;
            this.btnTrial.Text = "Cancel";
            this.btnTrial.UseVisualStyleBackColor = true;
            this.btnTrial.Click += new System.EventHandler(this.btnTrial_Click);
            // 
            // l1
            // 
            this.l1.AutoSize = true;
            this.l1.Location = new System.Drawing.Point(12, 18);
            this.l1.Name = "l1";
            this.l1.Size = new System.Drawing.Size(267, 17);
            this.l1.TabIndex = 4;
            this.l1.Text = "Email us the Machine Code shown below:";
            // 
            // l2
            // 
            this.l2.AutoSize = true;
            this.l2.Location = new System.Drawing.Point(9, 160);
            this.l2.Name = "l2";
            this.l2.Size = new System.Drawing.Size(477, 17);
            this.l2.TabIndex = 6;
            this.l2.Text = "Paste your License Key in the box below and click the License Now button:";
            // 
            // TxtMachineCode
            // 
            this.TxtMachineCode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TxtMachineCode.BackColor = System.Drawing.SystemColors.Window;
            this.TxtMachineCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtMachineCode.Location = new System.Drawing.Point(12, 38);
            this.TxtMachineCode.Multiline = true;
            this.TxtMachineCode.Name = "TxtMachineCode";
            this.TxtMachineCode.ReadOnly = true;
            this.TxtMachineCode.Size = new System.Drawing.Size(591, 108);
            this.TxtMachineCode.TabIndex = 0;
            this.TxtMachineCode.TabStop = false;
            // 
            // TxtLicenseKey
            // 
            this.TxtLicenseKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.TxtLicenseKey.BackColor = System.Drawing.SystemColors.Window;
            this.TxtLicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtLicenseKey.Location = new System.Drawing.Point(12, 180);
            this.TxtLicenseKey.Multiline = true;
            this.TxtLicenseKey.Name = "TxtLicenseKey";
            this.TxtLicenseKey.Size = new System.Drawing.Size(591, 108);
            this.TxtLicenseKey.TabIndex = 7;
            this.TxtLicenseKey.TabStop = false;
            // 
            // LnkEmail
            // 
            this.LnkEmail.AutoSize = true;
            this.LnkEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LnkEmail.Location = new System.Drawing.Point(480, 16);
            this.LnkEmail.Name = "LnkEmail";
            this.LnkEmail.Size = new System.Drawing.Size(123, 18);
            this.LnkEmail.TabIndex = 8;
            this.LnkEmail.TabStop = true;
            this.LnkEmail.Tag = "license@vendor.example";
            this.LnkEmail.Text = "Email Machine ID";
            this.LnkEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LnkEmail_LinkClicked);
            // 
            // LicenseDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 359);
            this.Controls.Add(this.LnkEmail);
            this.Controls.Add(this.TxtLicenseKey);
            this.Controls.Add(this.l2);
            this.Controls.Add(this.l1);
            this.Controls.Add(this.btnTrial);
            this.Controls.Add(this.btnLicense);
            this.Controls.Add(this.TxtMachineCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EasyScript Licensing";
            this.Load += new System.EventHandler(this.LicenseDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnLicense;
        private System.Windows.Forms.Button btnTrial;
        private System.Windows.Forms.Label l1;
        private System.Windows.Forms.Label l2;
        private System.Windows.Forms.TextBox TxtMachineCode;
        private System.Windows.Forms.TextBox TxtLicenseKey;
        private System.Windows.Forms.LinkLabel LnkEmail;
    }
}
