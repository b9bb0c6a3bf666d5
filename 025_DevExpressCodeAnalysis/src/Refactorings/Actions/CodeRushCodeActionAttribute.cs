using System;
using System.Reflection;

namespace DevExpress.CodeAnalysis.Refactorings.Actions {
	/// <summary>
	/// The branding icons the light bulb can show beside the engine's actions (each an image of the Wpf assembly by the
	/// value's name). No action of the engine names one yet.
	/// </summary>
	public enum BrandingIconTypes {
	}

	/// <summary>
	/// Marks a light-bulb action (or code action, or provider) as the engine's: the light bulb's menu groups, sorts and
	/// brands such actions (with the icon given, when one is).
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class CodeRushCodeActionAttribute : Attribute {
		public BrandingIconTypes? BrandingIcon { get; set; }

		public static CodeRushCodeActionAttribute GetAttribute(Type type) {
			return type?.GetCustomAttribute<CodeRushCodeActionAttribute>(false);
		}
		public static BrandingIconTypes? GetBrandingIcon(Type type) {
			return GetAttribute(type)?.BrandingIcon;
		}
	}
}
