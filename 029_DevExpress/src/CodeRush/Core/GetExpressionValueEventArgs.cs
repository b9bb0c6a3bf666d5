/*
 * Obsolete alias of GetExpressionDisplayValueEventArgs, adding nothing and hidden from editor
 * member lists.
 */
using System;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	[Obsolete("Use GetExpressionDisplayValueEventArgs instead."), EditorBrowsable(EditorBrowsableState.Never)]
	public class GetExpressionValueEventArgs : GetExpressionDisplayValueEventArgs
	{
		public GetExpressionValueEventArgs()
			: base()
		{
		}
	}
}
