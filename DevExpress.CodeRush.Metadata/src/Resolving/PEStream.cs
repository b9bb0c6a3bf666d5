using System;
using System.IO;
using System.Threading;

namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>
	/// The stream of an assembly file, opened on first use by the given opener (as the options say:
	/// in memory or not). A file another process holds is tried again until the timeout (ms) passes.
	/// </summary>
	public class PEStream : IDisposable {
		readonly Func<string, bool, Stream> open;
		readonly IMetadataOptionProvider options;
		readonly int timeout;
		Stream stream;

		public PEStream(string path, Func<string, bool, Stream> open, IMetadataOptionProvider options, int timeout) {
			Path = path;
			this.open = open ?? MetadataExt.OpenStream;
			this.options = options;
			this.timeout = timeout;
		}
		public string Path { get; }
		public Stream Stream {
			get {
				if (stream == null)
					stream = Open();
				return stream;
			}
		}
		Stream Open() {
			DateTime giveUp = DateTime.UtcNow.AddMilliseconds(Math.Max(0, timeout));
			while (true) {
				try {
					return open(Path, options != null && options.UseMemoryStreams);
				} catch (IOException) when (File.Exists(Path) && DateTime.UtcNow < giveUp) {
					Thread.Sleep(50);
				}
			}
		}
		public void Dispose() {
			stream?.Dispose();
			stream = null;
		}
		public override string ToString() {
			return Path;
		}
	}
}
