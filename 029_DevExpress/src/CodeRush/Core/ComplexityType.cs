/*
 * Holds one complexity kind, which is therefore also the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region ComplexityType Enumeration
	public enum ComplexityType { TimeComplexity }
	#endregion
}
