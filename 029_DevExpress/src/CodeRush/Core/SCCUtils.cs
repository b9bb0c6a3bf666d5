/*
 * Queries Visual Studio's source control services for file status and check-out. GetFileSccStatus
 * fetches a status bitmask per path and returns uint.MaxValue on empty input or failure. The
 * ability and under-control tests read bits of that mask, and the filters and CheckOutFiles build
 * on them. SourceFile overloads pass Name and Document overloads pass FullName to the string
 * versions, and the check-out calls send all paths to the query-edit service as one batch.
 */
using System;
using System.Collections.Specialized;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.Shell.Interop;
namespace DevExpress.CodeRush.Core {
	public static class SCCUtils {
		/// <summary>
		/// True only when every bit of statusFlag is set in fileStatus; with fileStatus
		/// uint.MaxValue it is true for any flag.
		/// </summary>
		private static bool StatusIsAllowed(uint fileStatus, uint statusFlag) {
			return ((fileStatus & statusFlag) == statusFlag);
		}
		public static uint GetFileSccStatus(string filePath) {
			// uint.MaxValue marks "no status" for empty paths and failed calls, and for null
			// inputs in the overloads.
			if (filePath == null || filePath.Length == 0) return uint.MaxValue;
			int length = 1;
			string[] arrFilePath = { filePath };
			VsStateIcon[] arrStateIcon = new VsStateIcon[length];
			uint[] arrStatus = new uint[length];
			// GetSccGlyph takes parallel arrays sized to the file count; here the batch holds a
			// single path.
			if (HResult.Failed(VisualStudioServices.VsSccManager.GetSccGlyph(length, arrFilePath, arrStateIcon, arrStatus)))
				return uint.MaxValue;
			if (arrStatus == null || arrStatus.Length == 0) return uint.MaxValue;
			return arrStatus[0];
		}
		public static uint GetFileSccStatus(SourceFile file) {
			if(file == null) return uint.MaxValue;
			return GetFileSccStatus(file.Name);
		}
		public static uint GetDocumentSccStatus(Document document) {
			if(document == null) return uint.MaxValue;
			return GetFileSccStatus(document.FullName);
		}
		/// <summary>
		/// Needs bit 1 set and bits 4 and 128 clear. The uint.MaxValue sentinel has all bits set,
		/// so it yields false.
		/// </summary>
		public static bool GetFileCheckOutAbility(string filePath) {
			uint fileStatus = GetFileSccStatus(filePath);
			return StatusIsAllowed(fileStatus, 1u) &&
				!StatusIsAllowed(fileStatus, 4u) &&
				!StatusIsAllowed(fileStatus, 128u);
		}
		public static bool GetFileCheckOutAbility(SourceFile file) {
			if(file == null) return false;
			return GetFileCheckOutAbility(file.Name);
		}
		public static bool GetDocumentCheckOutAbility(Document document) {
			if(document == null) return false;
			return GetFileCheckOutAbility(document.FullName);
		}
		public static bool FileIsUnderSourceControl(string filePath) {
			// Needs a real status with bit 1 set and either bit 2 clear or bit 4 set: status 3
			// gives false and status 5 gives true.
			uint fileStatus = GetFileSccStatus(filePath);
			return
				fileStatus != uint.MaxValue &&
				StatusIsAllowed(fileStatus, 1u) &&
				(!StatusIsAllowed(fileStatus, 2u)
				||
				StatusIsAllowed(fileStatus, 4u));
		}
		public static bool FileIsUnderSourceControl(SourceFile file) {
			if(file == null) return false;
			return FileIsUnderSourceControl(file.Name);
		}
		public static bool DocumentIsUnderSourceControl(Document document) {
			if(document == null) return false;
			return FileIsUnderSourceControl(document.FullName);
		}
		/// <summary>
		/// Keeps input order and drops null entries; returns an empty array, not null, for null or
		/// empty input.
		/// </summary>
		public static string[] FilterFilesUnderSourceControl(string[] filesPaths) {
			if (filesPaths == null || filesPaths.Length == 0) return new string[]{ };
			StringCollection files = new StringCollection();
			for (int i = 0; i < filesPaths.Length; i++) {
				string filePath = filesPaths[i];
				if (filePath != null && FileIsUnderSourceControl(filePath))
					files.Add(filePath);
			}
			string[] result = new string[files.Count];
			files.CopyTo(result, 0);
			return result;
		}
		/// <summary>
		/// Entries that are not SourceFile are skipped, and a null list gives an empty list.
		/// </summary>
		public static NodeList FilterFilesUnderSourceControl(NodeList files) {
			NodeList resultList = new NodeList();
			if(files == null) return resultList;
			for(int i=0; i<files.Count; i++) {
				SourceFile sourceFile = files[i] as SourceFile;
				if(sourceFile != null && FileIsUnderSourceControl(sourceFile))
					resultList.Add(sourceFile);
			}
			return resultList;
		}
		public static NodeList FilterCheckOutAbleFiles(NodeList files) {
			NodeList resultList = new NodeList();
			if(files == null) return resultList;
			for(int i=0; i<files.Count; i++) {
				SourceFile sourceFile = files[i] as SourceFile;
				if(sourceFile != null && GetFileCheckOutAbility(sourceFile))
					resultList.Add(sourceFile);
			}
			return resultList;
		}
		public static bool CheckOutDocument(Document document) {
			if(document == null) return false;
			return CheckOutFile(document.FullName);
		}
		public static bool CheckOutFile(SourceFile file) {
			if(file == null) return false;
			return CheckOutFile(file.Name);
		}
		public static bool CheckOutFile(string filePath) {
			if (filePath == null || filePath.Length == 0) return false;
			string[] paths = new string[]{ filePath };
			return CheckOutFiles(paths, false);
		}
		public static bool CheckOutDocuments(DocumentCollection documents) {
			return CheckOutDocuments(documents, false);
		}
		public static bool CheckOutDocuments(DocumentCollection documents, bool usePrompting) {
			// Returns false for null or empty input, unlike the string-array path, which treats an
			// empty set of files as success.
			if(documents == null || documents.Count == 0) return false;
			string[] filePaths = new String[documents.Count];
			for(int i = 0; i < documents.Count; i++)
				filePaths[i] = documents[i].FullName;
			return CheckOutFiles(filePaths, usePrompting);
		}
		public static bool CheckOutFiles(NodeList files) {
			return CheckOutFiles(files, false);
		}
		public static bool CheckOutFiles(NodeList files, bool usePrompting) {
			// Entries that are not SourceFile are dropped before the paths are passed on.
			if (files == null || files.Count == 0) return false;
			StringCollection filePaths = new StringCollection();
			for (int i = 0; i < files.Count; i++) {
				SourceFile sourceFile = files[i] as SourceFile;
				if (sourceFile != null) filePaths.Add(sourceFile.Name);
			}
			string[] paths = new string[filePaths.Count];
			filePaths.CopyTo(paths, 0);
			return CheckOutFiles(paths, usePrompting);
		}
		public static bool CheckOutFiles(string[] filePaths) {
			return CheckOutFiles(filePaths, false);
		}
		public static bool CheckOutFiles(string[] filePaths, bool usePrompting) {
			string[] files = FilterFilesUnderSourceControl(filePaths);
			// Files not under source control are left out, so when none remain the call reports
			// success without querying the service.
			if(files == null || files.Length == 0) return true;
			int length = files.Length;
			tagVSQueryEditFlags flags = 0;
			// Without prompting, the edit is requested as implicit and silent; with prompting, the
			// flags stay 0.
			if (!usePrompting)	flags = tagVSQueryEditFlags.QEF_ImplicitEdit | tagVSQueryEditFlags.QEF_SilentMode;
			uint queryResult, outputStatusFlags;
			VisualStudioServices.VsQueryEditQuerySave.QueryEditFiles((uint)flags, length, files, null, null, out queryResult, out outputStatusFlags);
			// Success means the service answered QER_EditOK for the whole batch; outputStatusFlags
			// is not read.
			return queryResult == (uint)tagVSQueryEditResult.QER_EditOK;
		}
	}
}
