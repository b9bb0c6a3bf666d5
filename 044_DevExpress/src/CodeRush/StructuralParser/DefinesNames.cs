/*
 * Maps each define name to the list of file paths that declare it, keeping the lists in the base
 * DictionaryBase table keyed by name. Adding ignores null or empty input and a path the name
 * already has. Removing a path drops the whole name once its last path is gone, so no stored list
 * is left empty.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.Parser;
using EnvDTE;

namespace DevExpress.CodeRush.StructuralParser {
    public class DefinesNames : System.Collections.DictionaryBase {
        public DefinesNames() {
        }
        public void AddDefineNames(List<string> names, string filePath) {
            if(names == null || names.Count == 0 || filePath == null)
                return;
            foreach(string name in names) {
                AddDefineName(name, filePath);
            }
        }
        public void AddDefineName(string name, string filePath) {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filePath))
                return;
            List<string> fileNames = null;
            // Keys follow the DictionaryBase hashtable's comparison, so names that differ only in
            // case are separate entries.
            if(Dictionary.Contains(name)) {
                fileNames = Dictionary[name] as List<string>;
                if(fileNames.Contains(filePath))
                    return;
            }else {
                fileNames = new List<string>();
                Dictionary.Add(name, fileNames);
            }
            fileNames.Add(filePath);
        }
        /// <summary>
        /// Drops the name with all of its paths at once, unlike the overload that takes a path.
        /// </summary>
        public void Remove(string name) {
            if(string.IsNullOrEmpty(name))
                return;
            Dictionary.Remove(name);
        }
        public void Remove(List<string> names, string filePath) {
            if(names == null || names.Count == 0)
                return;
            foreach(string defineName in names) {
                Remove(defineName, filePath);
            }
        }

        public void Remove(string name, string filePath) {
            if(string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filePath))
                return;
            if(!Dictionary.Contains(name))
                return;
            List<string> fileNames = Dictionary[name] as List<string>;
            fileNames.Remove(filePath);
            if(fileNames.Count == 0)
                Dictionary.Remove(name);
        }
        /// <summary>
        /// Yields null for an unknown name, since the underlying hashtable returns null for a
        /// missing key.
        /// </summary>
        public List<string> this[string defineName] { get { return (List<string>)Dictionary[defineName]; } }
    }
}
