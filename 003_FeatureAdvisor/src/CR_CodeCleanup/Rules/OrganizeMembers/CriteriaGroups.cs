/*
 * Keeps the ordered member groups for one scope together with two settings: the number of blank
 * lines between groups and a flag for fields initialized dangerously. Save and Load use one
 * storage section: the settings, a group count, then each group under its index. Clone copies both
 * settings and clones every group. The default builders pick member-type and visibility criteria
 * for a scope, then add field groups, one group per visibility value, or one plain group for each
 * member type.
 */
using System;
using System.Collections.Generic;
using CR_CodeCleanup.Rules.OrganizeMembers.Criteries;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup.Rules.OrganizeMembers {
	public class CriteriaGroups : List<CriteriaGroup> {
		const string STR_Count = "Count";
		const string STR_CountEmptyLinesBetweenGroups = "CountEmptyLinesBetweenGroups";
		const string STR_SortFieldsInitializedDangerously = "SortFieldsInitializedDangerously";
		public int CountEmptyLinesBetweenGroups { get; internal set; }
		public bool SortFieldsInitializedDangerously { get; internal set; }
		/// <summary>
		/// The count is written so Load knows how many indexed groups to read back; each group
		/// receives its index to key its own entries.
		/// </summary>
		internal void Save(DecoupledStorage storage, string sectionName) {
			storage.WriteInt32(sectionName, STR_CountEmptyLinesBetweenGroups, CountEmptyLinesBetweenGroups);
			storage.WriteBoolean(sectionName, STR_SortFieldsInitializedDangerously, SortFieldsInitializedDangerously);
			storage.WriteInt32(sectionName, STR_Count, Count);
			for(int i = 0; i < Count; i++) {
				this[i].Save(storage, sectionName, i);
			}
		}
		internal void Load(DecoupledStorage storage, string sectionName) {
			// Missing keys fall back to one blank line, flag off and zero groups, the same values
			// the default builder sets.
			CountEmptyLinesBetweenGroups = storage.ReadInt32(sectionName, STR_CountEmptyLinesBetweenGroups, 1);
			SortFieldsInitializedDangerously = storage.ReadBoolean(sectionName, STR_SortFieldsInitializedDangerously, false);
			int countGroups = storage.ReadInt32(sectionName, STR_Count, 0);
			// A missing or zero count leaves the list as it is.
			if(countGroups == 0) return;
			for(int i = 0; i < countGroups; i++) {
				CriteriaGroup group = new CriteriaGroup();
				group.Load(storage, sectionName, i);
				this.Add(group);
			}
		}
		internal CriteriaGroups Clone() {
			CriteriaGroups groups = new CriteriaGroups();
			groups.CountEmptyLinesBetweenGroups = CountEmptyLinesBetweenGroups;
			groups.SortFieldsInitializedDangerously = SortFieldsInitializedDangerously;
			foreach(CriteriaGroup group in this) {
				groups.Add(group.Clone());
			}
			return groups;
		}
		/// <summary>
		/// Enum and Interface get no visibility criteria, so each of their member types becomes a
		/// single group; a scope without a case here, such as Nested, gets an empty list.
		/// </summary>
		internal static CriteriaGroups CreateDefaultGroupsToScope(DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers.CriteriaScope scope) {
			switch(scope) {
				case CriteriaScope.Class:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaClass(), new VisibilityCriteriaClass());
				case CriteriaScope.Enum:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaEnum(), null);
				case CriteriaScope.File:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaFile(), new VisibilityCriteriaFile());
				case CriteriaScope.Interface:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaInterface(), null);
				case CriteriaScope.Namespace:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaNamespace(), new VisibilityCriteriaNamespace());
				case CriteriaScope.Struct:
					return CreateDefaultGroupsToScope(new MemberTypeCriteriaStruct(), new VisibilityCriteriaStruct());
			}
			return new CriteriaGroups();
		}
		internal static CriteriaGroups CreateDefaultGroupsToScope(MemberTypeCriteriaBase memberTypeCriteria, VisibilityCriteriaBase visibilityCriteria) {
			CriteriaGroups newGroups = new CriteriaGroups();
			foreach(object item in memberTypeCriteria.Values) {
				SupportedMemberTypes memberType;
				// Values that do not cast to SupportedMemberTypes are skipped instead of failing
				// the whole build.
				try {
					memberType = (SupportedMemberTypes)item;
				}
				catch {
					continue;
				}
				// Fields get one or two extra groups before the visibility groups: one without
				// visibility, plus a Public one when visibility criteria exist.
				if(memberType == SupportedMemberTypes.Field) {
					newGroups.Add(CriteriaGroup.CreateDefaultCriteria(memberTypeCriteria, memberType, null, (VisibilityTypes)0, true));
					if(visibilityCriteria != null) {
						newGroups.Add(CriteriaGroup.CreateDefaultCriteria(memberTypeCriteria, memberType, visibilityCriteria, VisibilityTypes.Public, true));
					}
				}
				// Member type 0, Using, Alias and Namespace are never split by visibility and,
				// like every type when visibility criteria are null, get one group. For example,
				// Field with three visibility values yields 2 + 3 = 5 groups.
				if(visibilityCriteria != null && memberType != 0 && memberType != SupportedMemberTypes.Using
					&& memberType != SupportedMemberTypes.Alias && memberType != SupportedMemberTypes.Namespace) {
					foreach(object visibility in visibilityCriteria.Values) {
						VisibilityTypes visibilityType;
						try {
							visibilityType = (VisibilityTypes)visibility;
						}
						catch {
							continue;
						}
						newGroups.Add(CriteriaGroup.CreateDefaultCriteria(memberTypeCriteria, memberType, visibilityCriteria, visibilityType));
					}
				}
				else {
					newGroups.Add(CriteriaGroup.CreateDefaultCriteria(memberTypeCriteria, memberType));
				}
			}
			newGroups.CountEmptyLinesBetweenGroups = 1;
			newGroups.SortFieldsInitializedDangerously = false;
			return newGroups;
		}
		/// <summary>
		/// This hides List.Add rather than overriding it, so null groups are dropped only when
		/// called through CriteriaGroups; a List&lt;CriteriaGroup&gt; reference still accepts null.
		/// </summary>
		public void Add(CriteriaGroup group) {
			if(group != null) base.Add(group);
		}
	}
}
