using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Changes the visibility of members through the active language: the language says which
	/// visibilities it has a keyword for; a language of visibility sections (C++) has its extension
	/// move each element to the section, any other has the element's own keyword rewritten.
	/// </summary>
	public partial class VisibilityChanger {
		/// <summary>The visibilities the active language can write.</summary>
		public MemberVisibility[] GetSupportedVisibilities(AccessSpecifiedElement element) {
			List<MemberVisibility> result = new List<MemberVisibility>();
			if (element == null)
				return result.ToArray();
			foreach (MemberVisibility visibility in Enum.GetValues(typeof(MemberVisibility))) {
				string name;
				// the enum has aliases (StaticPublic, _default): each visibility once
				if (!result.Contains(visibility) && CodeRush.Language.GetVisibility(visibility, out name))
					result.Add(visibility);
			}
			return result.ToArray();
		}
		/// <summary>
		/// Interface members and explicit interface implementations have their visibility fixed;
		/// other elements can change when the language offers more than one visibility.
		/// </summary>
		public bool CanChangeVisibility(AccessSpecifiedElement element) {
			if (element == null || element.IsExplicitInterfaceMember || element.Parent is Interface)
				return false;
			return GetSupportedVisibilities(element).Length > 1;
		}
		public void ChangeVisibility(AccessSpecifiedElement[] elementList, MemberVisibility newVisibility) {
			if (elementList == null)
				return;
			foreach (AccessSpecifiedElement element in elementList) {
				if (!CanChangeVisibility(element) || element.Visibility == newVisibility)
					continue;
				if (Array.IndexOf(GetSupportedVisibilities(element), newVisibility) < 0)
					continue;
				if (CodeRush.Language.SupportsVisibilitySections)
					CodeRush.Language.ChangeElementSectionVisibility(element, newVisibility);
				else
					ChangeVisibilityKeyword(element, newVisibility);
			}
		}
	}
}
