/*
 * Forwards text-expansion requests to one engine held in a static field, so every instance of this
 * service shares it. The field stays null until the Engine setter assigns it. Reading Engine while
 * the field is null asks the loader to demand the service named "Expansions" and logs an error if
 * that demand reports failure. It then returns whatever the field holds, so callers still check
 * for null. Each Insert overload leads to one of two methods, which wrap the engine call in
 * BeginUpdate and EndUpdate of CodeRush.Source and turn engine exceptions into logged empty
 * results.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Templates;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    public partial class TextExpansionServices : Service, ITextExpansionEngine
    {
        const string StrTextCommandBegin = "TextCommandBegin";
        const string StrTextCommandEnd = "TextCommandEnd";
        /// <summary>
        /// Intermediate placeholders. The raw characters are swapped for these first, and the
        /// placeholders are swapped for the formatted commands last, so text inserted for one
        /// command character is never rewritten by the replacement for the other.
        /// </summary>
        const string StrTextCommandBeginTag = "${TextCommandBegin}$";
        const string StrTextCommandEndTag = "${TextCommandEnd}$";

        /// <summary>
        /// Assigned through the Engine setter; a second non-null assignment throws.
        /// </summary>
        static ITextExpansionEngine _Engine;
        VariableSubServices _VariableSubServices;

        internal TextExpansionServices() : base()
        {
        }

        internal static ITextExpansionEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    // The demand result is only logged; the field is returned as it stands
                    // afterward and can still be null.
                    DemandResult demandResult = CodeRush.LoaderEngine.DemandService("Expansions");
                    if ((demandResult & DemandResult.Failed) == DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand TextExpansionServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // Assigning null is always allowed, so the engine can be cleared and then set
                // again; only replacing one non-null engine with another throws.
                if ((_Engine != null) && (value != null))
                    throw new InvalidOperationException("TextExpansionServices.Engine is already set.");
                _Engine = value;
            }
        }

        /// <summary>
        /// Same name the Engine getter passes to DemandService.
        /// </summary>
        protected internal override string Name { get { return "Expansions"; } }
        public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel)
        {
            return Insert(textDoc, insertionPos, expansion, allowCancel, false);
        }
        public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion)
        {
            return Insert(textDoc, insertionPos, expansion, false, false);
        }
        /// <summary>
        /// Overloads without a document target the active text document and pass SourcePoint.Empty
        /// as the insertion position.
        /// </summary>
        public SourceRange Insert(string expansion, bool allowCancel, bool format)
        {
            return Insert(CodeRush.Documents.ActiveTextDocument, SourcePoint.Empty, expansion, allowCancel, format);
        }
        public SourceRange Insert(string expansion, bool format)
        {
            return Insert(CodeRush.Documents.ActiveTextDocument, SourcePoint.Empty, expansion, false, format);
        }
        public SourceRange Insert(string expansion)
        {
            return Insert(CodeRush.Documents.ActiveTextDocument, SourcePoint.Empty, expansion, false, false);
        }
        /// <summary>
        /// Returns SourceRange.Empty when no engine is available, when the engine returns it, or
        /// when the engine throws.
        /// </summary>
        public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel, bool format)
        {
            if (Engine == null)
                return SourceRange.Empty;

            SourceRange range = SourceRange.Empty;
            // The finally block makes EndUpdate run even when the engine throws; it receives false
            // whenever the resulting range is empty, including after a caught exception.
            CodeRush.Source.BeginUpdate();
            try
            {
                range = Engine.Insert(textDoc, insertionPos, expansion, allowCancel, format);
            }
            catch (Exception e)
            {
                Log.SendException("Exception thrown in call to InsertExpansion.", e);
                range = SourceRange.Empty;
            }
            finally
            {
                CodeRush.Source.EndUpdate(range != SourceRange.Empty);
            }
            return range;
        }
        /// <summary>
        /// Multi-point variant: the points and expansions go to the engine unchanged, and an empty
        /// array comes back when there is no engine or the engine throws.
        /// </summary>
        public SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format)
        {
            if (Engine == null)
                return new SourceRange[] { };
            SourceRange[] ranges = new SourceRange[] { };
            CodeRush.Source.BeginUpdate();
            try
            {
                ranges = Engine.Insert(document, insertionPoints, expansions, allowCancel, format);
            }
            catch (Exception ex)
            {
                Log.SendException("Exception thrown in call to CodeRush.TextExpansions.Insert.", ex);
                ranges = new SourceRange[] { };
            }
            finally
            {
                // EndUpdate receives true only if at least one range came back.
                CodeRush.Source.EndUpdate(ranges.Length > 0);
            }
            return ranges;
        }
        public void BeginExpansion()
        {
            if (Engine != null)
                Engine.BeginExpansion();
        }
        public void CancelExpansion()
        {
            if (Engine != null)
                Engine.CancelExpansion();
        }
        public void EndExpansion()
        {
            if (Engine != null)
                Engine.EndExpansion();
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ClearTextFieldsInActiveDocument()
        {
            if (Engine != null)
                Engine.ClearTextFieldsInActiveDocument();
        }
        /// <summary>
        /// Null or empty input is returned unchanged.
        /// </summary>
        public string EscapeExpansionCharacters(string expansion)
        {
            if (string.IsNullOrEmpty(expansion))
                return expansion;
            string beginTag = CodeRush.TextCommands.Format(StrTextCommandBegin);
            string endTag = CodeRush.TextCommands.Format(StrTextCommandEnd);
            // Placeholder pass first; see the tag constants for why the swap happens in two
            // stages.
            expansion = expansion.Replace(CodeRush.Constants.TextCommandBegin.ToString(), StrTextCommandBeginTag);
            expansion = expansion.Replace(CodeRush.Constants.TextCommandEnd.ToString(), StrTextCommandEndTag);
            expansion = expansion.Replace(StrTextCommandBeginTag, beginTag);
            expansion = expansion.Replace(StrTextCommandEndTag, endTag);
            return expansion;
        }
        public VariableSubServices Variables
        {
            get
            {
                // Created lazily on first access and then kept for the life of this instance.
                if (_VariableSubServices == null)
                    _VariableSubServices = new VariableSubServices();
                return _VariableSubServices;
            }
        }
        public bool IsExpanding
        {
            get
            {
                // Testing the field first means asking whether an expansion is running never
                // triggers the loader demand in the Engine getter while no engine has been set.
                if (_Engine == null)
                    return false;
                return (Engine != null) ? Engine.IsExpanding : false;
            }
        }
        public TextExpansionHelper CurrentHelper
        {
            get
            {
                // Same field check as IsExpanding, so reading the current helper never triggers a
                // loader demand.
                if (TextExpansionServices._Engine == null)
                    return null;
                return (Engine != null) ? Engine.CurrentHelper : null;
            }
        }
    }
}
