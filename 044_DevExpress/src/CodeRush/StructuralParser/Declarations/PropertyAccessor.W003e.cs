namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class PropertyAccessor
	{
		/// <summary>
		/// The visibilities the accessor can be given of its own: those more restricted than its
		/// property's (a public property's accessor can be protected internal, internal, protected or
		/// private; a protected internal one's internal, protected or private; a protected or internal
		/// one's private; a private one's none). Null without a property.
		/// </summary>
		public MemberVisibility[] GetValidVisibilities()
		{
			if (ParentProperty == null)
				return null;
			switch (ParentProperty.Visibility)
			{
				case MemberVisibility.Public:
					return new[] { MemberVisibility.Private, MemberVisibility.Protected, MemberVisibility.Internal, MemberVisibility.ProtectedInternal };
				case MemberVisibility.ProtectedInternal:
					return new[] { MemberVisibility.Private, MemberVisibility.Protected, MemberVisibility.Internal };
				case MemberVisibility.Protected:
				case MemberVisibility.Internal:
					return new[] { MemberVisibility.Private };
				default:
					return new MemberVisibility[0];
			}
		}
	}
}
