/*
 * Keeps a project's records in a cached qualified-names table in step with the types in the
 * project's source model. Execute takes two locks, then ProjectNameIndex loads the project's
 * stored records into a hashtable keyed by full name, keeping a count in each namespace record's
 * Tag. Stored types that the model no longer has are removed and their namespace counts lowered.
 * Model types not yet stored are then added together with their parent namespaces or enclosing
 * types, and namespaces left at zero are removed. The index must be built first, because the later
 * steps read and change the Tag counts it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CR_ImportNamespace.Caching;
using CR_ImportNamespace.Threading;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;

namespace CR_ImportNamespace.CustomImplementation {
	/// <summary>
	/// Index over one project's name records, where each namespace record's Tag holds an int count
	/// of the type records that reference it.
	/// </summary>
	internal class ProjectNameIndex {
		private Hashtable _NamesIndex = new Hashtable();
		private SyncCacheTaskBase _Task;
		private ProjectRecord _ProjectRecord;
		private ICachedTable _QualifiedNamesTable;
		public ProjectNameIndex(SyncCacheTaskBase task, ProjectRecord projectRecord, ICachedTable qualifiedNamesTable) {
			_Task = task;
			_ProjectRecord = projectRecord;
			_QualifiedNamesTable = qualifiedNamesTable;
		}
		/// <summary>
		/// The first sighting of a namespace sets Tag to 0 and each later sighting adds one, so
		/// namespace N seen alone and then as parent of types A and B ends at 2. A different record
		/// with the same name throws.
		/// </summary>
		void IncNamespaceCounter(QualifiedNamesRecord namespaceRecord) {
			if(!namespaceRecord.IsNamespace)
				return;
			string name = namespaceRecord.Name;
			QualifiedNamesRecord indexedRecord = _NamesIndex[name] as QualifiedNamesRecord;
			if(indexedRecord == null) {
				namespaceRecord.Tag = 0;
				_NamesIndex.Add(name, namespaceRecord);
				return;
			}
			if(namespaceRecord.Key != indexedRecord.Key)
				throw new InvalidOperationException();
			indexedRecord.Tag = (int)indexedRecord.Tag + 1;
		}
		/// <summary>
		/// Keeps only records whose LocationKey equals this project's key.
		/// </summary>
		private IEnumerable<QualifiedNamesRecord> GetNameRecordsForProject() {
			foreach(QualifiedNamesRecord record in _QualifiedNamesTable.GetRecords(true)) {
				if(record.LocationKey != _ProjectRecord.Key)
					continue;
				yield return record;
			}
		}
		private Visibility ConvertVisibility(MemberVisibility visibility) {
			switch(visibility) {
				case MemberVisibility.Assembly:
					return Visibility.Assembly;
				case MemberVisibility.Public:
					return Visibility.Public;
				default:
					return Visibility.NotReferenceable;
			}
		}
		/// <summary>
		/// Cuts the generic arity suffix so that "Dictionary`2" and "Dictionary" share an index
		/// key.
		/// </summary>
		private string GetValidName(string typeName) {
			string result = typeName;
			int index = result.IndexOf('`');
			return index < 0 ? result : result.Substring(0, index);
		}
		/// <summary>
		/// Types are keyed by their name with parent and namespaces by their name. An empty or
		/// already present type key leaves the first record in place.
		/// </summary>
		public void BuildStoredNamesIndex() {
			foreach(QualifiedNamesRecord record in GetNameRecordsForProject()) {
				IncNamespaceCounter(record);
				if(record.IsNamespace)
					continue;
				IncNamespaceCounter(record.GetParentRecord());
				string nameWithParent = record.GetNameWithParent(true);
				if(string.IsNullOrEmpty(nameWithParent) || _NamesIndex.ContainsKey(nameWithParent))
					continue;
				_NamesIndex.Add(nameWithParent, record);
			}
		}
		/// <summary>
		/// A namespace parent is reused with its count raised, or created with Tag 1 and added to
		/// the table. An enclosing type is reused or added through ProcessType, so outer types are
		/// stored before nested ones. Any other parent yields an empty name and null, which makes
		/// ProcessType skip the type.
		/// </summary>
		QualifiedNamesRecord RequestParentRecord(ITypeElement type, out string parentName) {
			if(type.Parent is INamespaceElement) {
				parentName = type.Parent.FullName;
				QualifiedNamesRecord qnRecord = (QualifiedNamesRecord)_NamesIndex[parentName];
				// An index entry under this name that is a type record gets replaced in the index
				// by the new namespace record.
				if(qnRecord != null && qnRecord.IsNamespace) {
					qnRecord.Tag = (int)qnRecord.Tag + 1;
					return qnRecord;
				}
				qnRecord = new QualifiedNamesRecord();
				qnRecord.LocationKey = _ProjectRecord.Key;
				qnRecord.Name = parentName;
				qnRecord.IsNamespace = true;
				qnRecord.Tag = 1;
				_QualifiedNamesTable.AddRecord(qnRecord);
				_NamesIndex[parentName] = qnRecord;
				return qnRecord;
			}
			if(type.Parent is ITypeElement) {
				parentName = GetValidName(type.Parent.FullName);
				QualifiedNamesRecord qnRecord = (QualifiedNamesRecord)_NamesIndex[parentName];
				if(qnRecord != null && !qnRecord.IsNamespace)
					return qnRecord;
				qnRecord = ProcessType((ITypeElement)type.Parent);
				return qnRecord;
			}
			parentName = string.Empty;
			return null;
		}
		/// <summary>
		/// Takes the same two locks in the same order as Execute. Monitor locks are reentrant, so
		/// calls from Execute and the recursion through RequestParentRecord do not block. An
		/// already indexed name returns its record with no change to any count.
		/// </summary>
		public QualifiedNamesRecord ProcessType(ITypeElement type) {
			lock (_Task.AttachedTablesSyncObject) {
				lock (_Task.Owner.TaskServiceSyncObject) {
					if(_Task.Aborted)
						return null;
					string fullName = GetValidName(type.FullName);
					if(_NamesIndex.ContainsKey(fullName))
						return (QualifiedNamesRecord)_NamesIndex[fullName];
					string parentName;
					QualifiedNamesRecord parentRecord = RequestParentRecord(type, out parentName);
					if(parentRecord == null || String.IsNullOrEmpty(parentName))
						return null;
					QualifiedNamesRecord record = new QualifiedNamesRecord();
					record.LocationKey = _ProjectRecord.Key;
					record.Name = type.Name;
					record.ParentKey = parentRecord.Key;
					// The cast requires the type element to also be an IMemberElement.
					record.Visibility = ConvertVisibility(((IMemberElement)type).Visibility);
					_QualifiedNamesTable.AddRecord(record);
					_NamesIndex[fullName] = record;
					return record;
				}
			}
		}
		/// <summary>
		/// Yields namespaces that no type references any more. A negative count throws, since it
		/// means more decrements than references.
		/// </summary>
		public IEnumerable<QualifiedNamesRecord> GetRedundantNamespaceRecords() {
			foreach(QualifiedNamesRecord record in _NamesIndex.Values) {
				if(!record.IsNamespace)
					continue;
				int namespaceFlag = (int)record.Tag;
				if(namespaceFlag == 0)
					yield return record;
				if(namespaceFlag >= 0)
					continue;
				throw new InvalidOperationException();
			}
		}
		/// <summary>
		/// Lazy: the predicate and its side effects run only while the result is being enumerated.
		/// </summary>
		public IEnumerable<QualifiedNamesRecord> EnumerateNames(Func<string, QualifiedNamesRecord, bool> func) {
			IDictionaryEnumerator enumer = _NamesIndex.GetEnumerator();
			while(enumer.MoveNext()) {
				DictionaryEntry entry = (DictionaryEntry)enumer.Current;
				QualifiedNamesRecord record = (QualifiedNamesRecord)entry.Value;
				if(!func((string)entry.Key, record))
					continue;
				yield return record;
			}
		}
	}
}
namespace CR_ImportNamespace.CustomImplementation {
	public class ProjectScanningTask : SyncCacheTaskBase {
		IProjectElement _Project;
		ProjectRecord _ProjectRecord;
		ICachedTable _ProjectsTable;
		ProjectNameIndex _NamesIndex;
		ICachedTable _QualifiedNamesTable;
		public ProjectScanningTask(IBackgroundTaskProvider owner, IProjectElement project, ProjectRecord projectRecord, ICachedTable projectsTable, ICachedTable qualifiedNamesTable)
			: base(owner, new ICachedTable[] { projectsTable, qualifiedNamesTable }) {
				_Project = project;
				_ProjectRecord = projectRecord;
				_ProjectsTable = projectsTable;
				_QualifiedNamesTable = qualifiedNamesTable;
				_NamesIndex = new ProjectNameIndex(this, projectRecord, qualifiedNamesTable);
		}
		/// <summary>
		/// Yields model types whose symbol key was not already matched to a stored record.
		/// </summary>
		IEnumerable<ITypeElement> GetTypesForAdd(HashSet<string> existedNames, ProjectSourceModelCache model) {
			foreach(object pair in model.ProjectSymbols) {
				DictionaryEntry entry = (DictionaryEntry)pair;
				ITypeElement type = entry.Value as ITypeElement;
				if(type == null || existedNames.Contains((string)entry.Key))
					continue;
				yield return type;
			}
		}
		void MergeWithProjectSymbols(ProjectSourceModelCache model) {
			if(model == null)
				return;
			HashSet<string> existedNames = new HashSet<string>();
			// Namespaces and names still in the model are kept, and model names are collected in
			// existedNames. Any other type record is marked redundant and its parent namespace's
			// count is lowered. The List is filled before any removal happens.
			List<QualifiedNamesRecord> redundantRecords = new List<QualifiedNamesRecord>(_NamesIndex.EnumerateNames((string fullname, QualifiedNamesRecord record) => {
				if(record.IsNamespace)
					return false;
				if(existedNames.Contains(fullname)) {
					return false;
				}
				if(model.ProjectSymbols.ContainsKey(fullname)) {
					existedNames.Add(fullname);
					return false;
				}
				QualifiedNamesRecord nmRecord = record.GetParentRecord();
				if(nmRecord != null && nmRecord.IsNamespace && nmRecord.Tag is int) {
					nmRecord.Tag = (int)nmRecord.Tag - 1;
				}
				return true;
			}));
			_QualifiedNamesTable.RemoveRecords(redundantRecords);
			foreach(ITypeElement type in GetTypesForAdd(existedNames, model)) {
				_NamesIndex.ProcessType(type);
			}
			// Runs after the additions, because ProcessType may raise the count of a namespace
			// that had dropped to zero.
			_QualifiedNamesTable.RemoveRecords(_NamesIndex.GetRedundantNamespaceRecords());
		}
		/// <summary>
		/// The finally block updates the project record even when the cast or the merge throws. A
		/// null model passes the cast, and the merge then does nothing.
		/// </summary>
		private void MergeTypesForProject() {
			_NamesIndex.BuildStoredNamesIndex();
			try {
				ProjectSourceModelCache model = (ProjectSourceModelCache)_Project.SourceModel;
				MergeWithProjectSymbols(model);
			} finally {
				_ProjectsTable.UpdateRecord(_ProjectRecord, false);
			}
		}
		public override void Execute() {
			lock (AttachedTablesSyncObject) {
				lock (Owner.TaskServiceSyncObject) {
					MergeTypesForProject();
				}
			}
		}
	}
}
