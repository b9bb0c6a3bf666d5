/*
 * Supplies a filter-editor column whose editor is a combo box holding a criteria's values, each
 * shown by name through OrganizeMembersHelper.GetNameByValue. The constructor fills the box once,
 * GetDefaultValue returns its first entry, and IsValidClause offers only equality clauses.
 * FilterColumnBase adds the GetDefaultValue contract to FilterColumn.
 */
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Filtering;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using System;
using System.Drawing;

namespace CR_CodeCleanup.Rules.OrganizeMembers
{
	class EnumFilterColumn : FilterColumnBase
	{
		Criteria _Criteria;
		RepositoryItemComboBox _Item;
		bool _CriteriaScopeIsEnum;

		public EnumFilterColumn(Criteria criteria)
		{
			_Criteria = criteria;
			_Item = new RepositoryItemComboBox();
			// Items stay stored as raw values; only their displayed text is converted to a name.
			_Item.CustomDisplayText += Item_CustomDisplayText;
		
			// With no criteria or no values the box stays empty and the enum flag stays false.
			if (criteria == null || criteria.Values == null)
				return;

			foreach (object o in criteria.Values)
				_Item.Items.Add(o);
			
			_CriteriaScopeIsEnum = criteria is Criteries.MemberTypeCriteriaEnum;
		}

		private void Item_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			e.Appearance.DrawString(e.Cache, OrganizeMembersHelper.GetNameByValue(e.Item), e.Bounds);
			e.Handled = true;
		}

		void Item_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
		{
			e.DisplayText = OrganizeMembersHelper.GetNameByValue(e.Value);
		}

		public override object GetDefaultValue()
		{
			// An empty list yields null instead of an index error.
			if (_Item.Items.Count == 0)
				return null;
			return _Item.Items[0];
		}

		public override bool IsValidClause(ClauseType clause)
		{
			// && binds before ||, so Equals is always valid, while DoesNotEqual is valid only when
			// the criteria is not a MemberTypeCriteriaEnum.
			return clause == ClauseType.Equals || clause == ClauseType.DoesNotEqual && _CriteriaScopeIsEnum == false;
		}

		public override FilterColumnClauseClass ClauseClass { get { return FilterColumnClauseClass.Generic; } }
		public override string ColumnCaption { get { return _Criteria.Name; } }
		public override RepositoryItem ColumnEditor { get { return _Item; } }
		public override Type ColumnType { get { return typeof(string); } }
		public override string FieldName { get { return _Criteria.Name; } }
		public override Image Image { get { return null; } }
	}

	public abstract class FilterColumnBase : FilterColumn
	{
		public abstract object GetDefaultValue();
	}
}
