/*
 * Maps each criteria scope to its member groups. Load and Save use a storage section per scope,
 * named "OrganizeMembers_" plus the scope name. GetDefaultSettings builds default groups for every
 * scope, and Clone copies each scope's groups deeply. Lookup by parsed element first turns the
 * element type into a scope.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
	public class CriteriaGroupsByScope : Dictionary<CriteriaScope, CriteriaGroups> {
		public CriteriaGroupsByScope Clone() {
			CriteriaGroupsByScope newCriteriaGroups = new CriteriaGroupsByScope();
			foreach(KeyValuePair<CriteriaScope, CriteriaGroups> item in this) {
				newCriteriaGroups.Add(item.Key, item.Value.Clone());
			}
			return newCriteriaGroups;
		}
		/// <summary>
		/// Returns false for element types with no scope, leaving scopeType as File, which the
		/// caller must then ignore; CompoundStatement maps to Nested.
		/// </summary>
		private bool GetShouldReturn(LanguageElement element, out CriteriaScope scopeType) {
			scopeType = CriteriaScope.File;
			switch(element.ElementType) {
				case LanguageElementType.Class:
					scopeType = CriteriaScope.Class;
					break;
				case LanguageElementType.Namespace:
					scopeType = CriteriaScope.Namespace;
					break;
				case LanguageElementType.SourceFile:
					scopeType = CriteriaScope.File;
					break;
				case LanguageElementType.Struct:
					scopeType = CriteriaScope.Struct;
					break;
				case LanguageElementType.Interface:
					scopeType = CriteriaScope.Interface;
					break;
				case LanguageElementType.Enum:
					scopeType = CriteriaScope.Enum;
					break;
				case LanguageElementType.CompoundStatement:
					scopeType = CriteriaScope.Nested;
					break;
				default:
					return false;
			}
			return true;
		}
		internal void Load(DecoupledStorage storage) {
			// Every enum value gets an entry after loading, so a scope never saved still has
			// settings: one blank line, flag off and no groups.
			this.Clear();
			foreach(CriteriaScope scope in Enum.GetValues(typeof(CriteriaScope))) {
				// For example, the Class scope reads the section "OrganizeMembers_Class".
				string sectionName = String.Format("{0}_{1}", "OrganizeMembers", scope);
				CriteriaGroups info = new CriteriaGroups();
				info.Load(storage, sectionName);
				this[scope] = info;
			}
		}
		internal void Save(DecoupledStorage storage) {
			// Only scopes present in the dictionary are written.
			foreach(KeyValuePair<CriteriaScope, CriteriaGroups> item in this) {
				string sectionName = String.Format("{0}_{1}", "OrganizeMembers", item.Key);
				item.Value.Save(storage, sectionName);
			}
		}
		internal static CriteriaGroupsByScope GetDefaultSettings() {
			CriteriaGroupsByScope groupsByScope = new CriteriaGroupsByScope();
			foreach(CriteriaScope scope in Enum.GetValues(typeof(CriteriaScope))) {
				CriteriaGroups groups = CriteriaGroups.CreateDefaultGroupsToScope(scope);
				groupsByScope[scope] = groups;
			}
			return groupsByScope;
		}
		public CriteriaGroups GetCriteriaGroups(CriteriaScope scope) {
			CriteriaGroups groups;
			// A scope with no entry yields null.
			TryGetValue(scope, out groups);
			return groups;
		}
		public CriteriaGroups GetCriteriaGroups(LanguageElement element) {
			CriteriaScope scope;
			// Elements that are not a class, namespace, file, struct, interface, enum or compound
			// statement give null.
			if (!GetShouldReturn(element, out scope)) return null;
			return GetCriteriaGroups(scope);
		}
	}
}
