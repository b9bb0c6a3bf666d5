/*
 * Handles the Remove Tag provider's events. CheckAvailability runs first: it clears any pending
 * attribute move, tests the caret or selection against a non-empty tag, and through the helpers
 * fills the two strikethrough ranges and possibly the attribute text and its insertion point.
 * PreparePreview draws those ranges and the pending insertion. Apply edits the document from the
 * same fields, then clears the pending insertion in a finally block so it cannot carry over to a
 * later run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using Refactor_Tags;
using DevExpress.CodeRush.Menus;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;

namespace Refactor_RemoveTag
{
    partial class RemoveTagPlugIn
    {
        #region Event Handlers
        void rpRemoveTag_Apply(object sender,DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        { 
			try
			{
				TextDocument document = (TextDocument)ea.TextDocument;
				if (document == null)
					return;

				string name = document.FullName;

				// Binding lets the insertion point and the end range follow the text as the start
				// tag and empty lines before them are deleted.
				if (!String.IsNullOrEmpty(insertedCode) && !insertionPoint.IsEmpty)
					insertionPoint.BindToCode(document);

				// The line numbers are taken eagerly, before the start range is deleted, so the
				// empty-line cleanup below works on the lines the start tag spanned.
				IEnumerable<int> lineNumbers = GetStartTagLineNumbers().ToArray();

				// Equal ranges mean a single tag; one deletion removes it and the end-range step
				// below is skipped.
				bool isEmptyTag = _StrikethroughStart == _StrikethroughEnd;

				_StrikethroughEnd.BindToCode(document);
				document.DeleteText(_StrikethroughStart);

				foreach (int lineNumber in lineNumbers)
				{
					if (CodeRush.StrUtil.IsNullOrEmpty(document.GetLine(lineNumber).Trim()))
						document.DeleteLine(lineNumber);
				}

				if (!String.IsNullOrEmpty(insertedCode) && !insertionPoint.IsEmpty)
					document.InsertText(insertionPoint, insertedCode);

				// The end tag's line is read before deletion so that line can be dropped if only
				// whitespace remains.
				if (!isEmptyTag)
				{
					int line = _StrikethroughEnd.Start.Line;
					document.DeleteText(_StrikethroughEnd);
					if (CodeRush.StrUtil.IsNullOrEmpty(document.GetLine(line).Trim()))
                        document.DeleteLine(line);
				}

				_StrikethroughEnd.RemoveBinding();
				insertionPoint.RemoveBinding();
			}
			finally
			{
			    insertedCode = null;
                insertionPoint = SourcePoint.Empty;
			}
        }


        private void rpRemoveTag_CheckAvailability(object sender,DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            // Pending insertion data is reset on every check so a move computed for an earlier
            // element is never applied to this one.
            insertionPoint = SourcePoint.Empty;
            insertedCode = null;
            if (IsCaretAtNonEmptyHtmlElement(ea.Element, ea.TextView.Selection))
            {
                insertedCode = GetAttributesCodeToMove(ea, out insertionPoint);
                ea.Availability = RefactoringAvailability.Available;
            }
        }

        void rpRemoveTag_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private void rpRemoveTag_PreparePreview(object sender,DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            if (!Options.ShowPreview)
                return;

            if (!_StrikethroughStart.IsEmpty)
                ea.AddStrikethrough(_StrikethroughStart);

            // When the ranges are equal, the tag is struck through only once.
            if (!_StrikethroughEnd.IsEmpty && _StrikethroughStart != _StrikethroughEnd)
                ea.AddStrikethrough(_StrikethroughEnd);

            if (!insertionPoint.IsEmpty && !String.IsNullOrEmpty(insertedCode))
                ea.AddCodePreview(insertionPoint, insertedCode);
        }
        #endregion
    }
}
