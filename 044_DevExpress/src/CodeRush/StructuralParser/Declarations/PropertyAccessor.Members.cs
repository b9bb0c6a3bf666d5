namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class PropertyAccessor : IHasParameters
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

		// A property's accessor holds its parameters as a method does (Visual Basic's Set(ByVal value As Integer)).
		LanguageElementCollection IHasParameters.Parameters { get { return Parameters; } }
		/// <summary>The number of parameters written on the accessor.</summary>
		public int ParameterCount { get { return ParameterList.CountOf(this); } }
		/// <summary>The parentheses of the accessor's parameter list, as the Visual Basic parser records them; empty where none is written.</summary>
		public SourceRange ParensRange { get; set; }

		/// <summary>Where an override keyword written on the accessor itself stands (C++/CLI); empty when none is written (safe rename takes it out).</summary>
		public SourceRange OverrideRange { get; set; }
		/// <summary>Where a virtual keyword written on the accessor itself stands (C++/CLI); empty when none is written.</summary>
		public SourceRange VirtualRange { get; set; }
	}
}
