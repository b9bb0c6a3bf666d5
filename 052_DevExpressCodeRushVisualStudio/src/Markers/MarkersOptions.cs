using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Markers.Options;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualStudio.Markers {
	/// <summary>The markers' options.</summary>
	[OptionsContainer("Editor", "Markers")]
	public class MarkersOptions : OptionsContainer {
		[Option(Description = "Drop a marker before Go To Definition and Go To Reference"), OptionDefaultValue(true)]
		public bool DropMarkerBeforeJump { get; set; }
	}

	/// <summary>The markers' options, read from the engine's options storage (defaults when it has none).</summary>
	[Export(typeof(IMarkersOptionsProvider))]
	public class MarkersOptionsProvider : IMarkersOptionsProvider {
		[Import(AllowDefault = true)]
		public IOptionsStorageService Storage { get; set; }

		public bool DropMarkerBeforeJump {
			get {
				var options = Storage?.GetOptions<MarkersOptions>();
				if (options == null) {
					options = new MarkersOptions();
					options.ApplyDefaults(null);
				}
				return options.DropMarkerBeforeJump;
			}
		}
	}
}
