using System;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>The language name under which options hold for every language.</summary>
	public static class CRCOptionLanguages {
		public const string Neutral = "Neutral";
	}
	public static class OptionFlags {
		public const string Neutral = CRCOptionLanguages.Neutral;
	}
	public static class OptionsPresetNames {
		public const string Neutral = CRCOptionLanguages.Neutral;
	}
	public static class OptionDefaultValueType {
		public const string Neutral = CRCOptionLanguages.Neutral;
	}

	/// <summary>Where an options container shows and how far it holds.</summary>
	public enum ContainerType {
		Neutral,
		Page,
		Folder,
		PlugIn,
		Application,
		ApplicationSpecific,
		Universal,
		Miscellaneous,
		CodeRushForRoslyn
	}

	/// <summary>Marks a property of an options container as an option the storage keeps.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class OptionAttribute : Attribute {
		public string Description { get; set; }
	}

	/// <summary>
	/// An option's value while none was saved, for a language (Neutral: every language). A type
	/// given as the value stands for a new instance of it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class OptionDefaultValueAttribute : Attribute {
		public OptionDefaultValueAttribute(object value) : this(value, CRCOptionLanguages.Neutral) {
		}
		public OptionDefaultValueAttribute(object value, string language) {
			Value = value;
			Language = language ?? CRCOptionLanguages.Neutral;
		}
		public object Value { get; }
		public string Language { get; }

		public object CreateValue() {
			Type type = Value as Type;
			return type != null ? Activator.CreateInstance(type) : Value;
		}
	}

	/// <summary>Names an options container: its category and page on the options dialog.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class OptionsContainerAttribute : Attribute {
		public OptionsContainerAttribute(string category, string pageName) : this(category, pageName, ContainerType.Neutral) {
		}
		public OptionsContainerAttribute(string category, string pageName, ContainerType containerType) {
			Category = category;
			PageName = pageName;
			ContainerType = containerType;
		}
		public string Category { get; }
		public string PageName { get; }
		public ContainerType ContainerType { get; }
	}

	/// <summary>The languages an options page applies to.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class LanguageSupportAttribute : Attribute {
		public LanguageSupportAttribute(params string[] languages) {
			Languages = languages ?? new string[0];
		}
		public string[] Languages { get; }
	}
}
