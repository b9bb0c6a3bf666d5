namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>
		/// The index of the element's visibility icon in the source model image strip (the strip's
		/// order as the member icons' visibility menu gives it: public 109, protected internal 36,
		/// internal 28, protected 35, private 33); -1 for a visibility with no icon.
		/// </summary>
		public int GetVisibilityImageIndex()
		{
			switch (Visibility)
			{
				case MemberVisibility.Public:
					return 109;
				case MemberVisibility.ProtectedInternal:
				case MemberVisibility.ProtectedFriend:
				case MemberVisibility.FamilyOrAssembly:
					return 36;
				case MemberVisibility.Internal:
				case MemberVisibility.Friend:
				case MemberVisibility.Assembly:
					return 28;
				case MemberVisibility.Protected:
				case MemberVisibility.Family:
					return 35;
				case MemberVisibility.Private:
					return 33;
				default:
					return -1;
			}
		}
	}
}
