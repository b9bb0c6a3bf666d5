/*
 * Finds where a new declaration can go so that it sits above every element in a given collection.
 * GetBestInsertionPoint starts at the target's enclosing statement and climbs through parent
 * blocks via the private helpers. It stops at the first block that contains all the elements and
 * can take a new line, or at a method or accessor. It then steps back past statements that
 * continue an earlier one and returns the start of the result.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceConstant
{
	public class DeclarationHelper
	{
		#region helper methods
		private DeclarationHelper() { }

        private static bool IsMethodOrAccessor(LanguageElement element) {
			return element is Method || element is Accessor;
		}

		/// <summary>
		/// A null or empty collection counts as contained, so only structural rules limit the
		/// climb.
		/// </summary>
		private static bool BlockContainsAllElements(LanguageElement element, LanguageElementCollection references) {
			if (references == null || references.Count == 0) {
				return true;
			}

			if (element == null) {
				return false;
			}
            
			for (int i = 0; i < references.Count; i++) {
				if (!element.Contains(references[i])) {
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Returns the element itself if it is a method or accessor. Otherwise it returns the
        /// nearest ParentingStatement, method or accessor above it, or null.
        /// </summary>
        private static LanguageElement GetParentBlockOrMethodOrAccessor(LanguageElement element) {
			if (element == null) {
				return null;
			}

			if (IsMethodOrAccessor(element)) {
				return element;
			}

            LanguageElement ne = element.Parent;
			while (ne != null && !(ne is ParentingStatement)) {
				if (IsMethodOrAccessor(ne)) {
					break;
				}
				ne = ne.Parent;
			}
			return ne;
		}

        private static bool HasBlockDelimiters(LanguageElement element) {
			if (element == null) {
				return false;
			}

			if (!(element is DelimiterCapableBlock)) {
				return false;
			}

			return ((DelimiterCapableBlock)element).HasDelimitedBlock;
		}

		/// <summary>
		/// A switch body holds case sections, and a one-line If or Else has no block to take an
		/// extra statement.
		/// </summary>
		private static bool CanHoldNewDeclaration(LanguageElement element) {
			if (element is Switch) {
				return false;
			}

			if (element is If && ((If)element).IsOneLine) {
				return false;
			}

			if (element is Else && ((Else)element).IsOneLine) {
				return false;
			}

			return true;
		}

		private static bool NewDeclarationCanBeBefore(LanguageElement element) {
			if (element is Case) {
				return false;
			}

			if (element.CompletesPrevious) {
				return false;
			}

			return true;
		}
        #endregion

        public static SourcePoint GetBestInsertionPoint(LanguageElement target, LanguageElementCollection elements) {
			if (target == null) {
				return SourcePoint.Empty;
			}

			LanguageElement initialInsertionPointCandidate = target.GetParentStatementOrVariable();
			LanguageElement tempCandidate = initialInsertionPointCandidate;
			LanguageElement tempParent = GetParentBlockOrMethodOrAccessor(tempCandidate);
			// Climbs while the block lacks a referenced element, cannot hold a declaration, sits
			// right after a Case or a completing statement, or holds the candidate in its details
			// rather than its body.
			while (tempParent != null && (!BlockContainsAllElements(tempParent, elements) || !CanHoldNewDeclaration(tempParent) || !NewDeclarationCanBeBefore(tempCandidate) || tempParent.HasInDetails(tempCandidate))) {
				tempCandidate = tempParent;
				tempParent = GetParentBlockOrMethodOrAccessor(tempCandidate);
                if (IsMethodOrAccessor(tempParent)) {
					break;
				}
			}

			initialInsertionPointCandidate = tempCandidate;
			// For example, an Else candidate walks back to its If, so the declaration lands above
			// the whole if/else.
			while (initialInsertionPointCandidate != null && initialInsertionPointCandidate.CompletesPrevious) {
				initialInsertionPointCandidate = initialInsertionPointCandidate.PreviousCodeSibling;
			}

			if (initialInsertionPointCandidate == null) {
				return SourcePoint.Empty;
			}
			return initialInsertionPointCandidate.Range.Start;
		}
	}
}
