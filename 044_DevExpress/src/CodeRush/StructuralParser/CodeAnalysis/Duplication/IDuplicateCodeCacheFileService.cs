/*
 * Gets file signatures and builds a cache file system under a storage path.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	public interface IDuplicateCodeCacheFileService {
		FileSignature GetSignature(string fileName);
		CacheFileSystem CreateCacheFileSystem(string baseStoragePath);
	}
}
