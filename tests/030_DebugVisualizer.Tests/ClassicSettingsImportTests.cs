using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Platform.Options;
using Xunit;

namespace DevExpress.CodeRush.DebugVisualizer.Tests {
	public class ClassicSettingsImportTests : IDisposable {
		// The classic product's settings as read from its files: keys as the import providers combine them.
		class ClassicSettings : ICRCSettings {
			readonly Dictionary<string, bool> values;
			public ClassicSettings(Dictionary<string, bool> values) { this.values = values; }
			public bool GetBoolean(string key, bool? defaultValue = null) {
				bool value;
				if (values.TryGetValue(key, out value))
					return value;
				if (defaultValue.HasValue)
					return defaultValue.Value;
				throw new KeyNotFoundException(key);
			}
		}

		readonly string folder = Path.Combine(Path.GetTempPath(), "classic-settings-" + Guid.NewGuid().ToString("N"));

		public void Dispose() {
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		[Fact]
		public void ClassicEnabledFlagIsImportedAndSavedKeepingTheOtherOptions() {
			var storage = new OptionsStorageService(folder);
			GeneralOptions before = storage.GetOptions<GeneralOptions>(CRCOptionLanguages.Neutral);
			Assert.True(before.Enabled);
			before.ShowBooleanConditionIcons = false;
			storage.SaveOptions(before, CRCOptionLanguages.Neutral);

			var provider = new CRCDebugVisualizerImportProvider();
			Assert.Equal(new[] { Path.Combine("Editor", "Debug", "Visualizer.xml") }, provider.CRCSettingsParts("root"));
			provider.Import(new ClassicSettings(new Dictionary<string, bool> { { "Visualizer\\Neutral\\General\\Enabled", false } }), storage);

			GeneralOptions read = new OptionsStorageService(folder).GetOptions<GeneralOptions>(CRCOptionLanguages.Neutral);
			Assert.False(read.Enabled);
			Assert.False(read.ShowBooleanConditionIcons);
		}
	}
}
