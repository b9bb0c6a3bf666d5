/*
 * Lists three prompting choices; Default is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region ActionPromptOption Enumeration
	public enum ActionPromptOption { Default, PromptUser, DoNotPrompt }
	#endregion
}
