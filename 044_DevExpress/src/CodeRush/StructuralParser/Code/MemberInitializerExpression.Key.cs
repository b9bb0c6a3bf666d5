namespace DevExpress.CodeRush.StructuralParser
{
	public partial class MemberInitializerExpression
	{
		/// <summary>A Visual Basic anonymous type's member written with Key: its equality and hash code read it (the parser sets it).</summary>
		public bool IsKey { get; set; }
	}
}
