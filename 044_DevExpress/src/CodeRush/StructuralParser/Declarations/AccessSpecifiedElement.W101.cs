namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The same members as w100's AccessSpecifiedElement.W100.cs (create overload): keep one of the two files.</summary>
	public abstract partial class AccessSpecifiedElement
	{
		/// <summary>The range of the Overloads keyword (Visual Basic), set by the parser; empty without it.</summary>
		public SourceRange OverloadsRange { get; set; }
		/// <summary>The range of the sealed / NotOverridable / NotInheritable keyword, set by the parser; empty without it.</summary>
		public SourceRange SealedRange { get; set; }
		/// <summary>The range of the virtual, override or abstract keyword (Overridable, Overrides, MustOverride), set by the parser; empty without it.</summary>
		public SourceRange VirtualOverrideAbstractRange { get; set; }
	}
}
