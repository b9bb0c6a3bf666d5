using DevExpress.CodeRush.StructuralParser;

#pragma warning disable 1591
namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Used to determine the category of a Token.
	/// </summary>
	public delegate string GetTokenCategoryEventHandler(Token token);
}
#pragma warning restore 1591
