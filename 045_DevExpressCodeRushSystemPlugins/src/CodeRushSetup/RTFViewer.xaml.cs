/*
 * User control that shows a rich-text description from an RTF file embedded in this assembly.
 * RTFUri names the file and is read once, when the control loads. LoadRTF replaces the box's
 * content and then restyles all of it. A Document assigned instead is pushed straight into the
 * inner rich text box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Reflection;
using System.IO;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup {
	public partial class RTFViewer : UserControl {
		/// <summary>
		/// The change callback is empty, so a new RTFUri set after Loaded does not reload the text.
		/// </summary>
		public static readonly DependencyProperty RTFUriProperty = DependencyProperty.Register("RTFUri", typeof(string), typeof(RTFViewer),
		new PropertyMetadata("",
			delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			}
		));
		/// <summary>
		/// Setting Document replaces the inner box's FlowDocument directly and bypasses RTF
		/// loading.
		/// </summary>
		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(FlowDocument), typeof(RTFViewer),
			new PropertyMetadata(null,
				delegate(DependencyObject d, DependencyPropertyChangedEventArgs e) {
					RTFViewer viewer = d as RTFViewer;
					if (viewer != null)
						viewer.rtfDescription.Document = e.NewValue as FlowDocument;
				}
			));
		public RTFViewer() {
			InitializeComponent();
			Loaded += new RoutedEventHandler(RTFViewer_Loaded);
		}
		private void RTFViewer_Loaded(object sender, RoutedEventArgs e) {
			LoadRTF(RTFUri);
		}
		private void LoadRTF(string rtfFileName) {
			if (string.IsNullOrEmpty(rtfFileName))
				return;
			// The resource name is a fixed namespace prefix plus RTFUri, so RTFUri must match the
			// embedded name exactly. Selecting all first makes Load replace the existing content
			// instead of inserting at the caret.
			using (Stream fileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DevExpress.CodeRush.SystemPlugins.CodeRushSetup.RTFs.en_US." + rtfFileName)) {
				rtfDescription.SelectAll();
				rtfDescription.Selection.Load(fileStream, DataFormats.Rtf);		
			}
			// Reselecting after the load covers the new content. Size 12, this control's own
			// foreground and Segoe UI then override whatever the RTF specified.
			rtfDescription.SelectAll();
			rtfDescription.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, 12.0);
			rtfDescription.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, GetValue(TextElement.ForegroundProperty));
			rtfDescription.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily("Segoe UI"));
		}
		public string RTFUri {
			get { return (string)GetValue(RTFUriProperty); }
			set { SetValue(RTFUriProperty, value); }
		}
		public FlowDocument Document {
			get { return (FlowDocument)GetValue(DocumentProperty); }
			set { SetValue(DocumentProperty, value); }
		}
	}
}
