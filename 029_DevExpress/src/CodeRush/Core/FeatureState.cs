/*
 * Lists feature states; None is zero, which is the value of an unset field.
 */
namespace DevExpress.CodeRush.Core {
	#region FeatureState Enumeration
	public enum FeatureState { None, Enabled, Disabled, Missing }
	#endregion
}
