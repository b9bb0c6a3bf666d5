/*
 * Sorts FileChange objects into groups by file path, stored in a Hashtable whose keys ignore case
 * under the current culture. Paths that differ only in case therefore share one
 * FileChangeCollection.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class GroupedFileChanges {
		private Hashtable _Groups;

		public GroupedFileChanges(){
			_Groups = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Null changes are skipped. A group is created on the first change for a path, and changes
		/// keep their arrival order within it.
		/// </summary>
		public void Add(FileChange change){
			if (change == null){ return; }
			string key = change.File;
			object changesObj = Groups[key];
			FileChangeCollection changes = null;
			if (changesObj == null){
				changes = new FileChangeCollection();
				Groups.Add(key, changes);
			} else {
				changes = (FileChangeCollection)changesObj;
			}
			changes.Add(change);
		}
		public void AddRange(FileChangeCollection changes){
			if (changes == null){
				return;
			}
			foreach (FileChange change in changes){
        Add(change);
      }
    }

	  public Hashtable Groups{
	    get { return _Groups; }
	  }
	}
}
