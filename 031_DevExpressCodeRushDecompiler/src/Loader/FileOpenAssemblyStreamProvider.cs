/*
 * Source of assembly streams that shows an open-assembly dialog with multiple selection. When the
 * user confirms and picks at least one path, it raises StreamAvailable with those paths and a
 * callback that opens each path, into memory if asked. Cancelling, or picking nothing, raises no
 * event.
 */
using DevExpress.CodeRush.Platform.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.Metadata;

namespace DevExpress.CodeRush.Decompiler.Loader {
	public class FileOpenAssemblyStreamProvider : IAssemblyStreamProvider {
		public void Execute() {
			Execute(string.Empty);
		}
		public void Execute(string initialDir) {
			IEnumerable<string> paths;
			if (!Extensions.OpenAssemblyDialog(out paths, initialDir, null, true))
				return;
			if (paths == null || !paths.Any())
				return;
			if (StreamAvailable != null)
				StreamAvailable(new AssemblyStreamAvailableEventArgs() { Paths = paths, PathToStream = OpenFile });
		}
		static Stream OpenFile(string path, bool useMemoryStream) {
			return path.OpenStream(useMemoryStream);
		}
		public event AssemblyStreamAvailableEventHandler StreamAvailable;
	}
	public class AssemblyStreamAvailableEventArgs {
		public IEnumerable<string> Paths;
		/// <summary>
		/// Gets a path and a flag for memory streams, and returns an open stream for that path.
		/// </summary>
		public Func<string, bool, Stream> PathToStream;
	}
}
