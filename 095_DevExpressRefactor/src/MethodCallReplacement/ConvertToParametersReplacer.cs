/*
 * Builds document change elements that rewrite every call in a MethodCallCollection when
 * parameters are converted. Initialize clears earlier changes, reparses if the text changed, and
 * has each call transform its arguments and then recompute its paste points. Only then does it
 * build one DocChangeElement per call, holding an insertion of the call's base expressions and a
 * replacement of the chosen argument's text. Name tags in the replacement text become link ranges.
 * The collection is released in a finally block, so a second Initialize finds it null, builds no
 * changes, and still returns true.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Text;
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.Refactor.MethodCallReplacement
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class ConvertToParametersReplacer : CodeReplacer
    {
        /// <summary>
        /// Set by the constructor and nulled by CleanUp at the end of Initialize.
        /// </summary>
        private MethodCallCollection _MethodCallCollection;

        public ConvertToParametersReplacer(MethodCallCollection methodCallCollection)
            : base()
        {
            _MethodCallCollection = methodCallCollection;
        }

        private void CleanUp()
        {
            _MethodCallCollection = null;
        }

        /// <summary>
        /// Every call receives the same parameter number, converted parameters and member names.
        /// </summary>
        private void DefineMethodCallTransformations(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames)
        {
            for (int i = 0; i < _MethodCallCollection.Count; i++)
            {
                _MethodCallCollection[i].ConvertToParameters(paramNumber, convertedParameters, memberNames);
            }
        }

        // Parameters refactorings restrict the cut range and convert cut handle ranges to a normal text selection. 
        // This procedure allows to recalculate parts of the method calls relative to the paste position.
        private void DefinePastePoints()
        {
            for (int i = 0; i < _MethodCallCollection.Count; i++)
            {
                _MethodCallCollection[i].DefineSignaturePastePoints();
            }
        }

        private void AddBaseExpressionChange(DocChangeElement docChange, MethodCallRange methodCall)
        {
            // The base expressions are joined into one text and trimmed. Nothing is inserted when
            // that text is empty or the destination point is empty.
            string newText = CodeRush.StrUtil.JoinLines(methodCall.BaseExpressions);
            newText = newText.Trim();
            SourcePoint destination = methodCall.BaseExpressionsPoint;
            SmartInsertTextChange change = null;
            if (CodeRush.StrUtil.IsNullOrEmpty(newText) || destination.IsEmpty)
                return;
            change = new SmartInsertTextChange(docChange, destination, newText);
            change.StartTerminatorOptions = LineTerminatorOptions.RemoveIndentOnFirstLine;
            change.EndTerminatorOptions = LineTerminatorOptions.RemoveIndentOnFirstLine;
            docChange.AddChange(change);
        }

        private void AddParameterChange(DocChangeElement docChange, MethodCallRange methodCall, int paramNumber)
        {
            // Looked up by declaration position; a call lacking that argument gets no parameter
            // change.
            ArgumentRange argument = methodCall.GetArgumentByDeclarationNumber(paramNumber);
            if (argument == null)
                return;
            string newText = argument.Text;
            SourceRange termRange = argument.InitialRange;
            if (CodeRush.StrUtil.IsNullOrEmpty(newText) || termRange.IsEmpty)
                return;
            // InitialRange was stored against a PasteRange start, so it is mapped back to document
            // coordinates with the call's current PasteRange start.
            termRange = termRange.RestoreToDocument(methodCall.PasteRange.Start);
            // Replaces the argument's original span with its current text, which may have been
            // changed through its reference after construction.
            SmartSetTextChange change = new SmartSetTextChange(docChange, termRange, newText);
            change.StartTerminatorOptions = LineTerminatorOptions.IndentFirstLine;
            change.EndTerminatorOptions = LineTerminatorOptions.IndentFirstLine;
            change.PushStartBorder = true;
            change.PushEndBorder = false;
            docChange.AddChange(change);
        }

        /// <summary>
        /// Strips name tags from the new text. Each tag then becomes a LinkRange, placed by its
        /// start and end indices within the stripped text, with no identifier list.
        /// </summary>
        private void SetupLinks(SmartSetTextChange change)
        {
            if (change == null)
                return;
            string changeText = change.NewText;
            ArrayList tagTexts = CodeRush.StrUtil.RemoveNameTags(ref changeText);
            change.NewText = changeText;
            for (int i = 0; i < tagTexts.Count; i++)
            {
                TagText tagText = (TagText)tagTexts[i];
                string text = tagText.Text;
                SourceRange termRange = CodeRush.StrUtil.ToSourceRange(change.NewText, tagText.StartIndex, tagText.EndIndex);
                LinkRange linkRange = new LinkRange((ILinkedIdentifierList)null, termRange, text);
                change.LinkRanges.Add(linkRange);
            }
        }

        /// <summary>
        /// Entries that are not SmartSetTextChange arrive as null, and the single-change overload
        /// returns early for them.
        /// </summary>
        private void SetupLinks(DocChangeElement docChange)
        {
            int count = docChange.Changes.Count;
            for (int i = 0; i < count; i++)
            {
                SmartSetTextChange change = (docChange.Changes[i] as SmartSetTextChange);
                SetupLinks(change);
            }
        }

        private DocChangeElement GetChangeElementFromMethodCallRange(int paramNumber, MethodCallRange methodCall)
        {
            DocChangeElement docChange = null;
            // Falls back to the source file when the call has no open document.
            if (methodCall.Document == null)
            {
                docChange = new DocChangeElement(methodCall.SourceFile);
            }
            else
            {
                docChange = new DocChangeElement(methodCall.Document);
            }
            // The base expression insertion is added before the parameter change, and links are
            // set up only once both are in the element.
            AddBaseExpressionChange(docChange, methodCall);
            AddParameterChange(docChange, methodCall, paramNumber);
            SetupLinks(docChange);
            return docChange;
        }

        private void InitializeDocChangeElements(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames)
        {
            if (_MethodCallCollection == null)
                return;
            // Transformations run first and paste points second, so the changes built below read
            // ranges and text that already reflect the conversion.
            DefineMethodCallTransformations(paramNumber, convertedParameters, memberNames);
            DefinePastePoints();
            for (int i = 0; i < _MethodCallCollection.Count; i++)
            {
                DocChangeElement docChange = GetChangeElementFromMethodCallRange(paramNumber, _MethodCallCollection[i]);
                if (docChange != null)
                    AddChangeElement(docChange);
            }
        }

        public bool Initialize(int paramNumber, LanguageElementCollection convertedParameters, StringCollection memberNames)
        {
            bool result = false;
            // Cleared outside the try, so changes from an earlier run never mix with this one even
            // if parsing throws.
            ClearChangeElements();
            try
            {
                // Reparses when the text changed, so the calls work against a parse that matches
                // the buffer; any exception propagates after CleanUp.
                CodeRush.Source.ParseIfTextChanged();
                InitializeDocChangeElements(paramNumber, convertedParameters, memberNames);
                result = true;
            }
            finally
            {
                CleanUp();
            }
            return result;
        }
    }
}
