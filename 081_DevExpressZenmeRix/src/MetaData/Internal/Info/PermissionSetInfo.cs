/*
 * Wraps a permission-set row, found by token, and records itself as that row's parent info. Its
 * name and display text are the row's stored action cast to SecurityAction, so a value with no
 * enum member shows as its number.
 */
using System;
using System.Security.Permissions;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal class PermissionSetInfo : RowBasedInfo, IPermissionSetInfo {
		MetaDataPermissionRow m_Row;

		public PermissionSetInfo(MetaDataScope scope, uint token)
			: base(scope, token) {
			m_Row = (MetaDataPermissionRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;	// Save the PermissionSet info in the Row.
		}

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
		{
			builder.Append(Name);
		}

		public override string Name
		{
			get { return Action.ToString(); }
		}

		public SecurityAction Action {
			get { return (SecurityAction)m_Row.Action; }
		}
	}
}
