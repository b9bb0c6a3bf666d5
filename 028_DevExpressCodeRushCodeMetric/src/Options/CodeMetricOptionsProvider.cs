using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.CodeMetric.Options {
	/// <summary>
	/// The metric options, read once from the engine's options storage (defaults when it has none) and saved
	/// back to it; each save tells OptionsChanged.
	/// </summary>
	[Export(typeof(CodeMetricOptionsProvider))]
	public class CodeMetricOptionsProvider {
		CodeMetricEngineOptions options;

		[Import(AllowDefault = true)]
		public IOptionsStorageService Storage { get; set; }

		public event EventHandler<CodeMetricEngineOptions> OptionsChanged;

		public CodeMetricEngineOptions Options {
			get {
				if (options == null) {
					options = Storage?.GetOptions<CodeMetricEngineOptions>();
					if (options == null) {
						options = new CodeMetricEngineOptions();
						options.ApplyDefaults(CRCOptionLanguages.Neutral);
					}
				}
				return options;
			}
		}

		public void Save() {
			Storage?.SaveOptions(Options);
			OptionsChanged?.Invoke(this, Options);
		}
	}
}
