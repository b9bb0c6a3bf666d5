/*
 * Writes and reads one binary cache file of code issues, keyed by source file name, under a
 * storage folder. SerializeCache writes a version tag and the number of files. For each file it
 * then writes a record: issue count, name relative to the solution root, a FileSignature of the
 * file, and the issues, all through one BinaryFormatter on one stream. DeserializeCache reads the
 * same sequence in the same order and keeps only records whose stored signature still matches one
 * built now for that path. It then hands each provider the restored issues that name it;
 * exceptions raised while reading or writing the stream are logged, not rethrown.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Linq;

	using DevExpress.CodeRush.Diagnostics.General;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.Interop;

	/// <summary>
	/// Header of one file's record. IsValid is true only after the two-argument constructor;
	/// default(CodeIssueFileSignature) starts with it false.
	/// </summary>
	public struct CodeIssueFileSignature {
		int _IssueCount;
		string _FileName;
		bool _IsValid;
	public CodeIssueFileSignature(string fileName, int issueCount) {
			_IssueCount = issueCount;
			_FileName = fileName;
			_IsValid = true;
		}
		public int IssueCount {
			get { return _IssueCount; }
			set { _IssueCount = value; }
		}
		public string FileName {
			get { return _FileName; }
			set { _FileName = value; }
		}
		public bool IsValid {
			get { return _IsValid; }
			// Any assignment, true or false, clears the flag, so the initializer in
			// ReadCodeIssueFileSignature marks a mismatch and no assignment can restore true.
			set { _IsValid = false; }
		}
	}
	public class CodeIssuesCacheManager {
		const string STR_IssuesCacheFileName = "issues.dxcache";

		#region Private Methods
		/// <summary>
		/// Opening for writing deletes any existing file first and uses FileMode.Create; opening
		/// for reading returns null when the file is missing, as does an empty fileName. The caller
		/// owns the returned stream and closes it with CloseStream.
		/// </summary>
		Stream GetStream(string solutionRoot, string fileName, bool createNew) {
			if (String.IsNullOrEmpty(fileName))
				return null;
			FileMode mode = FileMode.Open;
			if (createNew) {
				mode = FileMode.Create;
				if (File.Exists(fileName))
					File.Delete(fileName);
			}
			else if (!File.Exists(fileName))
				return null;
			return new FileStream(fileName, mode);
		}
		void CloseStream(Stream stream) {
			if (stream == null)
				return;
			stream.Close();
		}
		void SerializeSignature(CodeIssueFileSignature codeIssueFileSignature, string solutionRoot, Stream issuesStream, BinaryFormatter formatter) {
			formatter.Serialize(issuesStream, codeIssueFileSignature.IssueCount);
			string fullFileName = codeIssueFileSignature.FileName;
			string fileName = fullFileName;
			// With root C:\Sln or C:\Sln\ the prefix is C:\Sln\, so C:\Sln\A\b.cs is stored as
			// A\b.cs and reading combines it with the root given at read time. The match is
			// ordinal, so casing must agree, and paths outside the root are stored whole.
			string rootPrefix = solutionRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (fullFileName.StartsWith(rootPrefix, StringComparison.Ordinal))
				fileName = fullFileName.Substring(rootPrefix.Length);
			formatter.Serialize(issuesStream, fileName);

			FileSignature fileSignature = new FileSignature(fullFileName);
			// The writer is not disposed because disposing it would close the shared stream that
			// later records still need; the signature bytes sit between the formatter-written name
			// and the first issue.
			BinaryWriter writer = new BinaryWriter(issuesStream);
			fileSignature.Write(writer);
		}
		/// <summary>
		/// Writes one record: the header through SerializeSignature, then exactly issues.Count
		/// issues, the count the reader relies on to find the next record. A null issues list
		/// throws before any of this record is written.
		/// </summary>
		void SerializeIssues(string fileName, string solutionRoot, List<CodeIssue> issues, Stream issuesStream, BinaryFormatter formatter) {
			int issueCount = issues.Count;
			CodeIssueFileSignature codeIssueFileSignature = new CodeIssueFileSignature(fileName, issueCount);
			SerializeSignature(codeIssueFileSignature, solutionRoot, issuesStream, formatter);
			for (int i = 0; i < issueCount; i++) {
				formatter.Serialize(issuesStream, issues[i]);
			}
		}
		CodeIssueFileSignature ReadCodeIssueFileSignature(string solutionRoot, Stream issuesStream, BinaryFormatter formatter) {
			int issueCount = (int)formatter.Deserialize(issuesStream);
			string fileName = (string)formatter.Deserialize(issuesStream);
			// Path.Combine returns fileName itself when it is rooted, so names stored whole
			// because they lay outside the root come back unchanged.
			string fullName = Path.Combine(solutionRoot, fileName);
			BinaryReader reader = new BinaryReader(issuesStream);
			FileSignature fileSignatureWrote = FileSignature.Read(reader);
			// The stored signature is compared with one built now for the same path; on mismatch
			// the header is still returned with its name and count, but marked invalid.
			FileSignature fileSignature = new FileSignature(fullName);
			if (!fileSignature.Match(fileSignatureWrote))
				return new CodeIssueFileSignature(fullName, issueCount) { IsValid = false };
			return new CodeIssueFileSignature(fullName, issueCount);
		}
		bool DeserializeIssues(string solutionRoot, out string fileName, out List<CodeIssue> issues, Stream issuesStream, BinaryFormatter formatter) {
			CodeIssueFileSignature fileSignature = ReadCodeIssueFileSignature(solutionRoot, issuesStream, formatter);
			fileName = fileSignature.FileName;
			issues = new List<CodeIssue>();
			// An outdated record's issues must still be read and discarded so the stream lands on
			// the next record's header; without this, the next read would take issue data as a
			// count.
			if (!fileSignature.IsValid) {
				for (int i = 0; i < fileSignature.IssueCount; i++)
					formatter.Deserialize(issuesStream);
				return false;
			}
			for (int i = 0; i < fileSignature.IssueCount; i++) {
				CodeIssue issue = formatter.Deserialize(issuesStream) as CodeIssue;
				issues.Add(issue);
			}
			return true;
		}
		/// <summary>
		/// Creates the storage folder when it is absent; SerializeCache passes storagePath here.
		/// </summary>
		void CreateZenmeRixFolder(string solutionRoot) {
			if (!Directory.Exists(solutionRoot))
				Directory.CreateDirectory(solutionRoot);
		}
		/// <summary>
		/// For every provider, passes a lazy sequence of all restored issues, across every file,
		/// whose provider name matches ProviderName ignoring case. Nothing runs when the dictionary
		/// is empty or either argument is null.
		/// </summary>
		void SyncIssuesData(Dictionary<string, List<CodeIssue>> issues, IEnumerable<CodeIssueProvider> providers) {
			if (providers == null || issues == null || issues.Count == 0)
				return;
			foreach (CodeIssueProvider provider in providers) {
				var providerIssues = GetIssuesByName(issues, provider.ProviderName);
				if (providerIssues != null)
					provider.OnAfterIssueCacheDeserialized(providerIssues);
			}
		}
		/// <summary>
		/// Issues with no Provider are skipped, and an empty name yields nothing. Because this is
		/// an iterator, the scan runs only when the provider enumerates the result.
		/// </summary>
		IEnumerable<CodeIssue> GetIssuesByName(Dictionary<string, List<CodeIssue>> issues, string name) {
			if (String.IsNullOrEmpty(name))
				yield break;
			
			foreach (List<CodeIssue> fileIssues in issues.Values) {
				if (fileIssues == null)
					continue;
				foreach (CodeIssue issue in fileIssues) {
					if (issue.Provider == null || String.Compare(issue.Provider.Name, name, true) != 0)
						continue;
					yield return issue;
				}
			}
		}
		#endregion
		/// <summary>
		/// Lets the cache file bring back only the values the cache writes: numbers, strings, ranges,
		/// issues and their related locations.
		/// </summary>
		sealed class CacheTypeBinder : SerializationBinder {
			public override Type BindToType(string assemblyName, string typeName) {
				// Type.GetType with throwOnError false yields null for a name it can't resolve,
				// which also ends in the exception below. Subclasses of CodeIssue and
				// CodeIssueRelatedLocation pass, while the list and range types must match
				// exactly.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type != null && (type.IsPrimitive || type == typeof(string) || type == typeof(SourceRange) || type == typeof(SourcePoint)
					|| typeof(CodeIssue).IsAssignableFrom(type) || typeof(CodeIssueRelatedLocation).IsAssignableFrom(type) || type == typeof(List<CodeIssueRelatedLocation>)))
					return type;
				throw new SerializationException("Type is not allowed in the code issues cache: " + typeName);
			}
		}
	/// <summary>
	/// Returns without writing when either path is empty. The dictionary's order sets the record
	/// order, and the count written first must equal the number of records that follow.
	/// </summary>
	public void SerializeCache(Dictionary<string, List<CodeIssue>> issuesCache, string solutionRoot, string storagePath) {
			if (String.IsNullOrEmpty(solutionRoot) || String.IsNullOrEmpty(storagePath))
				return;

			CreateZenmeRixFolder(storagePath);

			Stream issueStream = GetStream(storagePath, Path.Combine(storagePath, STR_IssuesCacheFileName), true);
			// If anything throws mid-write, the exception is logged and the file keeps whatever
			// was written so far; a later DeserializeCache fails at that point and keeps only the
			// records before it.
			try {
				#region Write cache TAG
				CacheUtils.WriteCacheVersion(issueStream);
				#endregion

				#region Write cache body

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Serialize(issueStream, issuesCache.Count);
				foreach (KeyValuePair<string, List<CodeIssue>> kvPair in issuesCache) {
					string fileName = kvPair.Key;
					List<CodeIssue> issues = kvPair.Value;
					SerializeIssues(fileName, solutionRoot, issues, issueStream, formatter);
				}
				#endregion
			}
			catch (Exception ex) {
				Log.SendException("Exception while trying to serialize cache", ex);
			}
			finally {
				CloseStream(issueStream);
			}
		}
		/// <summary>
		/// Uses CodeIssueProviderList.Providers as the providers to notify.
		/// </summary>
		public Dictionary<string, List<CodeIssue>> DeserializeCache(string solutionRoot, string storagePath) {
			return DeserializeCache(solutionRoot, storagePath, CodeIssueProviderList.Providers);
		}
		/// <summary>
		/// Returns an empty dictionary on an empty path, a missing file or a failed version check.
		/// Records with a stale signature are left out.
		/// </summary>
		public Dictionary<string, List<CodeIssue>> DeserializeCache(string solutionRoot, string storagePath, IEnumerable<CodeIssueProvider> providers) {
			Dictionary<string, List<CodeIssue>> issues = new Dictionary<string, List<CodeIssue>>();
			if (String.IsNullOrEmpty(storagePath) || String.IsNullOrEmpty(solutionRoot))
				return issues;
			string issuesFileName = Path.Combine(storagePath, STR_IssuesCacheFileName);
			if (!File.Exists(issuesFileName))
				return issues;
			Stream issueStream = GetStream(storagePath, issuesFileName, false);
			if (issueStream == null) {
				Log.SendErrorWithStackTrace("Can't get code issues cache stream.");
				return issues;
			}
			try {
				if (!CacheUtils.CheckVersion(issueStream)) return issues;

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new CacheTypeBinder();
				int cachedFilesCount = (int)formatter.Deserialize(issueStream);
				for (int i = 0; i < cachedFilesCount; i++) {
					string fileName = String.Empty;
					List<CodeIssue> fileIssues = null;
					// A second record resolving to the same full name makes Add throw
					// ArgumentException, which the catch below logs; the dictionary then holds
					// only what was added before it.
					if (DeserializeIssues(solutionRoot, out fileName, out fileIssues, issueStream, formatter)) {
						issues.Add(fileName, fileIssues);
					}
				}

				// Providers are notified only if the whole file reads without an exception; an
				// earlier exception skips this call, and the partial dictionary is still returned.
				SyncIssuesData(issues, providers);
			}
			catch (Exception ex) {
				Log.SendException("Exception while trying to deserialize cache", ex);
			}
			finally {
				CloseStream(issueStream);
			}
			return issues;
		}
	}
}
