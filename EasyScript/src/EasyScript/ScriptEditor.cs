using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace EasyScript
{
    /// <summary>
    /// The script test dialog: edits a script, runs it through its Scripter and shows what the
    /// script wrote.
    /// </summary>
    internal partial class ScriptEditor : Form
    {
        private Scripter mScripter;
        private string mName;
        private IList<Parameter> mParams;
        private object mRetVal;

        #region constructors

        /// <summary>
        /// sName is passed to each run as the script name and is the file Save writes when no
        /// Save handler is attached.
        /// </summary>
        internal ScriptEditor(Scripter scripter, string sName, string sScriptText, IList<Parameter> parameters)
        {
            InitializeComponent();

            this.mScripter = scripter;
            this.mName = sName;
            this.mParams = parameters;
            this.TxtScript.Text = sScriptText;
        }

        #endregion

        #region properties

        /// <summary>
        /// What the last Run returned; null before a run and after one that failed.
        /// </summary>
        internal object RetVal
        {
            get { return this.mRetVal; }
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

        private void BtnRun_Click(object sender, EventArgs e)
        {
            this.mRetVal = null;
            try
            {
                this.mRetVal = this.mScripter.RunScript(this.TxtScript.Text, this.mParams, this.mName);
                this.TxtOutput.Text = this.mScripter.Output;
            }
            catch (Exception ex)
            {
                this.TxtOutput.Text = ex.Message;
            }
        }

        /// <summary>
        /// The Save handler, when attached, stores the text; otherwise it is written to the named
        /// file, or to one picked here when there is no name.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                string sName = this.mName;
                if (!this.mScripter.fireSaveEvent(ref sName, this.TxtScript.Text))
                {
                    if (String.IsNullOrEmpty(sName))
                    {
                        using (SaveFileDialog dlg = new SaveFileDialog())
                        {
                            if (dlg.ShowDialog(this) != DialogResult.OK)
                                return;
                            sName = dlg.FileName;
                        }
                    }
                    File.WriteAllText(sName, this.TxtScript.Text);
                }
                this.mName = sName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// The Open handler, when attached, picks the script; otherwise a file is picked here.
        /// </summary>
        private void BtnOpen_Click(object sender, EventArgs e)
        {
            try
            {
                string sName = this.mName;
                string sScriptText = this.TxtScript.Text;
                if (!this.mScripter.fireOpenEvent(ref sName, ref sScriptText))
                {
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        if (dlg.ShowDialog(this) != DialogResult.OK)
                            return;
                        sName = dlg.FileName;
                        sScriptText = File.ReadAllText(sName);
                    }
                }
                this.mName = sName;
                this.TxtScript.Text = sScriptText;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, null, MessageBoxButtons.OK);
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
