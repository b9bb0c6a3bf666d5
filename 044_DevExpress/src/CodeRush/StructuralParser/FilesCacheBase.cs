/*
 * Abstract contract for file caches: serialize and deserialize, release data by given criteria,
 * and report file counts.
 */
namespace DevExpress.CodeRush.StructuralParser {
	public abstract class FilesCacheBase {
		public abstract void SerializeCache();
		public abstract void DeserializeCache();
		public abstract void ReleaseData(MembersReleaseCriteria releaseLogic);
		public abstract int FileCount { get; }
		public abstract int FileWithDataCount { get; }
	}
}
