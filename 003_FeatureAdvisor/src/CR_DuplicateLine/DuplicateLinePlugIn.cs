/*
 * Adds a "DuplicateLine" editor action that inserts a copy of the current line below it, or a line
 * supplied by registered DuplicateLine extensions. The availability check and the action both run
 * GetLine, so the action is offered exactly when GetLine would return a non-empty line. GetLine
 * tries the extensions first, then the previous line (if the caret is on a blank line), then a
 * plain copy, depending on the loaded options. Three string providers increment, decrement or
 * double an integer written as 0x hex, decimal or &H hex, and keep the input's notation. Two
 * tutorial content providers build documentation through a DuplicateLineDoc whose language follows
 * the active document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;

namespace CR_DuplicateLine
{
    public class DuplicateLinePlugIn : StandardPlugIn
    {
        private DevExpress.CodeRush.Core.Action cmdDuplicateLine;
        private DevExpress.CodeRush.Extensions.StringProvider spIncInteger;
        private DevExpress.CodeRush.Extensions.StringProvider spDoubleInteger;
        private DevExpress.CodeRush.Extensions.StringProvider spDecInteger;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntDupLine;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntDuplicateLineDoc;
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntDuplicateLineDetail;
        /// <summary>
        /// Created in the constructor and kept in step with the active document's language by
        /// DocumentLanguageChanged. The tutorial content providers read from it.
        /// </summary>
        private DuplicateLineDoc _Doc;
        /// <summary>
        /// Stays null until the Options property is first read, and is replaced whenever the
        /// options page changes.
        /// </summary>
        private DuplicateLineOptions _Options;

        #region DuplicateLinePlugIn Constructor
        public DuplicateLinePlugIn()
        {
            //
            // Required by the Visual Component Designer.
            //
            InitializeComponent();
            // Must run after InitializeComponent, because it overwrites texts that
            // InitializeComponent assigns and needs the components it creates.
            LoadUserInterfaceTexT();
            _Doc = new DuplicateLineDoc();
            _Doc.Language = CodeRush.Language.Active;
        }
        //Reload the UI text from the resources
        void LoadUserInterfaceTexT()
        {
            cmdDuplicateLine.ButtonText = Loc.GetString(416, "Duplicate Line");
            actHntDupLine.Text = Loc.GetString(416, "Duplicate Line");
        }
        #endregion
        #region Component Designer Support Code
        //
        //  Required method for Visual Component Designer support.
        //  ONLY modify this code with the Component Editor.
        //
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateLinePlugIn));
            DevExpress.CodeRush.Core.Parameter _IncIntegerValue = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter _DoubleIntegerValue = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter _DecIntegerValue = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            this.cmdDuplicateLine = new DevExpress.CodeRush.Core.Action();
            this.actHntDupLine = new DevExpress.CodeRush.PlugInCore.ActionHint();
            this.spIncInteger = new DevExpress.CodeRush.Extensions.StringProvider();
            this.spDoubleInteger = new DevExpress.CodeRush.Extensions.StringProvider();
            this.spDecInteger = new DevExpress.CodeRush.Extensions.StringProvider();
            this.cntDuplicateLineDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            this.cntDuplicateLineDetail = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            ((System.ComponentModel.ISupportInitialize)(this.cmdDuplicateLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDupLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spIncInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDoubleInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDecInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdDuplicateLine
            // 
            this.cmdDuplicateLine.ActionName = "DuplicateLine";
            this.cmdDuplicateLine.ButtonText = "Duplicate Line";
            this.cmdDuplicateLine.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.cmdDuplicateLine.Description = resources.GetString("cmdDuplicateLine.Description");
            this.cmdDuplicateLine.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdDuplicateLine.ToolbarItem.ButtonIsPressed = false;
            this.cmdDuplicateLine.ToolbarItem.Image = null;
            this.cmdDuplicateLine.UseFeatureUI = false;
            this.cmdDuplicateLine.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdDuplicateLine_Execute);
            this.cmdDuplicateLine.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.cmdDuplicateLine_CheckAvailability);
            // 
            // actHntDupLine
            // 
            this.actHntDupLine.Color = System.Drawing.Color.CornflowerBlue;
            this.actHntDupLine.DisplayLimit = 4;
            this.actHntDupLine.Feature = "Code Creation";
            this.actHntDupLine.OptionsPath = null;
            this.actHntDupLine.ResetDisplayCountOnStartup = false;
            this.actHntDupLine.Text = "Duplicate Line";
            // 
            // spIncInteger
            // 
            this.spIncInteger.Description = "Increments an integer (passed as a parameter to this StringProvider) in a hex or" +
                " decimal format. The output string is the incremented value, in the same" +
                " format as the input value.";
            _IncIntegerValue.DefaultValue = "";
            _IncIntegerValue.Description = "The integer value to increment, in hexadecimal (e.g., 0xFF) or decimal format.";
            _IncIntegerValue.Name = "value";
            _IncIntegerValue.Optional = false;
            this.spIncInteger.Parameters.Add(_IncIntegerValue);
            this.spIncInteger.ProviderName = "IncInteger";
            this.spIncInteger.Register = true;
            this.spIncInteger.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spIncInteger_GetString);
            // 
            // spDoubleInteger
            // 
            this.spDoubleInteger.Description = "Doubles the value of an integer (passed as a parameter to this StringProvider) i" +
                "n a hex or decimal format. The output string is the doubled value, in the" +
                " same format as the input value.";
            _DoubleIntegerValue.DefaultValue = "";
            _DoubleIntegerValue.Description = "The integer value to double, in hexadecimal (e.g., 0xFF) or decimal format.";
            _DoubleIntegerValue.Name = "value";
            _DoubleIntegerValue.Optional = false;
            this.spDoubleInteger.Parameters.Add(_DoubleIntegerValue);
            this.spDoubleInteger.ProviderName = "DoubleInteger";
            this.spDoubleInteger.Register = true;
            this.spDoubleInteger.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spDoubleInteger_GetString);
            // 
            // spDecInteger
            // 
            this.spDecInteger.Description = "Decrements an integer (passed as a parameter to this StringProvider) in a hex or" +
                " decimal format. The output string is the decremented value, in the same for" +
                "mat as the input number.";
            _DecIntegerValue.DefaultValue = "";
            _DecIntegerValue.Description = "The integer value to decrement, in hexadecimal (e.g., 0xFF) or decimal format.";
            _DecIntegerValue.Name = "value";
            _DecIntegerValue.Optional = false;
            this.spDecInteger.Parameters.Add(_DecIntegerValue);
            this.spDecInteger.ProviderName = "DecInteger";
            this.spDecInteger.Register = true;
            this.spDecInteger.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spDecInteger_GetString);
            // 
            // cntDuplicateLineDoc
            // 
            this.cntDuplicateLineDoc.ContentName = "DuplicateLineDoc";
            this.cntDuplicateLineDoc.Description = "";
            this.cntDuplicateLineDoc.Register = true;
            this.cntDuplicateLineDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntDuplicateLineDoc_GetContent);
            // 
            // cntDuplicateLineDetail
            // 
            this.cntDuplicateLineDetail.ContentName = "DuplicateLineDetail";
            this.cntDuplicateLineDetail.Description = "";
            this.cntDuplicateLineDetail.Register = true;
            this.cntDuplicateLineDetail.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntDuplicateLineDetail_GetContent);
            // 
            // DuplicateLinePlugIn
            // 
            this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.DuplicateLinePlugIn_DocumentLanguageChanged);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.DuplicateLinePlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.cmdDuplicateLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntDupLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spIncInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDoubleInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spDecInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntDuplicateLineDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
 
        #region Methods
        /// <summary>
        /// Runs the full GetLine lookup and discards everything except whether a non-empty line
        /// came back. Extensions are therefore queried on every availability check.
        /// </summary>
        bool IsAvailable()
        {
            // GetLine reads the active view's selection, so the lookup must not run without a
            // view.
            if (CodeRush.TextViews.Active == null)
                return false;

            bool shouldInsertANewLine;
            string hintText;
            string description;
            string indent;

            string line = GetLine(out hintText, out description, out shouldInsertANewLine, out indent);
            return !string.IsNullOrEmpty(line);
        }

        #endregion

        #region cmdDuplicateLine

        private void cmdDuplicateLine_Execute(ExecuteEventArgs ea)
        {
            bool shouldInsertANewLine;
            string hintText, description, indent;
            string line = GetLine(out hintText, out description, out shouldInsertANewLine, out indent);
            // Leaving Handled false lets the host process the command when there is nothing to
            // duplicate.
            if (line == null)
            {
                ea.Handled = false;
                return;
            }
            // The comment state is read before any text is inserted, because inserting a newline
            // moves the caret.
            bool isInComment = CodeRush.Source.InsideComment || CodeRush.Caret.InsideComment;

            TextView view = CodeRush.TextViews.Active;
            if (view == null)
            {
                ea.Handled = false;
                return;
            }

            // The feature name joins the options page's full name and the hint text with a comma,
            // so each match source counts as its own feature.
            DuplicateLineFeature feature = new DuplicateLineFeature(hintText, CodeRush.Options.GetFullName(typeof(OptDuplicateLine)) + "," + hintText, description);

            if (!CodeRush.Feature.CanExecuteFeature(feature)) return;

            // Groups the newline insert and the expansion into a single undo step. The finally
            // block closes the group even if insertion throws.
            ICompoundAction compAction = view.TextDocument.NewCompoundAction("Duplicate Line", true);

            try
            {
                // This is false only when GetLine took the previous-line path: the caret is
                // already on a blank line, which receives the copy.
                if (shouldInsertANewLine)
                {
                    SourcePoint position = GetEndOfLinePoint(view);
                    view.Caret.MoveTo(position);
                    view.Caret.Insert(Environment.NewLine);
                }

                // Both branches prefix the captured indent. The branches differ only in whether
                // formatting is turned off, which happens for HTML/XML, XAML, CSS and comment
                // text.
                bool formatTE = CodeRush.CodeStyle.FormatDuplicateLine;
                if (CodeRush.Language.IsHtmlOrXml || CodeRush.Language.IsXAML
                    || isInComment || CodeRush.Language.IsCSS)
                {
                    formatTE = false;
                    line = indent + line;
                }
                else
                {
                    line = indent + line;
                }
                // The line may carry caret and block-anchor markers from SelectedText, so the
                // inserted copy ends up selected.
                CodeRush.TextExpansions.Insert(line, formatTE);
                // For JavaScript, the expansion's own formatting is followed by the IDE's
                // Edit.FormatSelection command.
                if (formatTE && CodeRush.Language.IsJavaScript)
                {
                    CodeRush.Command.Execute("Edit.FormatSelection");
                }
            }
            finally
            {
                compAction.Close();
            }

            // Shows which match produced the line. For a plain copy, hintText is empty and the
            // hint reads only the prefix.
            actHntDupLine.Text = Loc.GetString(417, "Duplicate Line: ") + hintText;
            actHntDupLine.PointToCaret();
        }


        SourcePoint GetEndOfLinePoint(TextView view)
        {
            if (view == null)
            {
                return SourcePoint.Empty;
            }
            TextViewSelection selection = view.Selection;
            if (selection == null)
            {
                return SourcePoint.Empty;
            }
            int lineToPutCaret = selection.EndLine;

            if (selection.EndLine != selection.StartLine)
            {
                TextDocument doc = view.TextDocument;
                string contentBefore, contentAfter;
                doc.GetSurroundingText(selection.LogicalRange.End, out contentBefore, out contentAfter);
                if (contentBefore.Trim() == string.Empty)
                {
                    do
                    {
                        lineToPutCaret--;
                    }
                    while (lineToPutCaret > 0 && doc.GetLine(lineToPutCaret).Trim() == string.Empty);
                }
            }
            // One past the line's length is the position after its final character.
            int charToPutCaret = view.LengthOfLine(lineToPutCaret) + 1;
            return new SourcePoint(lineToPutCaret, charToPutCaret);
        }

        /// <summary>
        /// Splits a line into its leading whitespace and its trimmed text. For example, "    foo();
        /// " gives indent "    " and returns "foo();".
        /// </summary>
        string GetTrimedCurrentLine(TextDocument doc, int currentLineIndex, out string indent)
        {
            string line = doc.GetText(currentLineIndex);
            string trimedLine = line.TrimStart();
            int indentSize = line.Length - trimedLine.Length;
            indent = line.Substring(0, indentSize);
            return trimedLine.TrimEnd();
        }

        /// <summary>
        /// Tries three sources in order. First, the extensions, given the current selection. Next,
        /// if DuplicatePreviousLine is set and the caret line is blank, the previous line. Last, if
        /// CopyLineIfNoMatchFound is set, the current or selection-start line. Returns null when
        /// none applies.
        /// </summary>
        string GetLine(out string hintText, out string description, out bool shouldInsertANewLine, out string indent)
        {
            indent = string.Empty;
            shouldInsertANewLine = true;
            hintText = string.Empty;
            description = string.Empty;
            PlugInExtension[] result = CodeRush.PlugInExtensions["DuplicateLine"];
            // With no DuplicateLine extensions registered, nothing is returned, even when the copy
            // option is on.
            if (result.Length == 0)
                return null;

            DuplicateLineEventArgs args = new DuplicateLineEventArgs(CodeRush.TextViews.Active.Selection);
            string strLineFromExtension = GetLineFromExtensions(ref hintText, ref description, result, args);
            if(!string.IsNullOrEmpty(strLineFromExtension))
                return strLineFromExtension;

            if (Options.DuplicatePreviousLine)
            {
                TextDocument doc = CodeRush.Documents.ActiveTextDocument;
                int currentLineIndex = CodeRush.Caret.Line;
                string currentTrimedLine = GetTrimedCurrentLine(doc, currentLineIndex, out indent);
                // The previous line is used only when a line index above zero exists. The blank
                // line's own indent, captured above, becomes the prefix.
                if (string.IsNullOrEmpty(currentTrimedLine) && currentLineIndex - 1 > 0)
                {
                    string strLine = doc.GetText(currentLineIndex - 1).Trim();
                    if (!string.IsNullOrEmpty(strLine))
                    {
                        shouldInsertANewLine = false;
                        // The extensions are asked again, this time with the trimmed previous
                        // line's text instead of the selection.
                        args = new DuplicateLineEventArgs(strLine);
                        strLineFromExtension = GetLineFromExtensions(ref hintText, ref description, result, args);
                        if (!string.IsNullOrEmpty(strLineFromExtension))
                            return strLineFromExtension;
                        if (Options.CopyLineIfNoMatchFound)
                            return SelectedText(strLine);
                    }
                }
            }

            if (Options.CopyLineIfNoMatchFound)
            {
                TextDocument doc = CodeRush.Documents.ActiveTextDocument;
                if (doc == null)
                    return null;
                int currentLineIndex = CodeRush.Caret.Line;

                // With a selection, its first line is copied instead of the caret's line.
                TextView view = CodeRush.TextViews.Active;
                if (view != null && view.Selection != null)
                {
                    SourceRange range = view.Selection.LogicalRange;
                    currentLineIndex = range.Start.Line;
                }

                // Overwrites any indent captured in the previous-line branch.
                string currentTrimedLine = GetTrimedCurrentLine(doc, currentLineIndex, out indent);
                if (!string.IsNullOrEmpty(currentTrimedLine))
                    return SelectedText(currentTrimedLine);
            }

            return null;
        }

        /// <summary>
        /// Returns the result of the first DuplicateLineExtension that reports Found. It skips
        /// other extension types and any extension that throws, after logging the exception. The
        /// ref parameters are changed only when a match is found.
        /// </summary>
        private static string GetLineFromExtensions(ref string hintText, ref string description, PlugInExtension[] result, DuplicateLineEventArgs args)
        {
            string resultLine;
            for (int i = 0; i < result.Length; i++)
            {
                DuplicateLineExtension dupLineExt = result[i] as DuplicateLineExtension;
                if (dupLineExt == null)
                    continue;

                try
                {
                    dupLineExt.TriggerGetDuplicateLineEvent(args);
                    if (!args.Found)
                        continue;

                    hintText = args.ActionHintText;
                    description = args.Description;
                    resultLine = args.Result;
                }
                catch (Exception exc)
                {
                    Log.SendException(exc);
                    continue;
                }

                return resultLine;
            }
            return null;
        }

        /// <summary>
        /// Surrounds the text with the caret and block-anchor text commands, so the expansion
        /// places the caret before the text and the anchor after it, selecting it.
        /// </summary>
        private string SelectedText(string text)
        {
            return DevExpress.ZenmeRix.Constants.TextCommands.Caret + text + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
        }

        #endregion

        #region String Providers
        private void spIncInteger_GetString(GetStringEventArgs ea)
        {
            ea.Value = ProcessInteger(spIncInteger.Parameters["value"].ValueAsStr, IntOperation.Inc);
        }

        private void spDoubleInteger_GetString(GetStringEventArgs ea)
        {
            ea.Value = ProcessInteger(spDoubleInteger.Parameters["value"].ValueAsStr, IntOperation.Double);
        }

        enum IntOperation
        {
            Inc,
            Dec,
            Double
        }

        /// <summary>
        /// Any other operation value returns the number unchanged.
        /// </summary>
        private int DoProcInt(int aNum, IntOperation aOperation)
        {
            switch (aOperation)
            {
                case IntOperation.Dec:
                    return aNum - 1;
                case IntOperation.Inc:
                    return aNum + 1;
                case IntOperation.Double:
                    return aNum * 2;
                default:
                    return aNum;
            }
        }

        /// <summary>
        /// Chooses the notation by pattern, applies the operation, and writes the result back in
        /// the same notation. Examples: "0xFF" incremented gives "0x100", "-5" decremented gives
        /// "-6", "&amp;hff" doubled gives "&amp;H1FE". Input that matches no pattern, or that fails
        /// to parse (such as a decimal value beyond int range), is logged if it threw and returned
        /// unchanged.
        /// </summary>
        private string ProcessInteger(string aNum, IntOperation aOperation)
        {
            try
            {
                // The "0x" prefix is matched case-sensitively, so "0XFF" matches no branch and
                // comes back unchanged.
                if (Regex.IsMatch(aNum, "^0x[0-9a-fA-F]+$"))
                {
                    string hexDigits = aNum.Substring(2);
                    int intvalue = DoProcInt(int.Parse(hexDigits, System.Globalization.NumberStyles.HexNumber), aOperation);
                    // Hex digits are always written in upper case, whatever case the input used.
                    return string.Format("0x{0:X}", intvalue);
                }
                else if (Regex.IsMatch(aNum, @"^-?\d+$"))
                {
                    int intvalue = DoProcInt(int.Parse(aNum, System.Globalization.NumberStyles.Integer), aOperation);
                    return string.Format("{0}", intvalue);
                }
                else if (Regex.IsMatch(aNum, "^(?i)&H[0-9a-f]+$"))
                {
                    string hexDigits = aNum.Substring(2);
                    int intvalue = DoProcInt(int.Parse(hexDigits, System.Globalization.NumberStyles.HexNumber), aOperation);
                    return string.Format("&H{0:X}", intvalue);
                }
            }
            catch (Exception exc)
            {
                Log.SendException(exc);
            }
            return aNum;
        }

        private void spDecInteger_GetString(GetStringEventArgs ea)
        {
            ea.Value = ProcessInteger(spDecInteger.Parameters["value"].ValueAsStr, IntOperation.Dec);
        }
        #endregion

        #region cnt*
        /// <summary>
        /// Appends the documentation generated from the current duplicate-line pattern list to
        /// whatever content is already in the result.
        /// </summary>
        private void cntDuplicateLineDoc_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            if (_Doc == null)
                return;
            DuplicateLineRegexCollection dlrc = _Doc.GetDuplicateLineList();
            ea.Result += _Doc.GetDuplicateLineDoc(dlrc);
        }

        /// <summary>
        /// Appends the detail named by the "DetailName" parameter, followed by an HTML line break.
        /// </summary>
        private void cntDuplicateLineDetail_GetContent(object aSender, TutorialContentEventArgs ea)
        {
            if (_Doc == null)
                return;
            String detailName = ea.Params["DetailName"];
            String category = ea.Params["Category"];
            ea.Result = ea.Result + _Doc.GetDuplicateLineDetail(detailName) + DevExpress.CodeRush.Core.Html.br();
        }
        #endregion

        #region Misc. events
        void DuplicateLinePlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
        {
            // An empty language name is ignored, so the document keeps its last language.
            if (ea.NewLanguage.Length > 0)
                _Doc.Language = ea.NewLanguage;
        }
        #endregion
        #region cmdDuplicateLine_CheckAvailability
        private void cmdDuplicateLine_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable();
        }
        #endregion
        /// <summary>
        /// Loads the options from storage on first access and caches them until the options page
        /// changes.
        /// </summary>
        private DuplicateLineOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }

        private void LoadOptions()
        {
            _Options = DuplicateLineOptions.Load(OptDuplicateLineSetup.Storage);
        }

        private void DuplicateLinePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when the duplicate-line setup page is among the changed pages.
            if (ea.OptionsPages.Contains(typeof(OptDuplicateLineSetup)))
                LoadOptions();
        }
    }
}
