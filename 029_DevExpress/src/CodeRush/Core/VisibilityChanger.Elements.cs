using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class VisibilityChanger {
		public void ChangeVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility) {
			if (element == null)
				return;
			ChangeVisibility(new AccessSpecifiedElement[] { element }, newVisibility);
		}
		/// <summary>The given elements whose visibility can change (members, accessors, types), each once; null when none.</summary>
		public DelimiterCapableBlock[] GetElementsEligibleForChange(LanguageElement[] elements) {
			if (elements == null)
				return null;
			List<DelimiterCapableBlock> result = new List<DelimiterCapableBlock>();
			foreach (LanguageElement element in elements) {
				AccessSpecifiedElement candidate = element as AccessSpecifiedElement;
				if (candidate != null && !result.Contains(candidate) && CanChangeVisibility(candidate))
					result.Add(candidate);
			}
			return result.Count > 0 ? result.ToArray() : null;
		}
		/// <summary>The nearest element at or around the given one whose visibility can change (the member the caret is in); null when none.</summary>
		public DelimiterCapableBlock[] GetElementsEligibleForChange(LanguageElement element) {
			for (LanguageElement current = element; current != null; current = current.Parent) {
				AccessSpecifiedElement candidate = current as AccessSpecifiedElement;
				if (candidate != null && CanChangeVisibility(candidate))
					return new DelimiterCapableBlock[] { candidate };
			}
			return null;
		}
	}
}
