/*
 * Applies the same overrides as the Silverlight settings but without a version: Canvas root,
 * transformations as elements, sizes on paths and a white fallback brush.
 */
using System;
using System.Windows.Media;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class WinRtXamlWriterSettings : WpfXamlWriterSettings {
		public Brush FallbackBrush { get; set; }
		public Boolean IsSizeSetToPathElement { get; set; }
		public WinRtXamlWriterSettings() {
			Initialize();
		}
		private void Initialize() {
			RootObject = "Canvas";
			IsSizeSetToPathElement = true;
			FallbackBrush = Brushes.White;
			WriteTransformationsAsElement = true;
		}
	}
}
