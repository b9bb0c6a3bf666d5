using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public partial class StructureChangedEventArgs {
		/// <summary>
		/// The level of the hierarchy the changed element stands at: a file, a (nested) type, a
		/// member, or inside a member; Unknown without an element or for one outside those levels.
		/// </summary>
		public LevelType Level {
			get {
				LanguageElement element = _ModifiedElement;
				if (element == null)
					return LevelType.Unknown;
				if (element is SourceFile)
					return LevelType.File;
				if (element is TypeDeclaration)
					return element.Parent is TypeDeclaration ? LevelType.NestedType : LevelType.Type;
				if (element is Member)
					return LevelType.Member;
				for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
					if (parent is Member)
						return LevelType.InsideMember;
				return LevelType.Unknown;
			}
		}

		/// <summary>
		/// The visibility of the changed type or member; None for a change inside a member or of
		/// an element without one.
		/// </summary>
		public VisibilityType Visibility {
			get {
				LevelType level = Level;
				if (level != LevelType.Type && level != LevelType.NestedType && level != LevelType.Member)
					return VisibilityType.None;
				AccessSpecifiedElement element = _ModifiedElement as AccessSpecifiedElement;
				if (element == null)
					return VisibilityType.None;
				switch (element.Visibility) {
					case MemberVisibility.Private:
						return VisibilityType.Private;
					case MemberVisibility.Protected:
						return VisibilityType.Protected;
					case MemberVisibility.ProtectedInternal:
						return VisibilityType.ProtectedInternal;
					case MemberVisibility.Internal:
						return VisibilityType.Internal;
					case MemberVisibility.Public:
						return VisibilityType.Public;
					default:
						return VisibilityType.None;
				}
			}
		}
	}
}
