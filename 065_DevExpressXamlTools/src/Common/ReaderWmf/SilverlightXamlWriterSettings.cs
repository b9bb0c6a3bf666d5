/*
 * Configures XAML output for a chosen Silverlight version on top of the WPF defaults, rooting the
 * output in a Canvas, writing transformations as elements, setting sizes on paths and providing a
 * white fallback brush.
 */
using System;
using System.Windows.Media;
namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class SilverlightXamlWriterSettings : WpfXamlWriterSettings {
		public enum SilverlightVersionType { Silverlight_1, Silverlight_2, Silverlight_3, Silverlight_4, Silverlight_5 }
		public Brush FallbackBrush { get; set; }
		public Boolean IsSizeSetToPathElement { get; set; }
		public SilverlightVersionType SilverlightVersion { get; set; }
		public SilverlightXamlWriterSettings() {
			SilverlightVersion = SilverlightVersionType.Silverlight_5;
			Initialize();
		}
		public SilverlightXamlWriterSettings(SilverlightVersionType silverlightVersion) {
			SilverlightVersion = silverlightVersion;
			Initialize();
		}
		/// <summary>
		/// Accepts only 1 to 5, mapping each to its enum value; anything else, such as 0 or 6,
		/// throws before Initialize runs, so no object is produced.
		/// </summary>
		public SilverlightXamlWriterSettings(Int32 silverlightVersion) {
			switch(silverlightVersion) {
				case 1:
					SilverlightVersion = SilverlightVersionType.Silverlight_1;
					break;
				case 2:
					SilverlightVersion = SilverlightVersionType.Silverlight_2;
					break;
				case 3:
					SilverlightVersion = SilverlightVersionType.Silverlight_3;
					break;
				case 4:
					SilverlightVersion = SilverlightVersionType.Silverlight_4;
					break;
				case 5:
					SilverlightVersion = SilverlightVersionType.Silverlight_5;
					break;
				default:
					throw new Exception("Unknown Silverlight version: " + silverlightVersion.ToString());
			}
			Initialize();
		}
		/// <summary>
		/// Runs after the base constructor, so these values replace its defaults of an empty
		/// RootObject and WriteTransformationsAsElement false.
		/// </summary>
		private void Initialize() {
			RootObject = "Canvas";
			IsSizeSetToPathElement = true;
			FallbackBrush = Brushes.White;
			WriteTransformationsAsElement = true;
		}
	}
}
