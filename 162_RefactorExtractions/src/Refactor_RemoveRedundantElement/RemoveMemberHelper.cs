using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
	class RemoveMemberHelper
	{
		/// <summary>
		/// Returns the source range that should be cut when removing the specified member.
		/// This method ensures any attributes and doccomments of the member are included if they exist.
		/// </summary>
		/// <param name="member">Member to process.</param>
		/// <returns>Source range to remove.</returns>
		public static SourceRange GetMemberCutRange(Member member)
		{
			var fullRange = member.Range;
			// Attribute sections precede the member's own range, so the first section's start
			// extends the cut upward.
			if (member.AttributeSectionsCount > 0)
				fullRange.Start = member.AttributeSections[0].Range.Start;

			XmlDocComment docComment = member.DocComment;
			// The doc comment is only used when it starts before the current start, so the result
			// always begins at the earliest of the member, its first attribute section and its doc
			// comment.
			if ((docComment != null) && (docComment.Range.Start < fullRange.Start))
				fullRange.Start = docComment.Range.Start;

			return fullRange;
		}

		/// <summary>
		/// Checks whether the specified event arguments indicate that the selection (if any) is valid for the removal refactors.
		/// The selection is valid if it covers the member's name, its range or its entire block.
		/// </summary>
		/// <param name="ea"><see cref="Member"/> refactoring event arguments.</param>
		/// <returns>True if selection is valid (or nonexistant), false otherwise.</returns>
		public static bool IsValidSelection(CheckContentAvailabilityEventArgs ea)
		{
			// Non-member elements are never offered removal.
			var member = ea.Element as Member;
			if (member == null)
				return false;

			if (ea.SelectionExists)
			{
				var selRange = ea.SelectionRange;
				// Only exact matches pass; a partial or wider selection rejects the refactor.
				if ((selRange != member.NameRange) && (selRange != member.Range) && (selRange != member.GetFullBlockCutRange()))
					return false;
			}

			return true;
		}
	}
}
