/*
 * Registers this CodeRush plug-in as the incremental parser engine and decides, from editor
 * events, when the active text document is reparsed incrementally, reparsed fully or left alone.
 * Text edits mark a document ChangedCommittedPoorly and, in Automatic mode, pass each deletion and
 * insertion to one shared IncrementalParser. Committed line changes raise the state to
 * ChangedCommittedInstantly, and editor idle time measured against the settings thresholds then
 * triggers the parse. The parse state stored on each TextDocument drives every decision. Settings
 * load lazily on first use and reload when the options page changes, and the parsing mode also
 * decides whether CodeRush's own parsing is suspended.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System;

namespace SolnoLia
{
    /// <summary>
    /// Handlers are wired to the plug-in's own events in the constructor, while CodeRush
    /// registration and EventNexus subscriptions wait for InitializePlugIn and are undone in
    /// FinalizePlugIn.
    /// </summary>
    public class IncParserEnginePlugIn : StandardPlugIn,IIncrementalParserEngine
    {        
        const string STR_InitializeComponent = "InitializeComponent";
        const int INT_MaxLinesCountOnPaste = 250;

        const long INT_MinTicksBetweenTextChanges = (TimeSpan.TicksPerMillisecond * 25); // 25 milliseconds
        const int INT_MaxFastChangesBeforeCache = 2;
        const int INT_MaxFastChangesThreshold = 200;
        const int INT_TextChangeEventSampleLength = 4;
        const double DBL_TextChangeMeanTimeThreshold = 0.01;
        #region private members
        /// <summary>
        /// Created once in the constructor and used by every handler, so its per-document data
        /// outlives individual documents until they are closed, removed or fully parsed.
        /// </summary>
        private IncrementalParser _IncrementalParser = null;
        /// <summary>
        /// Stays null until the Settings property is first read, so code should go through Settings
        /// rather than this field.
        /// </summary>
        private ParserSettings _Settings = null;
        private DevExpress.CodeRush.Core.Action actToggleTesting;
        #endregion
        public IncParserEnginePlugIn()
        {
            // In the constructor, the plug-in is not yet fully loaded. 
            // Any code which uses CodeRush Services or any of its Core members
            // should be located in the InitializePlugIn method instead. 
            _IncrementalParser = new IncrementalParser();
            // The parser already exists when the handlers are wired, so no handler can see a null
            // parser.
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.ParserResumed += IncParserEnginePlugIn_ParserResumed;
            EventNexus.TextExpansionsFinished += EventNexus_TextExpansionsFinished;
            CodeRush.Interfaces.RegisterIncrementalParserEngine(this);
            // This is the first read of Settings on this path, so it also creates and loads the
            // settings and applies the parsing mode.
            SetDisabledLanguages();
        }
        public override void FinalizePlugIn()
        {
            EventNexus.ParserResumed -= IncParserEnginePlugIn_ParserResumed;
            EventNexus.TextExpansionsFinished -= EventNexus_TextExpansionsFinished;
            // Teardown runs in the reverse order of InitializePlugIn, with the base class
            // finalized last.
            CodeRush.Interfaces.UnregisterIncrementalParserEngine();
            base.FinalizePlugIn();
        }
        private void SetDisabledLanguages()
        {
            // Every language is re-enabled first, so a language taken off the disabled list comes
            // back, and a missing list leaves all languages enabled.
            CodeRush.Language.EnableAllLanguages();
            if (Settings == null || Settings.DisabledLanguages == null)
                return;
            foreach (string lang in Settings.DisabledLanguages)
                CodeRush.Language.DisableLanguage(lang);
        }
        /// <summary>
        /// Designer-style setup inside BeginInit/EndInit that creates the testing toggle action and
        /// attaches every document, option, parse, idle and text event handler.
        /// </summary>
        private void InitializeComponent()
        {
            actToggleTesting = new DevExpress.CodeRush.Core.Action();

            ((System.ComponentModel.ISupportInitialize)(actToggleTesting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.actToggleTesting.ActionName = "Toggle IncParser testing";
            this.actToggleTesting.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleTesting.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleTesting.ToolbarItem.ButtonIsPressed = false;
            this.actToggleTesting.ToolbarItem.Image = null;
            this.actToggleTesting.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleTesting_Execute);

            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentClosing);
            this.DocumentSaved += new DevExpress.CodeRush.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentSaved);
            this.DocumentActivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentActivated);
            this.DocumentDeactivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.IncParserEnginePlugIn_DocumentDeactivated);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.IncParserEnginePlugIn_OptionsChanged);
            this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.IncParserEnginePlugIn_AfterParse);
            this.EditorIdle += new DevExpress.CodeRush.Core.EditorIdleEventHandler(this.IncParserEnginePlugIn_EditorIdle);
            this.TextChanged += new DevExpress.CodeRush.Core.TextChangedEventHandler(this.IncParserEnginePlugIn_TextChanged);
            this.LineChangesCommitted += IncParserEnginePlugIn_LineChangesCommitted;

            ((System.ComponentModel.ISupportInitialize)(actToggleTesting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        void IncParserEnginePlugIn_AfterParse(AfterParseEventArgs e)
        {
            // After each parse the incremental parser gets the event data so it can drop internal
            // data tied to that parse.
            _IncrementalParser.CleanUpInternalData(e);
        }
        void IncParserEnginePlugIn_DocumentActivated(DocumentEventArgs e) 
        {
            if (!(e.Document is TextDocument))
                return;

            TextDocument document = (TextDocument) e.Document;
            // When the mode is chosen automatically, each activation picks a mode for the newly
            // active document and applies it to CodeRush's parsing suspension.
            if ( Settings.AutomaticParsingMode)
            {
                Settings.AutoSelectParsingMode(document);
                UpdateParsingMode();
            }

        }
        void IncParserEnginePlugIn_DocumentClosing(DocumentEventArgs e)
        {
            // Closing discards the document's incremental state outright, while deactivation
            // removes it only if it is empty.
            if (e.Document is TextDocument)
                _IncrementalParser.DocumentClosing(e.Document as DevExpress.CodeRush.StructuralParser.IDocument);
        }
        void IncParserEnginePlugIn_DocumentDeactivated(DocumentEventArgs e)
        {
            if (e.Document is TextDocument)
                _IncrementalParser.RemoveDocumentIfEmpty(e.Document as DevExpress.CodeRush.StructuralParser.IDocument);
        }
        void IncParserEnginePlugIn_DocumentSaved(DocumentEventArgs e)
        {

            Document document = e.Document;
            // Saves made inside a compound action are ignored.
            if (!(document is TextDocument) || e.SavedByCompoundAction)
                return;

            ResetSoureUpdateCounterIfNeeded();
            TextDocument textDoc = (TextDocument)document;
            // Forces a full parse only when FullParseOnSave is set and the document has been
            // parsed before. For example, a NotParsed document with FullParseOnSave on gets
            // forceIt false and only ParseIfNeeded.
            if (Settings.ParsingMode == ParsingMode.Automatic)            
                FullParse(textDoc, Settings.FullParseOnSave && textDoc.ParseState != DocumentParseState.NotParsed);
        }
        void IncParserEnginePlugIn_OptionsChanged(OptionsChangedEventArgs e)
        {
            // Settings reload only when the parser setup page is among the changed pages.
            if (e.OptionsPages.Contains(typeof(OptParserSetup)))
                LoadSettings();
        }
        void IncParserEnginePlugIn_ParserResumed()
        {
            // When parsing resumes after an update that changed source, the active document
            // catches up without waiting for idle time.
            if (CodeRush.Source._ChangesMadeOnLastUpdate) IncrementalParseIfNeeded(CodeRush.Documents.ActiveTextDocument);
        }
        void EventNexus_TextExpansionsFinished()
        {
            // Only when FullParseAfterTemplateEpansion is set does finishing an expansion reset
            // CodeRush's source update state.
            if (Settings.FullParseAfterTemplateEpansion)
                CodeRush.Source.ResetSourceUpdate();
        }

        private void ProcessTextChangedEvent(TextChangedEventArgs e)
        {
            TextDocument document = e.TextDocument;
            if (document == null)
                return;
            // A document in the Parsing state keeps that state, so the idle path can still
            // complete it with a full parse.
            if (document.ParseState == DocumentParseState.Parsing)
                return;
            // The document is marked dirty in every mode, but only Automatic mode goes on to feed
            // the change to the incremental parser.
            UpdateDocumentParseState(document, DocumentParseState.ChangedCommittedPoorly);
            if (Settings.ParsingMode == ParsingMode.None)
                return;
            if (Settings.ParsingMode != ParsingMode.Automatic)
                return;
            _IncrementalParser.TextChanged();
            HandleTextChange(e);
        }
        private void ProcessLineChangedEvent()
        {
            // Works on the active document rather than on the document that raised the change.
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;
            if (document.ParseState == DocumentParseState.Parsing)
                return;

            if (document.ParseState == DocumentParseState.ChangedCommittedPoorly)            
                UpdateActiveDocumentParseState(DocumentParseState.ChangedCommittedInstantly);

            // Parses right away only in Automatic mode with no source update or text change
            // translation under way. Otherwise the ChangedCommittedInstantly state waits for the
            // idle path and its LineChangeCommitIdleTime threshold.
            if (Settings.ParsingMode == ParsingMode.Automatic && document.ParseState == DocumentParseState.ChangedCommittedInstantly && !CodeRush.Source.IsUpdating && !CodeRush.Source.TextChangeTranslateIsActive) 
                IncrementalParseIfNeeded(document);
        }

        void IncParserEnginePlugIn_TextChanged(TextChangedEventArgs e)
        {
            // When the host raises instant line-commit events, a change that spans several lines
            // counts as a line commit at once. For example, a three-line paste has LineCount 3 and
            // runs both steps, while typing one character runs only the text change step.
            if (CodeRush.VSSettings.HasInstantLineChangesCommittedEvent)
            {
                DevExpress.CodeRush.StructuralParser.SourceRange range = e.Insertion;
                // Replace falls through to the insertion range here.
                if (e.ChangeType == TextChangeType.Deletion)
                    range = e.Deletion;
                bool isTextChangeWithMultilineRange = (range.LineCount > 1);
                
                ProcessTextChangedEvent(e);
                if (isTextChangeWithMultilineRange)
                    ProcessLineChangedEvent();
            }
            else
            {
                ProcessTextChangedEvent(e);
            }
            
        }
        void IncParserEnginePlugIn_LineChangesCommitted(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint)
        {
            // Runs only when the host lacks instant line-commit events, because otherwise the
            // TextChanged handler already does this work.
            if (!CodeRush.VSSettings.HasInstantLineChangesCommittedEvent)
                ProcessLineChangedEvent();
        }

        void IncParserEnginePlugIn_EditorIdle(EditorIdleEventArgs ea)
        {

            if (Settings.ParsingMode== ParsingMode.None)
                return;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;
            // Only the two dirty states and Parsing continue past this point, so clean or
            // never-parsed documents cost nothing on idle.
            if ((document.ParseState == DocumentParseState.NotParsed) || (document.ParseState == DocumentParseState.Parsed))
                return;
            TriggerParseIfNeeded(ea.MillisecondsIdle);
            
            if (Settings.AutomaticParsingMode)
            {
                Settings.AutoSelectParsingMode();
                UpdateParsingMode();
            }
        }
        
        #region private functions
        /// <summary>
        /// Incremental parsing needs a language extension that supports it and a non-header
        /// SourceFile node, read through FileNodeWithoutParse.
        /// </summary>
        private bool IsSupportIncrementalParsing(TextDocument document)
        {
            if (document == null)
                return false;
            if ((document.LanguageExtension == null) || (!document.LanguageExtension.SupportsIncrementalParsing))
                return false;
            DevExpress.CodeRush.StructuralParser.SourceFile sourceFileNode = document.FileNodeWithoutParse as DevExpress.CodeRush.StructuralParser.SourceFile;
            if ((sourceFileNode == null) || (sourceFileNode.IsHeaderFile))
                return false;
            return true;
        }

        private void HandleTextChange(TextChangedEventArgs e)
        {
            HandleTextChange(_IncrementalParser, e);
        }
        private void HandleTextChange(IncrementalParser incParser,TextChangedEventArgs e)
        {
            // A Replace is handled as a deletion followed by an insertion, and any other change
            // type is ignored.
            switch (e.ChangeType)
            {
                case TextChangeType.Deletion:
                    incParser.HandleDeletion(e.TextDocument, e.Deletion);
                    break;
                case TextChangeType.Insertion:
                    incParser.HandleInsertion(e.TextDocument, e.Insertion);
                    break;
                case TextChangeType.Replace:
                    incParser.HandleDeletion(e.TextDocument, e.Deletion);
                    incParser.HandleInsertion(e.TextDocument, e.Insertion);
                    break;
            }
        }
        private bool ShouldSuppressParseForTemplateExpansion()
        {
                return CodeRush.Templates.SuppressParsingForTemplateExpansion;
        }

        /// <summary>
        /// In Automatic mode, a document stuck in Parsing is demoted and fully parsed, and any
        /// other document goes through the IncrementalParseIfNeeded guards. In None mode nothing
        /// happens.
        /// </summary>
        public void ParseDocument(TextDocument document)
        {
            if (document ==null )
                return;
            if (Settings.ParsingMode ==ParsingMode.Automatic)
            {
                if (document.ParseState == DocumentParseState.Parsing)
                {
                    UpdateDocumentParseState(document,DocumentParseState.ChangedCommittedInstantly);
                    ForceFullParsing(document);
                    return;
                }
                ForceIncrementalParsing(document);
                return;
            }
            if (Settings.ParsingMode ==ParsingMode.Full)
            {
                ForceFullParsing(document);
                return;
            }
        }


        private void TriggerParseIfNeeded(int idleTime)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            // Continues when the idle threshold has passed, or whenever the active document is in
            // Parsing regardless of time.
            if (!IsTimeToParse(idleTime) && (activeDocument == null || activeDocument.ParseState != DocumentParseState.Parsing))
                return;
            if (ShouldSuppressParseForTemplateExpansion())
                return;
            if (Settings.ParsingMode==ParsingMode.Automatic )
            {
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                if (document == null)
                    return;
                if (document.ParseState == DocumentParseState.Parsing)
                {
                    // TriggerFullParse checks the time again against the new state. For example,
                    // with idle 100 and LineChangeCommitIdleTime 500 the state only changes, and a
                    // later idle of 600 takes the incremental branch because the document is no
                    // longer Parsing.
                    UpdateDocumentParseState(document, DocumentParseState.ChangedCommittedInstantly);
                    TriggerFullParse(idleTime);
                    return;
                }
                TriggerIncrementalParse(idleTime);
                return;
            }
            if (Settings.ParsingMode ==ParsingMode.Full)
            {
                TriggerFullParse(idleTime);
                return;
            }
        }
        /// <summary>
        /// Only the two dirty states can return true, and the comparison is strict. For example,
        /// ChangeIdleTime 300 with idle 300 gives false.
        /// </summary>
        private bool IsTimeToParse(int idleTime)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            bool isTime = false;
            switch (document.ParseState)
            {
                case DocumentParseState.ChangedCommittedPoorly:
                    if (idleTime > Settings.ChangeIdleTime)
                        isTime = true;
                    break;
                case DocumentParseState.ChangedCommittedInstantly:
                    if (idleTime > Settings.LineChangeCommitIdleTime)
                        isTime = true;
                    break;
            }
            return isTime;
        }
        private void TriggerFullParse(int idleTime)
        {
            if (IsTimeToParse(idleTime))
                ForceFullParsing(CodeRush.Documents.ActiveTextDocument);
        }
        private void FullParse(Document document, bool forceIt)
        {
            if (document is TextDocument)
            {
                TextDocument textDocument = (TextDocument)document;
                // Parsing suspension is lifted only for this call, and finally restores the exact
                // earlier value even if the parse throws.
                bool bOldState = CodeRush.Source.ParsingSuspended;
                try
                {
                    CodeRush.Source.ParsingSuspended = false;
                    if (forceIt)
                    {
                        textDocument.FullParse();
                        // After a forced full parse the incremental parser's record of the
                        // document is dropped.
                        _IncrementalParser.RemoveDocument(textDocument);
                    }
                    else
                        textDocument.ParseIfNeeded();
                }
                finally
                {
                    CodeRush.Source.ParsingSuspended = bOldState;
                }
            }
        }
        
        private void ForceFullParsing(TextDocument document)
        {
            if (document == null)
                return;
            bool bOldState = CodeRush.Source.ParsingSuspended;
            try
            {
                CodeRush.Source.ParsingSuspended = false;
                document.FullParse();
                _IncrementalParser.RemoveDocument(document);
            }
            finally
            {
                // Suspension is put back only if it was on before. If it was off, it is left as
                // the parse left it.
                if (bOldState) CodeRush.Source.ParsingSuspended = true;
            }
        }
        private void ForceIncrementalParsing(TextDocument document)
        {
            IncrementalParseIfNeeded(document);
        }
        private void TriggerIncrementalParse(int idleTime)
        {
            if (IsTimeToParse(idleTime))
                ForceIncrementalParsing(CodeRush.Documents.ActiveTextDocument);
        }
        private void IncrementalParse(TextDocument document)
        {
            try
            {
                // The idle timer stays off while the incremental parser runs, so idle handlers
                // cannot start another parse mid-run. Finally resumes it even when Parse throws.
                CodeRush.DisableIdleTimer();
                _IncrementalParser.Parse(document);
                // The document is marked Parsed only when Parse returns normally, and an exception
                // leaves the dirty state for a later attempt.
                document.ParseState = DocumentParseState.Parsed;
            }
            finally
            {
                CodeRush.ResumeIdleTimer();
            }
        }
        /// <summary>
        /// Guards in order: the mode must be Automatic, no expansion or linked identifier change
        /// may be running, the document must be live and it must be dirty. Unsupported documents
        /// fall back to a full parse.
        /// </summary>
        private void IncrementalParseIfNeeded(TextDocument document)
        {
            if (Settings.ParsingMode != ParsingMode.Automatic)
                return;
            if (CodeRush.TextExpansions.IsExpanding || CodeRush.LinkedIdentifiers.Changing)
                return;
            if (ShouldSuppressParseForTemplateExpansion())
                return;
            if (document == null || document.IsDisposed || document.IsDisposing)
                return;
            if (document.ParseState == DocumentParseState.NotParsed)
                return;
            if (document.ParseState == DocumentParseState.Parsed)
                return;
            if (IsSupportIncrementalParsing(document))
                IncrementalParse(document);
            else
                ForceFullParsing(document);
        }

        /// <summary>
        /// Deletion and Replace both yield the deletion range, and only a pure insertion yields the
        /// insertion range.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceRange GetTextChangeRange(TextChangedEventArgs e)
        {
            if (e.ChangeType!= TextChangeType.Insertion)
                return e.Deletion;
            return e.Insertion;
        }
        private void ResetSoureUpdateCounterIfNeeded()
        {
            if (CodeRush.Source.IsUpdating)
                CodeRush.Source.ResetSourceUpdate();
        }
        private void LoadSettings()
        {
            // The storage object is disposed as soon as the settings are read.
            using (DecoupledStorage storage = OptParserSetup.Storage)
            {
                Settings.Load(storage);
            }
            if (Settings.AutomaticParsingMode)
                Settings.AutoSelectParsingMode();
            UpdateParsingMode();
            // Reapplied on every load, so a change to ParseCodeBlocksOnDemand takes effect without
            // a restart.
            CodeRush.Source.UsePostponedParsing = Settings.ParseCodeBlocksOnDemand;
        }
        private void UpdateParsingMode()
        {
            ResetSoureUpdateCounterIfNeeded();
            // Automatic and None suspend CodeRush's own parsing, leaving Automatic parses to this
            // plug-in's calls that briefly lift it. Any other mode lets CodeRush parse normally.
            switch (Settings.ParsingMode)
            {
                case ParsingMode.Automatic:
                case ParsingMode.None:
                    CodeRush.Source.ParsingSuspended = true;
                    break;
                default:
                    CodeRush.Source.ParsingSuspended = false;
                    break;
            }
        }

        private void UpdateActiveDocumentParseState(DocumentParseState state )
        {
            UpdateDocumentParseState(CodeRush.Documents.ActiveTextDocument, state);
        }
        /// <summary>
        /// Accepts a null document, because the active document can be absent.
        /// </summary>
        private void UpdateDocumentParseState(TextDocument document, DocumentParseState state)
        {
            if (document == null)
                return;
            document.ParseState = state;
        }
        #endregion
        #region properties
        private ParserSettings Settings
        {
            get
            {
                // The field is assigned before LoadSettings runs, so that method's own reads of
                // Settings find the instance instead of recursing.
                if (_Settings == null)
                {
                    _Settings = new ParserSettings();
                    LoadSettings();
                }
                return _Settings;
            }
        }
        #endregion

        private void actToggleTesting_Execute(ExecuteEventArgs ea)
        {
            // Flips a static flag on IncrementalParser, so the toggle is shared by every parser
            // instance.
            IncrementalParser.Testing = !IncrementalParser.Testing;
        }
    }
    /// <summary>
    /// Exception type that carries only a message.
    /// </summary>
    public class IncrementalParseFailsException : Exception
    {
        public IncrementalParseFailsException(string message) : base(message) { }
    }
}
