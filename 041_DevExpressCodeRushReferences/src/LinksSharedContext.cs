using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.References {
	/// <summary>
	/// Where the references' navigation started (file and position), shared by the engine that starts the navigation
	/// fields and the plug-in that commits or cancels them: cancelling goes back there.
	/// </summary>
	internal interface ILinksSharedContext {
		bool IsEmpty { get; }
		string StartFile { get; }
		int StartPos { get; }
		void Store(string startFile, int startPos);
		void Clear();
	}

	[Export(typeof(ILinksSharedContext))]
	public class LinksSharedContext : ILinksSharedContext {
		public bool IsEmpty => StartFile == null;
		public string StartFile { get; private set; }
		public int StartPos { get; private set; }
		public void Store(string startFile, int startPos) {
			StartFile = startFile;
			StartPos = startPos;
		}
		public void Clear() {
			StartFile = null;
			StartPos = 0;
		}
	}
}
