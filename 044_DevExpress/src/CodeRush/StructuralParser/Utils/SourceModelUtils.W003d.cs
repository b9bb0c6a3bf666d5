namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The member that overrides or implements args.Member in args.ActiveType, as the arguments say (an explicit implementation's name calculated or not).</summary>
		public static Member ImplementMember(MemberImplementationArgs args)
		{
			return Helpers.MemberImplementationHelper.ImplementMember(args);
		}
	}
}
