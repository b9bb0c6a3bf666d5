/*
 * Event data pairing a metafile URI and reader with a stream; MetafileStream alone has a public
 * setter, so a handler can replace the stream while the URI and reader stay fixed.
 */
using System;
using System.IO;

namespace DevExpress.XamlTools.Common.ReaderWmf {
	public class MetafileLoadingEventArgs : EventArgs {
		public Stream MetafileStream { get; set; }
		public Uri MetafileUri { get; private set; }
		public DevExpress.XamlTools.ReaderWmf UserReaderWmf { get; private set; }
		public MetafileLoadingEventArgs(Uri metafileUri, Stream metafileStream, DevExpress.XamlTools.ReaderWmf userReaderWmf) {
			MetafileUri = metafileUri;
			MetafileStream = metafileStream;
			UserReaderWmf = userReaderWmf;
		}
	}
}
