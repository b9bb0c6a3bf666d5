using System.ComponentModel.Composition;
using System.Windows.Media;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualizePlugins.TargetPicker.Options {
	/// <summary>The target picker's look: its arrow's line and fill colours (ARGB) and fill opacity (0 to 1); red, half opaque, unless the user changes them.</summary>
	[OptionsContainer(CategoryName, PageName, ContainerType.PlugIn)]
	public sealed class TargetPickerOptions : OptionsContainer {
		internal const string CategoryName = @"Editor\Target Picker";
		internal const string PageName = "Target Picker";

		[Option, OptionDefaultValue(0xFFFF0000u)]
		public uint LineColorValue {
			get { return GetProperty<uint>(() => LineColorValue); }
			set { SetProperty(() => LineColorValue, value); }
		}
		[Option, OptionDefaultValue(0xFFFF0000u)]
		public uint FillColorValue {
			get { return GetProperty<uint>(() => FillColorValue); }
			set { SetProperty(() => FillColorValue, value); }
		}
		[Option, OptionDefaultValue(0.5)]
		public double FillOpacity {
			get { return GetProperty<double>(() => FillOpacity); }
			set { SetProperty(() => FillOpacity, value); }
		}

		/// <summary>A colour from its ARGB value (alpha in the high byte).</summary>
		public static Color UIntToColor(uint value) {
			return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
		}
	}

	public interface ITargetPickerOptionsProvider {
		TargetPickerOptions Appearance { get; }
	}

	/// <summary>The target picker's options as stored, read once and again after a save changes them.</summary>
	[Export(typeof(ITargetPickerOptionsProvider))]
	sealed class TargetPickerOptionsProvider : ITargetPickerOptionsProvider {
		TargetPickerOptions options;

		[Import]
		public IOptionsStorageService OptionsService { get; set; }

		public TargetPickerOptions Appearance {
			get {
				if (options == null) {
					options = OptionsService.GetOptions<TargetPickerOptions>(CRCOptionLanguages.Neutral);
					OptionsService.OptionsChanged -= ehOptionsChanged;
					OptionsService.OptionsChanged += ehOptionsChanged;
				}
				return options;
			}
		}

		void ehOptionsChanged(object sender, OptionsChangedEventArgs e) {
			TargetPickerOptions saved = e.Get<TargetPickerOptions>();
			if (saved != null)
				options = saved;
		}
	}
}
