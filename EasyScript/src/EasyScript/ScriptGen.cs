using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace EasyScript
{
    /// <summary>
    /// Turns a template of plain text and &lt;% %&gt; code blocks into script source. Plain text is
    /// stored in a fragments table and emitted as Host.Write(out[n]); "&lt;%= expr %&gt;" becomes
    /// Host.Write(expr); #include directives are expanded inline.
    /// </summary>
    internal class ScriptGen
    {
        #region member variables

        /// <summary>
        /// The evaluation line limit below applies only while this is false.
        /// </summary>
        private bool mLicensed = true;
        private const int MAX_SCRIPT_LINES = 100;
        private StringBuilder mGen;
        private Dictionary<int, string> mFragments;
        private string mBasePath = "";
        private int mLineCount;
        /// <summary>
        /// Handler asked first for each #include path. A null result falls back to reading the file
        /// from disk.
        /// </summary>
        private RequestScriptEventHandler mRequestScript;

        // event to ask for the #include - used when ASP.Net pages are asking to
        // render page; not intended to be used when user is trying to run a script
        // to test (so as to not mess with request objects)
        //
        internal delegate string RequestScriptEventHandler(string sScriptName);

        #endregion

        /// <summary>
        /// fragments is filled with numbered text pieces that the generated code refers to as
        /// out[n]. The reference is dropped after parsing, so the caller keeps ownership.
        /// bStartInScript treats the input as already inside a code block.
        /// </summary>
        internal string GenScript(string sBasePath, string sScript, bool bStartInScript, Dictionary<int, string> fragments, string sParam)
        {
            mGen = new StringBuilder();
            this.mFragments = fragments;

            // '/' not '\'; '/' can go either way on windows (and its easier to work with in urls)
            this.mBasePath = sBasePath.Replace('\\', '/');

            // get hash of already included includes to produce more specific errors
            Dictionary<string, int> includes = new Dictionary<string, int>();
            bool bCollectingTextToOutput = false;
            // The line count restarts for each generated script, so the evaluation limit applies
            // per call.
            this.mLineCount = 0;
            ParseScript(this.mBasePath, sScript, sScript.Length, includes, 0, ref bCollectingTextToOutput, bStartInScript);
            this.mFragments = null;
            return mGen.ToString();
        }

        [Description("Fires for each #include encountered in the script being parsed")]
        internal event RequestScriptEventHandler RequestScript
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.mRequestScript += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.mRequestScript -= value; }
        }

        private void OutputText(char ch, StringBuilder sb)
        {
            // append a single character to the given buffer
            //
            sb.Append(ch);
        }

        /// <summary>
        /// Needs two characters. At the last index it returns false, so a trailing '&lt;' is kept
        /// as text.
        /// </summary>
        private bool DetectScriptStart(string sScript, int i)
        {
            // catch everything to edge
            if (i >= sScript.Length - 1)
                return (false);

            Char ch = sScript[i];
            Char ch2 = sScript[i + 1];

            return ( (ch == '<' && ch2 == '%'));

        }
        private bool DetectScriptEnd(string sScript, int i)
        {
            // catch everything to edge
            if (i >= sScript.Length - 1)
                return (false);

            Char ch = sScript[i];
            Char ch2 = sScript[i + 1];

            return (ch == '%' && ch2 == '>');
        }

        /// <summary>
        /// The id is the current count, so ids run 0, 1, 2 ... when the table starts empty.
        /// Dictionary.Add throws if that id is already present. bFirstOutput is not used.
        /// </summary>
        private void FlushAccumulator(StringBuilder sbGen, StringBuilder sCollectText, Boolean bFirstOutput)
        {
            int iId = this.mFragments.Count;
            this.mFragments.Add(iId, sCollectText.ToString());
            sCollectText.Length = 0;
            sbGen.Append(String.Format("Host.Write(out[{0}]);\r\n", iId));
        }

        /// <summary>
        /// Only space and tab count; CR and LF are handled separately as line ends.
        /// </summary>
        private bool IsWhiteSpace(char ch)
        {
            return ch == ' ' || ch == '\t';
        }

        /// <summary>
        /// Moves i past spaces and tabs. Returns false when that reaches the end of the string, so
        /// callers can index sScript[i] only after a true result.
        /// </summary>
        private bool SkipWhiteSpace(string sScript, ref int i)
        {

            // (space or tab)
            while (i < sScript.Length && IsWhiteSpace(sScript[i]))
            {
                i++;
            }

            if (i < sScript.Length)
                return true;

            return false;
        }

        /// <summary>
        /// Also clears the flag and returns false when the skip runs to the end of the string.
        /// </summary>
        private bool SkipWhiteSpaceAndCarriageReturn(string sScript, ref int i, ref bool bCollectingTextToOutput)
        {
            // (space, tab, cr, lf)
            while (i < sScript.Length && (IsWhiteSpace(sScript[i]) || sScript[i] == '\r' || sScript[i] == '\n'))
            {
                i++;
                if (i >= sScript.Length)
                {
                    bCollectingTextToOutput = false;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the text character by character. Outside a block, text collects in sCollectText;
        /// inside, code is copied to mGen. Includes call back in here recursively with
        /// bStartInScript true, so included files are parsed as code from their first character.
        /// Always returns false.
        /// </summary>
        private bool ParseScript(string sBasePath, string sScript, int nLen, Dictionary<string, int> includes, int nIncludeLevel, ref bool bCollectingTextToOutput, bool bStartInScript)
        {
            bool bParsed = false;
            int i = 0;
            bool bCollectThis = true;
            bool bExpressionStart = true;
            bool bStartOfLine = true;
            bool bOnlyWhiteSpaceOnLine = true;
            bool bExpressionMode = false;
            StringBuilder sCollectText = new StringBuilder();
            
            while (i < nLen)
            {
                // A NUL character in the input stops the whole generation with an exception.
                if (sScript[i] == 0)
                    throw new Exception("Unexpected 0 found in input stream");

                bool bScriptDetect = bStartInScript;
                if (!bStartInScript) bScriptDetect= DetectScriptStart(sScript, i);

                if (bScriptDetect)
                {
                    // are we collecting text
                    // If we haven't collect text yet, then there should never be
                    // any text collected for output prior to this script block
                    if (!bStartInScript)
                    {
                        // Pending text is emitted before the block so output keeps its order in
                        // the document.
                        if (sCollectText.Length > 0)
                            FlushAccumulator(mGen, sCollectText, bStartOfLine);

                        // skip '<%'; a '<%' that ends the text opens nothing
                        i += 2;
                        if (i >= nLen)
                            break;

                        // to detect if it's a directive
                        if (sScript[i] != '#')
                        {
                            // check for first two directive characters (in case there really is whitespace)
                            int k = i;
                            // "<%" followed only by spaces to the end of the file: the next
                            // character is kept as text instead of opening a block.
                            if (!SkipWhiteSpace(sScript, ref k))
                            {
                                OutputText(sScript[i], sCollectText);
                                i++;
                                continue;
                            }
                            // "<% =x" is handled like "<%=x". i moves to the '=' so the expression
                            // branch below starts Host.Write(.
                            if (sScript[k] == '=')
                            {
                                i = k;
                                bExpressionStart = true;
                            }
                        }
                    }

                    // A directive is tried only when the block starts on a line that has held
                    // nothing but whitespace so far.
                    if (bOnlyWhiteSpaceOnLine && ParseDirective(sBasePath, sScript, ref i, nLen, includes, ref bCollectingTextToOutput, nIncludeLevel)) continue;

                    bStartInScript = bCollectingTextToOutput = true;
                    // Entering a code block counts as one line toward the evaluation limit.
                    this.mLineCount++;
                    bool bCollectChar = false;
                    while (bStartInScript)
                    {
                        if (DetectScriptEnd(sScript, i))
                        {
                            i += 2;
                            bOnlyWhiteSpaceOnLine = bExpressionStart = bStartInScript = false;

                            // Closes an expression still open at %>, e.g. "<%=name%>" gives
                            // Host.Write(name);.
                            if (bExpressionMode)
                            {
                                this.mGen.Append(");\r\n");
                                bExpressionMode = false;
                            }

                            if (i < sScript.Length)
                            {
                                int k = i;

                                // if whitespace, it dis-assemble nicely for debugging
                                if (!SkipWhiteSpace(sScript, ref k))
                                {
                                    bCollectChar = true;
                                    break;
                                }

                                // A line break right after %> is consumed. It stays in generated
                                // code when the block began a line, and otherwise becomes part of
                                // the output text.
                                bool bNewLineHandled = (sScript[k] == '\r' && k + 1 < sScript.Length && sScript[k + 1] == '\n');
                                if (bNewLineHandled)
                                {
                                    // skip the cr/lf so code prints nicely in exe.
                                    i = k + 2;
                                    bOnlyWhiteSpaceOnLine = true;

                                    if (bStartOfLine)
                                        this.mGen.Append("\r\n");
                                    else
                                        sCollectText.Append("\r\n");
                                }
                                else if (sScript[k] == '\n')
                                {
                                    // skip the  lf so code prints nicely in exe.
                                    i = k + 1;
                                    bOnlyWhiteSpaceOnLine = true;

                                    if (bStartOfLine)
                                        this.mGen.Append("\n");
                                    else
                                        sCollectText.Append("\r\n");
                                }
                            }
                        }
                        else
                        {
                            // Each newline inside code counts toward the limit. When unlicensed,
                            // the count going past 100 throws, e.g. at the 101st line.
                            if (sScript[i] == '\n')
                            {
                                bOnlyWhiteSpaceOnLine = true;

                                // limit m/s script to only 100 lines outside
                                // services; just a little reminder at top of script code
                                //
                                if (MAX_SCRIPT_LINES > 0)
                                {
                                    this.mLineCount++;
                                    if (!this.mLicensed && this.mLineCount > MAX_SCRIPT_LINES)
                                    {
                                        string sErr = String.Format("There was no license detected and the maximum number of script lines per file ({0}) in evaluation mode has been exceeded.",
                                            MAX_SCRIPT_LINES.ToString());
                                        throw new Exception(sErr);
                                    }
                                }
                            }
                            else if (bOnlyWhiteSpaceOnLine && sScript[i] != '\r' && sScript[i] != '\n')
                            {
                                if (ParseDirective(sBasePath, sScript, ref i, nLen, includes, ref bCollectingTextToOutput, nIncludeLevel)) continue;
                            }
                            // An expression ends at the end of its line even without %>.
                            if (sScript[i] == '\n' || sScript[i] == '\r')
                            {
                                if (bExpressionMode)
                                {
                                    this.mGen.Append(");");
                                    bExpressionMode = false;
                                }
                            }

                            bCollectThis = false;
                            // Only an '=' before any other non-space character starts expression
                            // mode. Leading spaces keep the check open.
                            if (bExpressionStart)
                            {
                                if (sScript[i] == '=')
                                {
                                    bExpressionStart = false;
                                    this.mGen.Append("Host.Write");
                                    this.mGen.Append('(');
                                    bExpressionMode = true;
                                    i++;
                                }
                                else
                                {
                                    if (sScript[i] != ' ')
                                        bExpressionStart = false;
                                    bCollectThis = true;
                                }
                            }
                            else if (!DetectScriptEnd(sScript, i))
                                bCollectThis = true;

                            if (bCollectThis)
                            {
                                // '%' or '>' could be last char per file...
                                if (sScript[i] == '\n') bOnlyWhiteSpaceOnLine = true;
                                else if (sScript[i] != '\r' && !IsWhiteSpace(sScript[i]))
                                    bOnlyWhiteSpaceOnLine = false;
                                OutputText(sScript[i], this.mGen);
                                i++;
                            }

                            if (bOnlyWhiteSpaceOnLine)
                                bStartOfLine = true;

                            // Stops at end of input even while still in a block, so an unclosed
                            // final block is accepted.
                            if (i >= nLen)
                                break;

                            int k = i;
                            if (!SkipWhiteSpace(sScript, ref k))
                            {
                                bCollectChar = true;
                                break;
                            }

                            // Jumps over trailing spaces before a line end so they are not copied
                            // into the code.
                            if (sScript[k] == '\r' || sScript[k] == '\n')
                            {
                                i = k;
                            }
                        }
                    }
                    // Set when the rest of the input after %> or inside a block is only spaces.
                    // The character at i is then kept as output text.
                    if (bCollectChar)
                    {
                        OutputText(sScript[i], sCollectText);
                        i++;
                    }
                    continue;
                }
                if (bStartOfLine)
                {
                    Char ch = sScript[i];
                    if (ch != '\r' && ch != '\n')
                        bStartOfLine = IsWhiteSpace(ch);
                }

                if (!bStartOfLine)
                {
                    Char ch = sScript[i];
                    if (ch == '\n')
                        bStartOfLine = true;
                }
                // A directive outside a block is recognised only right after a newline.
                bOnlyWhiteSpaceOnLine = (sScript[i] == '\n');

                OutputText(sScript[i], sCollectText);
                i++;
            }
            // Text after the last block still becomes a fragment, so a script with no blocks
            // yields a single Host.Write(out[0]).
            if (sCollectText.Length > 0)
                FlushAccumulator(mGen, sCollectText, bStartOfLine);

            return bParsed;
        }

        /// <summary>
        /// Returns true when a directive at i was consumed, moving i past it. Otherwise i is left
        /// unchanged. Only "include" (any case) is accepted; any other name throws after the
        /// message is appended to the generated code.
        /// </summary>
        private bool ParseDirective(string sBasePath, string sScript, ref int i, int nLen, Dictionary<string, int> includes, ref bool bCollectTextToOutput, int nIncludeLevel)
        {
            bool bHandled = false;
            bool bInclude = false;

            int j = i;
            if (SkipWhiteSpace(sScript, ref j) && sScript[j] == '#')
            {
                StringBuilder sDirective = new StringBuilder();

                j++;  // skip '#'
                if (!SkipWhiteSpace(sScript, ref j))
                {
                    return bHandled;
                }

                while (j < nLen && sScript[j] != ' ' && sScript[j] != '=' && sScript[j] != '\t' && sScript[j] != '\r' && sScript[j] != '\n')
                {
                    sDirective.Append(sScript[j]);
                    j++;
                }
                if ( SkipWhiteSpace(sScript, ref j))
                {
                    String sDir = sDirective.ToString();

                    sDirective.Length = 0;
                    String sIncFile = "";

                    // collect the rest of the line
                    int e = j;
                    while (e < nLen)
                    {
                        if (sScript[e] == '\r' || sScript[e] == '\n')
                            break;
                        e++;
                    }
                    while (j < e)
                    {
                        sDirective.Append(sScript[j]);
                        j++;
                    }
                    // Quotes and '=' split the argument, and the first non-empty piece is the
                    // path. For example, #include "a.inc" gives a.inc.
                    string[] aWords = sDirective.ToString().Split("\"='".ToCharArray());
                    if (aWords.Length == 0)
                        return bHandled;

                    // strip quotes
                    string sParm = null;
                    foreach (string sW in aWords)
                    {
                        if (sW.Length > 0)
                        {
                            sParm = sW.Trim();
                            break;
                        }
                    }

                    // Okay, what do we have...
                    if (String.Compare(sDir, "include", true) == 0)
                    {
                        bInclude = true;
                        sIncFile = sParm ?? "";
                    }
                    else
                    {
                        string sErr = String.Format("Urecognized directive: {0}", sDir);
                        mGen.Append("\r\n\r\n");
                        mGen.Append(sErr);
                        throw new Exception(sErr);
                    }

                    bool bEmptyDirectiveLine = true;

                    // skip over whitespace and CR/LF as long as is possible; a directive on the
                    // last line is taken too, whether a line break follows it or not
                    if (SkipWhiteSpaceAndCarriageReturn(sScript, ref j, ref bEmptyDirectiveLine) || j >= nLen)
                    {

                        i = j;
                        bHandled = true;
                        if (!bInclude)
                        {
                            while (i < nLen)
                            {
                                if (sScript[i] != '\r' && sScript[i + 1] != '\n')
                                    break;
                                i++;
                            }
                            return bHandled;
                        }

                        // normalize the path
                        sIncFile = sIncFile.ToLower().Replace('\\', '/');

                        // reading the include from disk
                        bool bFromDisk = false;

                        string sScriptData = null;

                        // is someone else trying to fetch this path, e.g. ASP.Net hosted
                        if (!FireRequestScript(sIncFile, out sScriptData) && sScriptData != null && sScriptData.Length > 0)
                        {
                            string sErr = String.Format("Error retrieving #include script: {0}\r\n\r\n{1}", sIncFile, sScriptData);
                            mGen.Append("\r\n\r\n");
                            mGen.Append(sErr);
                            throw new Exception(sErr);
                        }

                        // No handler text means the file is read from disk.
                        bFromDisk = sScriptData == null || sScriptData.Length == 0;
                        if (bFromDisk)
                        {
                            // for the include path, the basepath is set as the default
                            // path before each include (relative to includes)
                            // e.g. we won't always be including directly from the original basepath
                            //
                            if (this.mBasePath.Length == 0)
                            {
                                // between any given include directive we have to have some 'fail-safe'
                                // documentroot so each subsequent include usually goes to a virtual root
                                // mapped directory, otherwise if we ever attempt to execute while running in
                                // m/s we will fail to get the remote rooted path...

                                string sPath = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                                this.mBasePath = sPath.Replace('\\', '/');
                                sBasePath = this.mBasePath;
                            }

                            sIncFile = MapPath(sIncFile,sBasePath);
                            if (!File.Exists(sIncFile))
                            {
                                string sErr = String.Format("Error retrieving #include script:\r\n\r\n{0}", sIncFile);
                                mGen.Append("\r\n\r\n");
                                mGen.Append(sErr);
                                throw new Exception(sErr);
                            }

                            // Detects the file encoding from its byte order mark.
                            using (StreamReader sr = new StreamReader(sIncFile, true))
                            {
                                sScriptData = sr.ReadToEnd();
                            }
                        }


                        int nStamp = 0;
                        // Holds the paths of the includes being parsed, from the outermost down.
                        // A path already present includes itself, directly or through others.
                        // Each path is taken out again when its parse ends, so the same file can be
                        // included more than once in turn.
                        if (includes.TryGetValue(sIncFile, out nStamp))
                        {
                            string sErr = String.Format("Recursive #include script:\r\n\r\n{0}", sIncFile);
                            mGen.Append("\r\n\r\n");
                            mGen.Append(sErr);
                            throw new Exception(sErr);
                        }
                        includes.Add(sIncFile, nStamp);
                        int nLast = sIncFile.LastIndexOf('/');
                        // Nested includes resolve relative to the including file's folder, e.g.
                        // c:/s/inc/a.inc gives c:/s/inc.
                        string sCurPath = nLast < 0 ? sIncFile : sIncFile.Substring(0, nLast);

                        ParseScript(sCurPath, sScriptData, sScriptData.Length, includes, ++nIncludeLevel, ref bCollectTextToOutput, true);
                        includes.Remove(sIncFile);
                        bHandled = true;
                    }
                }
            }
            
            return bHandled;
        }

        /// <summary>
        /// Never throws. A handler exception is returned as sScriptData with false, and the caller
        /// turns that into an include error.
        /// </summary>
        private bool FireRequestScript(string sIncFile, out string sScriptData)
        {
            bool bOK = false;
            try
            {
                RequestScriptEventHandler handler = this.mRequestScript;
                sScriptData = handler != null ? handler(sIncFile) : null;

                // need to test for valid returned 'null' versus no shell validated; both
                // conditions though just return null
                if (sScriptData != null) bOK = true;
            }
            catch (System.Exception ex)
            {
                sScriptData = ex.Message;
            }
            return bOK;
        }

        /// <remarks>
        /// Maps an include file path to its full path. Paths that are already
        /// rooted are returned as they are; others are resolved against the
        /// current path, honouring leading './' and '../' fragments.
        /// </remarks>
        internal string MapPath(string sIncFile, string sCurPath)
        {
            // if this was called back from a reqeust event to get the #include file
            // embedded in an ASP.Net page, the #include directive was not parsed  to
            // see if it was rooted
            //
            if (sIncFile.Length > 1)
            {
                // Drive paths ("c:...") and UNC-style "//..." are returned unchanged.
                if (sIncFile[1] == ':' || (sIncFile[0] == '/' && sIncFile[1] == '/'))
                    return sIncFile;
            }

            string sPath;

            // command is from the root of current drive (probably) or was sent
            // erroneously (which was from an ASP.Net app sending request)
            //
            // when parsing the top level script the first time (each time in-new-script is detected),
            // this should always only collect the local docRoot
            //

            if (sIncFile.Length > 0 && sIncFile[0] == '/')
            {
                // "/x" is taken from the base path: with base c:/site, "/x.inc" gives
                // c:/site/x.inc.
                sPath = this.mBasePath;
                if (sPath.Length == 0)
                {
                    sPath = sCurPath;
                    int i = sPath.IndexOf('/');
                    if (i > -1)
                    {
                        i++;
                        sPath = sPath.Substring(0, i);
                    }
                    else
                    {
                        sPath = "/";
                    }
                }
            }
            else
            {
                // leave off the ending '/', sxe we want only the path sans filename of path sans filename
                // since we get this into a folder path, there will be no trailing '/' for us to deal with
                // since we won't pass a zero-length sPath to 'MapPath'
                sPath = sCurPath;
                int nLen = sPath.Length;
                if (nLen > 1 && sPath[nLen - 1] == '/')
                    sPath = sPath.Substring(0, nLen - 1);

                // Consider relative paths...
                while (sIncFile.StartsWith("./") || sIncFile.StartsWith("../"))
                {
                    // Each leading "../" drops one folder and each "./" is removed. With current
                    // path c:/a/b, "../x.inc" gives c:/a/x.inc and "./x.inc" gives c:/a/b/x.inc.
                    if (sIncFile[0] == '.' && sIncFile[1] == '.' && sIncFile[2] == '/')
                    {
                        int k = sPath.LastIndexOf('/');
                        if (k > -1)
                        {
                            sPath = sPath.Substring(0,k);
                        }
                        sIncFile = sIncFile.Substring(3);
                    }
                    else
                    {
                        sIncFile = sIncFile.Substring(2);
                    }
                }
            }

            return PathCombineForwardSlash(sPath, sIncFile);
        }

        /// <summary>
        /// Joins with exactly one '/'. For example, "a/" + "/b" gives a/b and "a" + "b" gives a/b.
        /// An empty file returns the path unchanged.
        /// </summary>
        private string PathCombineForwardSlash(string sPath, string sFile)
        {
            if (sFile.Length > 0)
            {
                int iOffset = 0;
                int iLen = sPath.Length;
                if (iLen > 0)
                {
                    char c = sPath[iLen - 1];
                    if (c == '/' && sFile[0] == '/')
                    {
                        iOffset++;
                    }
                    else if (sPath[iLen - 1] != '/' && sFile[0] != '/')
                    {
                        sPath += '/';
                    }
                }
                sPath += sFile.Substring(iOffset);
            }

            return sPath;
        }
    }
}
