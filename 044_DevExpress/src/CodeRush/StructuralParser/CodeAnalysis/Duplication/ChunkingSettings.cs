/*
 * Holds the chunking flags that ChunkingTask tests to decide which elements become code chunks.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public class ChunkingSettings {
		private ChunkingFlags _ChunkingFlags;

		public ChunkingSettings() {
		}
		public ChunkingFlags ChunkingFlags {
			get {
				return _ChunkingFlags;
			}
			set {
				_ChunkingFlags = value;
			}
		}
	}
}
