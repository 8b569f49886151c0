namespace EasyScript
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security;
    using System.Text;
    using System.Windows.Forms;

    // Summary:
    //         This defines the EasyScript host object I.e. commands allowed within script
    //         code.
    //
    public class Host : IDisposable
    {
        #region member variables

        /// <summary>
        /// Default log file name, created in the application's startup folder on the first Log
        /// call.
        /// </summary>
        private const string LOG_FILE = "script.log";
        private StreamWriter mLogWriter;
        private ScriptGen mScriptGen;       // script generator object used to map 'path' but behind the scenes in user's script...
        private IList<Parameter> mParams;
        private string mBasePath;
        private string mName;
        private bool disposed = false;
        private TextStream mBuffer = new TextStream();
        #endregion

        #region constructor/destructor
        /// <summary>
        /// A null name is stored as "", so ScriptName never returns null.
        /// </summary>
        internal Host(ScriptGen scriptGen, string sBasePath, string sName)
        {
            this.mScriptGen = scriptGen;
            this.mBasePath = sBasePath;
            this.mName = sName == null ? "" : sName;
        }

        // A class implementing the IDisposable interface is called to be disposable.
        // A disposable class, in turn implements a finalizer that calls the Dispose
        // member function to free unmanaged resources.
        public void Dispose()
        {
            // call explicitly to clean-up
            Dispose(true);
            // Take yourself off of the Finalization queue to
            // prevent finalization code for this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the log file needs releasing, and only from Dispose: by the time the finalizer
        /// runs, the writer's file stream may already be finalized, and the file stream closes its
        /// own handle. The disposed flag makes repeated calls harmless.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                CloseLogFile();
            }
            this.disposed = true;
        }

        ~Host() { Dispose(false); }

        #endregion

        #region methods

        /// <remarks>
        /// Resets the memory buffer where all content written to 'Response' is kept.
        /// </remarks>
        public void Reset()
        {
            // Clears the output before the next run. A new buffer is taken, because the old
            // one's writer can still hold text that it has not flushed yet.
            this.mBuffer = new TextStream();
            CloseLogFile();

            // clear for next page
            this.mParams = null;
        }

        /// <remarks>
        /// for internal use only...
        /// </remarks>
        internal void PostRun()
        {
            // Unlike Reset, this keeps the buffer, so Output can still be read after the run.
            CloseLogFile();

            // clear for next page
            this.mParams = null;
        }

        /// <remarks>
        /// This writes content to the Response memory buffer.
        /// </remarks>
        public void Write(object obj)
        {
            // Null is ignored, because TextStream.Write calls GetType on its argument and would
            // fail on null.
            if (obj != null)
                this.mBuffer.Write(obj.ToString());
        }

        /// <remarks>
        /// This writes content to the Response memory buffer followed by a line feed.
        /// </remarks>
        public void WriteLn(object obj)
        {
            if (obj != null)
            {
                this.mBuffer.Write(obj.ToString());
                this.mBuffer.Write("\r\n");
            }
        }

        /// <remarks>
        /// Shows a message box specified with the input parameter.
        /// </remarks>
        public void MsgBox(string sMsg, string sCaption)
        {
            MessageBox.Show(sMsg, sCaption);
        }

        internal void SetParams(IList<Parameter> _params)
        {
            this.mParams = _params;
        }

        public IList<Parameter> Parameters
        {
            get { return this.mParams; }
        }

        public string Output
        {
            get { return this.mBuffer.ToString(); }
        }
       
        /// <remarks>
        /// Write a message to the script log file.
        /// </remarks>
        public void Log(string sMsg)
        {
            // Opens the log on first use without appending, so the first Log call after the file
            // is closed starts the file again.
            if (this.mLogWriter == null)
                OpenLogFile(Path.Combine(Application.StartupPath, LOG_FILE) , false);

            // If the open failed, the message is dropped without any error.
            if (this.mLogWriter != null)
                this.mLogWriter.WriteLine(sMsg);
        }

        /// <summary>
        /// A log that is already open is closed first. Any exception from opening is swallowed.
        /// The caller only gets false, and no log is open then.
        /// </summary>
        public bool OpenLogFile(string sName, bool bAppend)
        {
            bool bOK = false;
            CloseLogFile();
            // last argument sets unicode
            try
            {
                // Writes UTF-16 (Encoding.Unicode), unlike the UTF-8 output buffer.
                this.mLogWriter = new StreamWriter(sName, bAppend, Encoding.Unicode);
                bOK = true;
            }
            catch (System.Exception)
            {
            }
            return bOK;
        }

        public void CloseLogFile()
        {
            if (this.mLogWriter != null)
            {
                this.mLogWriter.Close();
                this.mLogWriter = null;
            }
        }

      
        /// <remarks>
        /// Resolves a path relative to the script's base path to its
        /// fully qualified path.
        /// </remarks>
        public string MapPath(string sPath)
        {
            // Resolved against the base path given at construction, using the generator's
            // include-path rules.
            return this.mScriptGen.MapPath(sPath, this.mBasePath);
        }

        public string ScriptName
        {
            get { return this.mName; }
        }
     
        #region xml features

        public string XmlEscape(string sStringToEscape)
        {
            return SecurityElement.Escape(sStringToEscape);
        }

        /// <summary>
        /// Writes &lt;name&gt;value&lt;/name&gt;, or &lt;name /&gt; when the value is null or its
        /// string is empty. Name and value are written unchanged, so callers pass text through
        /// XmlEscape where needed.
        /// </summary>
        public void WriteElementValue(string sElement, Object obj)
        {
            this.mBuffer.Write('<');
            this.mBuffer.Write(sElement);
            if (obj == null || String.IsNullOrEmpty(obj.ToString()))
            {
                this.mBuffer.Write(" />");
            }
            else
            {
                this.mBuffer.Write('>');
                this.mBuffer.Write(obj.ToString());
                this.mBuffer.Write("</");
                this.mBuffer.Write(sElement);
                this.mBuffer.Write('>');
            }
        }
		
        #endregion

        #endregion
    }

    /// <summary>
    /// Memory stream written as text through its own StreamWriter, which uses that class's default
    /// UTF-8 encoding. ToString decodes the same way.
    /// </summary>
    public class TextStream : MemoryStream
    {
        private StreamWriter mWriter;

        public TextStream()
            : base()
        {
            this.mWriter = new StreamWriter(this);
        }

        public TextStream(int nInitialCapacity)
            : base(nInitialCapacity)
        {
            this.mWriter = new StreamWriter(this);
        }

        /// <summary>
        /// Byte arrays are taken as UTF-8 text and char arrays as characters. Anything else goes to
        /// StreamWriter.Write(object), which writes its ToString.
        /// </summary>
        public void Write(object obj)
        {
            if (obj.GetType() == typeof(Byte[]))
            {
                this.mWriter.Write(System.Text.Encoding.UTF8.GetString((System.Byte[])obj));
            }
            else if (obj.GetType() == typeof(Char[]))
            {
                this.mWriter.Write(new String((Char[])obj));
            }
            else
            {
                this.mWriter.Write(obj);
            }
        }
       
        public override string ToString()
        {
            // The writer buffers internally. Without this flush, recently written text would be
            // missing from the result.
            this.mWriter.Flush();
            // GetBuffer returns the whole underlying array, which can be longer than the data, so
            // the length used comes from Position.
            byte[] aBytes = this.GetBuffer();

            // don't use 'Length' because it doesn't contract when 'SetLength(0)'
            // is used to clear the buffer
            //
            return System.Text.Encoding.UTF8.GetString(aBytes, 0, (int)this.Position);
        }
    }
}
