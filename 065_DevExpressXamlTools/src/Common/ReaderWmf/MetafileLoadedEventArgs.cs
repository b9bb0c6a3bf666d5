/*
 * Event data pairing a metafile URI with a FrameworkElement and the reader instance; values are
 * set only through the constructor, and the parameterless one leaves all three null.
 */
using System;
using System.Windows;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class MetafileLoadedEventArgs : EventArgs {
		public Uri MetafileUri { get; private set; }
		public FrameworkElement ReadMetafile { get; private set; }
		public DevExpress.XamlTools.ReaderWmf UserReaderWmf { get; private set; }
		public MetafileLoadedEventArgs(Uri metafileUri, FrameworkElement readMetafile, DevExpress.XamlTools.ReaderWmf userReaderWmf) {
			MetafileUri = metafileUri;
			ReadMetafile = readMetafile;
			UserReaderWmf = userReaderWmf;
		}
		public MetafileLoadedEventArgs() {
		}
	}
}
