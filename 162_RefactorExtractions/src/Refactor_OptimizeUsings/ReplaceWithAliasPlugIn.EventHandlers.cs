/*
 * Handles the availability check, preview and apply events of the Replace with Alias refactoring.
 * CheckAvailability offers the refactoring only when the element is a named type reference, there
 * is no text selection, and the source file has an alias of that name. It then stores the aliased
 * text in _AliasExpansion. PreparePreview draws that stored text, so it relies on
 * CheckAvailability having run first. Apply looks up the alias declaration again, puts the
 * declaration's name in place of the reference, and clears the field afterwards.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_OptimizeUsings
{
    public partial class ReplaceWithAliasPlugIn : StandardPlugIn
    {
        #region Message Constants
        #endregion
        #region StandardPlugIn Members
        #endregion
        #region Private Members
        /// <summary>
        /// Carries the expansion text between handler calls; empty means no expansion is known.
        /// </summary>
        private string _AliasExpansion;
        #endregion
        #region Event Handlers
        private void rpReplaceWithAlias_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Reset first so a failed check leaves no expansion from an earlier element for the
            // preview to show.
            _AliasExpansion = string.Empty;
            TypeReferenceExpression typeReference = ea.Element as TypeReferenceExpression;
            if (typeReference == null)
                return;
            if (typeReference.Name == null)
                return;
            if (ea.TextView.Selection.Exists)
                return;
            SourceFile sourceFile = typeReference.FileNode;
            if (sourceFile == null)
                return;
            Expression aliasValue = sourceFile.GetAlias(typeReference.Name);
            if (aliasValue == null)
                return;
            // Taken straight from the document text of the aliased expression; for an alias A =
            // System.Text this would be System.Text.
            _AliasExpansion = ea.TextDocument.GetText(aliasValue.Range);
            ea.Availability = RefactoringAvailability.Available;
        }

        private void rpReplaceWithAlias_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            TypeReferenceExpression typeReference = ea.Element as TypeReferenceExpression;
            if (typeReference == null)
            {
                Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
                return;
            }
            NamespaceReference namespaceReference = FindNamespaceReferenceAlias(typeReference.Name);
            if (namespaceReference == null)
            {
                Log.SendErrorWithStackTrace("Can't find alias namespace reference.");
                return;
            }
            // Overwrites the value from the availability check with the alias declaration's name.
            _AliasExpansion = namespaceReference.Name;
            if (CodeRush.StrUtil.IsNullOrEmpty(_AliasExpansion))
            {
                Log.SendErrorWithStackTrace("Can't obtain alias expansion value.");
                return;
            }  
            try
            {
                // The start point is captured before deleting, so the insertion lands where the
                // reference was.
                SourcePoint sourcePoint = typeReference.Range.Start;
                ea.TextDocument.DeleteText(typeReference.Range);
                SourceRange insertedTextRange = ea.TextDocument.InsertText(sourcePoint, _AliasExpansion);
                CodeRush.Caret.MoveTo(insertedTextRange.Top);
            }
            finally
            {
                // Cleared even if editing throws, so no expansion carries over to the next
                // element.
                _AliasExpansion = string.Empty;
            }
        }

        private void rpReplaceWithAlias_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            if (ea.Element == null)
                return;
            SourceRange elementRange = ea.Element.Range;
            // Shows the stored expansion at the element's start and strikes through the text it
            // would replace.
            ea.AddCodePreview(elementRange.Top, _AliasExpansion);
            ea.AddInsertSymbol(elementRange.Top);
            ea.AddStrikethrough(elementRange);
        }
        #endregion
    }
}
