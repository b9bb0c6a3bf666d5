/*
 * Works out text ranges for removing a language element, or one variable from a multi-variable
 * declaration, in the active CodeRush document. GetDeletionRange takes one of two paths. If the
 * element has a next sibling, the range runs up to that sibling. If it does not, the range stops
 * short of the parent's end. GetMultiVariableRemoveRange only computes a range, while
 * RemoveVariableFromMultipleDeclaration applies the edit with SetText. Both branch on whether the
 * variable has a previous and/or next variable in its list, and each method returns
 * SourceRange.Empty for null input or when no document is active.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	/// <summary>
	/// Provides helpers methods for deleting items
	/// </summary>
	public sealed class ElementDeletion {
		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static.
		/// </summary>
		private ElementDeletion(){}
		static SourceRange GetDeletionRangeForSibling(LanguageElement element) {
			if (element == null)
				return SourceRange.Empty;
			SourceRange result = element.Range;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return SourceRange.Empty;

			// The element must have a next sibling that is a LanguageElement, which
			// GetDeletionRange ensures by calling this only when NextSibling is not null.
			SourcePoint nextSiblingStart = (element.NextSibling as LanguageElement).RecoveredRange.Start;
			if ((result.End.Line == nextSiblingStart.Line) || (result.End.Line == (nextSiblingStart.Line - 1)))
				result.End = nextSiblingStart;
			else {
				// Otherwise the end moves to the first non-blank column of the next line; offsets
				// are 1-based, so four leading spaces give offset 5.
				string nextLine = document.GetLine(result.End.Line + 1);
				int leadingWhiteSpaceCount = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(nextLine);
				result.End = new SourcePoint(result.End.Line + 1, 1 + leadingWhiteSpaceCount);
			}

			return result;
		}
		static SourceRange GetDeletionRangeForOthers(LanguageElement element) {
			if (element == null)
				return SourceRange.Empty;

			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return SourceRange.Empty;

			SourceRange result = element.Range;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return SourceRange.Empty;

			// If the element ends on its parent's last line, stop one character before the
			// parent's end so that closing character survives; otherwise the range runs to column
			// 1 of the next line, taking the line break.
			if (result.End.Line == parent.Range.End.Line)
				result.End = new SourcePoint(parent.Range.End.Line, parent.Range.End.Offset - 1);
			else
				result.End = new SourcePoint(result.End.Line + 1, 1);
			
			// When only whitespace precedes the element on its first line, start at column 1 so
			// the indentation is removed as well.
			if (result.Start.Offset > 1) {
				string value = document.GetText(result.Start.Line, 1, result.Start.Line, result.Start.Offset);
				value = value.Trim();
				if (value.Length == 0)
					result.Start = new SourcePoint(result.Start.Line, 1);
			}
			return result;
		}
		/// <summary>
		/// Resturns a source range of an element that should be removed
		/// </summary>
		/// <param name="element">The element to be removed</param>
		/// <returns>The source range to be removed</returns>
		public static SourceRange GetDeletionRange(LanguageElement element) {
			if (element == null)
				return SourceRange.Empty;

			// Elements followed by a sibling use the sibling-based range, and last children use
			// the parent-based one.
			if (element.NextSibling != null)
				return GetDeletionRangeForSibling(element);
			else
				return GetDeletionRangeForOthers(element);
		}
		/// <summary>
		/// Returns the source range to be deleted when it is multi-variable declaration.
		/// </summary>
		/// <param name="variable">An element taht could be part of a multiple declaration.</param>
		/// <returns>A source range that should be deleted in order to remove a variable from multiple declaration.</returns>
		public static SourceRange GetMultiVariableRemoveRange(Variable variable) {
			if (variable == null)
				return SourceRange.Empty;

			LanguageElement prevVariable = variable.PreviousVariable;
			LanguageElement nextVariable = variable.NextVariable;
			// First variable in the list: start at its name so the shared type stays, and end at
			// the next sibling's start, or the next variable's start if there is no sibling.
			if ((prevVariable == null) && (nextVariable != null)) {
				return new SourceRange(
					variable.NameRange.Start,
					variable.NextSibling == null ?
						nextVariable.Range.Start :
						variable.NextSibling.Range.Start
			    );
			} else if ((prevVariable != null) && (nextVariable != null)) {
				// Middle variable: remove from its start up to the next variable's name.
				return new SourceRange(variable.Range.Start, nextVariable.NameRange.Start);
			} else if ((prevVariable != null) && (nextVariable == null)) {
				// Last variable: begin after the previous variable's name, or after its
				// initializer expression if it has one, so that initializer is kept.
				SourcePoint terminalPoint = prevVariable.NameRange.End;
				if (prevVariable is InitializedVariable && ((InitializedVariable) prevVariable).Expression != null)
					terminalPoint = ((InitializedVariable) prevVariable).Expression.Range.End;
				SourceRange result = new SourceRange(terminalPoint, variable.Range.End);
				// In Basic the range stops four characters before this variable's type range, and
				// with no type range it falls through to Empty; other languages trim one character
				// off the end.
				if (CodeRush.Language.Active == "Basic") {
					SourceRange variableTypeRange = variable.TypeRange;
					if (variableTypeRange != SourceRange.Empty)
						return new SourceRange(prevVariable.NameRange.End.Line, prevVariable.NameRange.End.Offset, variableTypeRange.Start.Line, variableTypeRange.Start.Offset - 4);
				} else
					return new SourceRange(result.Start, result.End.OffsetPoint(0, -1));
			}
			// Reached for a variable with neither neighbour, or in Basic when no type range
			// exists.
			return SourceRange.Empty;
		}
		/// <summary>
		/// Removes a variable from a multiple declarations.
		/// </summary>
		/// <param name="declaration">The variable that is part of multiple decalrations.</param>
		/// <returns>The source range that is deleted.</returns>
		public static SourceRange RemoveVariableFromMultipleDeclaration(LanguageElement declaration) {
			SourceRange result = SourceRange.Empty;
			if (declaration == null)
				return result;
			if (!(declaration is Variable))
				return result;

			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return result;

			Variable variable = declaration as Variable;
			Variable prevVariable = variable.PreviousVariable;
			Variable nextVariable = variable.NextVariable;
			if ((prevVariable == null) && (nextVariable != null)) {
				SourcePoint startPoint = variable.NameRange.Start;
				// With a function pointer type, the name is not the start point; deletion begins
				// one column past the end of the type's first detail.
				if (variable.MemberTypeReference is FunctionPointerTypeReference) {
					startPoint = ((variable.MemberTypeReference as FunctionPointerTypeReference).FirstDetail as LanguageElement).Range.End;
					startPoint.Offset += 1;
				}
				SourceRange toChange = new SourceRange(
					startPoint,
					declaration.NextSibling == null ?
						nextVariable.Range.Start :
						declaration.NextSibling.Range.Start
			    );
				// Setting the text to an empty string deletes the range, and the range that
				// SetText returns is what this method returns.
				result = document.SetText(toChange, string.Empty);
			} else if ((prevVariable != null) && (nextVariable != null)) {
				SourceRange toChange = new SourceRange(declaration.Range.Start, nextVariable.NameRange.Start);
				result = document.SetText(toChange, string.Empty);
			} else if ((prevVariable != null) && (nextVariable == null)) {
				SourcePoint terminalPoint = prevVariable.NameRange.End;
				if (prevVariable is InitializedVariable && ((InitializedVariable) prevVariable).Expression != null)
					terminalPoint = ((InitializedVariable) prevVariable).Expression.Range.End;
				else if ((prevVariable.MemberTypeReference is FunctionPointerTypeReference))
					terminalPoint = ((FunctionPointerTypeReference) prevVariable.MemberTypeReference).Range.End;
				SourceRange toChange = new SourceRange(terminalPoint, declaration.Range.End);

				// Basic gets the same range shape as in GetMultiVariableRemoveRange; other
				// languages replace the tail with ";" so the shortened declaration stays
				// terminated.
				if (CodeRush.Language.Active == "Basic") {
					SourceRange variableTypeRange = variable.TypeRange;
					if (variableTypeRange != SourceRange.Empty) {
						toChange = new SourceRange(prevVariable.NameRange.End.Line, prevVariable.NameRange.End.Offset, variableTypeRange.Start.Line, variableTypeRange.Start.Offset - 4);
						result = document.SetText(toChange, string.Empty);
					}
				} else
					result = document.SetText(toChange, ";");
			}
			return result;
		}
	}
}
