namespace DevExpress.CodeRush.Extensions
{
	/// <summary>The values an Intellassist extension's activation overrides (character counts) are set to by name.</summary>
	public static class ActivationOverride
	{
		/// <summary>No override: the user's minimum character count applies (only counts above zero override it).</summary>
		public const int Default = 0;
	}
}
