/*
 * Declares enums for identifier casing styles, identifier kinds and how method references are
 * written.
 */
namespace DorbeVia
{
	public enum IdentiferStyle
	{
		CamelCase, PascalCase
	}
	public enum IdentifierName
	{
		Fields, Parameters, LocalVariables
	}
	public enum MethodReferenceStyle
	{
		AlwaysUseDelegates, WhenNeededUseDelegates, AlwaysUseMethodReferences
	}
}
