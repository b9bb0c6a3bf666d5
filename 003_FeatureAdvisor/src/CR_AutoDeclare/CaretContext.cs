/*
 * Enumerates seven context values, with None first and so the default zero value.
 */
namespace CR_AutoDeclare
{
	public enum CaretContext { None, inParameters, inCodeBlock, inClassOrStruct, inInterface, inDelegateParameters, inPropertyName }
}
