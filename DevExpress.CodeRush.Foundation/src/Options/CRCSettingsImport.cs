using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.Options {
	/// <summary>
	/// The settings of the classic product, as read from the files its import providers name (keys are the parts joined
	/// by CRCSettingsExt.Combine).
	/// </summary>
	public interface ICRCSettings {
		bool GetBoolean(string key, bool? defaultValue = null);
	}

	/// <summary>Carries one feature's classic settings over into its options (Export(typeof(ICRCSettingsImportProvider))).</summary>
	public interface ICRCSettingsImportProvider {
		string DisplayName { get; }
		string Group { get; }
		IEnumerable<string> CRCSettingsParts(string settingsRoot);
		void Import(ICRCSettings settings, IOptionsStorageService optionsService);
	}

	public abstract class CRCSettingsImportProvider : ICRCSettingsImportProvider {
		public abstract string DisplayName { get; }
		public abstract string Group { get; }
		public abstract IEnumerable<string> CRCSettingsParts(string settingsRoot);
		public abstract void Import(ICRCSettings settings, IOptionsStorageService optionsService);
	}

	public static partial class CRCSettingsExt {
		/// <summary>A classic settings key: its parts (feature, language, section, name) joined by backslashes.</summary>
		public static string Combine(params string[] parts) {
			return string.Join("\\", parts);
		}
	}
}
