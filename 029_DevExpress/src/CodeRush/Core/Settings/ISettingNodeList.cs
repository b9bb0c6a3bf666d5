/*
 * A list of named setting nodes whose string indexer, under SettingsManager's lock, returns the
 * first node with that Name. If there is none, it builds one with Get(null, name) and appends it;
 * a null or empty name gives a new node that is not added. Every lookup records the name in
 * SettingsManager.LastNodeName, which Page.Get later reads as the category.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Settings {
	public class ISettingNodeList<T> : List<T> where T : class, ISettingNode, new() {
		public T this[string name] {
			get {
				lock (SettingsManager._SyncObj) {
					Predicate<T> searchPredicate = (obj) => obj.Name == name;
					var result = Find(searchPredicate);
					if (result != null) {
						SettingsManager.LastNodeName = name;
						return result;
					}
					T tResult;
					if (string.IsNullOrEmpty(name))
						tResult = new T();
					else {
						tResult = (new T()).Get(null, name) as T;
						Add(tResult);
					}
					SettingsManager.LastNodeName = name;
					return tResult;
				}
			}
		}
	}
}
