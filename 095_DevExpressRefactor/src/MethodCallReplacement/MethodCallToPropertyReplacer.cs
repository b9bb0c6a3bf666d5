/*
 * Rewrites each call site in a MethodCallCollection as a property access, using the change-element
 * list of the CodeReplacer base class. Initialize checks that the collection is present and not
 * empty. It then clears earlier change elements, reparses changed source and builds one
 * DocChangeElement per call range. Finally it drops the collection, so a second Initialize on the
 * same instance returns false.
 */
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using System;

namespace DevExpress.Refactor.MethodCallReplacement
{
	public class MethodCallToPropertyReplacer : CodeReplacer
	{
		/// <summary>
		/// Set by the constructor and cleared after the first initialization attempt, even when
		/// that attempt throws.
		/// </summary>
		private MethodCallCollection _MethodCallCollection;

		public MethodCallToPropertyReplacer(MethodCallCollection methodCallCollection)
            : base()
		{
			_MethodCallCollection = methodCallCollection;
		}

		/// <summary>
		/// Returns an empty string for a null range. Otherwise it returns the range's buffer text,
		/// which is read only after DefineToPropertyTransformation has run on that range.
		/// </summary>
		private string GetPropertyExpansion(MethodCallRange methodCallRange)
		{
            if (methodCallRange == null)
                return String.Empty;

            return methodCallRange.TextBuffer.Text;
		}

		/// <summary>
		/// DefineToPropertyTransformation must run first, because the expansion text and paste
		/// range are read afterwards. When the out flag is false, a plain text replacement is used.
		/// When it is true, a smart change wraps a single line in a block, adds a leading space if
		/// needed and adds a trailing newline if needed.
		/// </summary>
		private Change GetToPropertyChange(DocChangeElement parent, MethodCallRange methodCallRange, string newReferencesName)
		{
            bool makesocarina;
            methodCallRange.DefineToPropertyTransformation(newReferencesName, out makesocarina);

            string expansion = GetPropertyExpansion(methodCallRange);
            DevExpress.CodeRush.StructuralParser.SourceRange pasteRange = methodCallRange.PasteRange;

            SetTextChange change = null;

            if (!makesocarina)
                change = new SetTextChange(parent, pasteRange, expansion);
            else
            {
                SmartSetTextChange sChange = new SmartSetTextChange(parent, pasteRange, expansion);
                
                sChange.AddBlockIfSingleLine = true;
                sChange.StartTerminatorOptions = LineTerminatorOptions.SpaceIfNeeded;
                sChange.EndTerminatorOptions = LineTerminatorOptions.NewlineIfNeeded;

                change = sChange;
            }
            return change;
		}

		/// <summary>
		/// Targets the open document when there is one and falls back to the source file otherwise.
		/// Returns null for a null range. Each element it returns carries exactly one change.
		/// </summary>
		private DocChangeElement GetChangeElementFromMethodCallRange(MethodCallRange methodCallRange, string newReferenceName)
		{
            if (methodCallRange == null)
                return null;

            DocChangeElement result = null;
            if (methodCallRange.Document == null)
                result = new DocChangeElement(methodCallRange.SourceFile);
            else
                result = new DocChangeElement(methodCallRange.Document);

            Change change = GetToPropertyChange(result, methodCallRange, newReferenceName);
            result.AddChange(change);

            return result;
		}

		/// <summary>
		/// Ranges that yield no change element are skipped, so the element count can be lower than
		/// the collection count.
		/// </summary>
		private void InitializeDocChangeElements(string newReferenceName)
		{
			for (int index = 0; index < _MethodCallCollection.Count; index++)
			{
				DocChangeElement change = GetChangeElementFromMethodCallRange(_MethodCallCollection[index], newReferenceName);

                if (change != null)
					AddChangeElement(change);
			}
		}

		/// <summary>
		/// Returns true only when every element was built. If building throws, cleanup still runs
		/// and the exception reaches the caller instead of a false result.
		/// </summary>
		private bool InitializeChages(string newReferencesName)
		{
            bool success = false;
			ClearChangeElements();
			try
            {
				DevExpress.CodeRush.Core.CodeRush.Source.ParseIfTextChanged();
				
				InitializeDocChangeElements(newReferencesName);
                success = true;
            }
            finally
            {
			    CleanUp();
            }

			return success;
		}

        private void CleanUp()
        {
            _MethodCallCollection = null;
        }

        /// <summary>
        /// Passes an empty string as the new reference name.
        /// </summary>
        public bool Initialize()
		{
			return Initialize(String.Empty);
		}

        public bool Initialize(string newReferencesName)
		{
			// Returns false for a missing or empty collection, which includes one already released
			// by an earlier call.
			if (_MethodCallCollection == null || _MethodCallCollection.Count == 0)
				return false;

			return InitializeChages(newReferencesName);
		}
    }
}
