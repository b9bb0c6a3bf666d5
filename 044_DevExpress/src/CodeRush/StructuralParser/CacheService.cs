/*
 * Declares the contracts for caching type members in files: a provider of data and index streams
 * with BeginAccess and EndAccess calls, a cached type whose members can be released and set again,
 * and a provider that saves a type's members and loads them back.
 */
using System.Collections.Generic;
using System.IO;
#pragma warning disable IDE1006 
namespace DevExpress.CodeRush.StructuralParser {
	public interface ICacheFileSystemStreamProvider {
		Stream CreateDataStream();
		Stream CreateIndexStream();
		void DeleteStreams();
		void BeginAccess();
		void EndAccess();
	}
	public interface ICachedMemberType {
		bool CanReleaseMembers();
		void ReleaseMembers();
		void SetMembers(IElementCollection members);
		ITextRangeCollection GetRangesInFile(string fileName);
		List<string> GetFiles();
		IMemberElementCollection Members { get; }
		bool MembersAreReleased { get; }
		bool MembersAreReleasedWithoutLock { get; }
		TypeMembersManager MembersManager { get; }
		TextRange FirstRange { get; }
		string FullName { get; }
	}
	public interface IFileCacheProvider {
		IElementCollection LoadMembers(ICachedMemberType memberType);
		void SaveMembers(ICachedMemberType type);
	}
}
#pragma warning restore IDE1006 
