/*
 * Extends text-expansion args with the string parameters of a text command and a tolerant lookup
 * of them by position.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class ExecuteTextCommandEventArgs : BaseTextExpansionEventArgs
	{
		private string[] _Parameters;

		public ExecuteTextCommandEventArgs()
		{
			ClearValues();
		}
		public ExecuteTextCommandEventArgs(TextExpansionHelper helper, string[] parameters)
		{
			SetValues(helper, parameters);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void ClearValues()
		{
			base.ClearValues();
			_Parameters = null;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetValues(TextExpansionHelper helper, string[] parameters)
		{
			// Sets the inherited helper fields first, then stores the array reference as given.
			SetValues(helper);
			_Parameters = parameters;
		}
		public ExpansionBuilder NewExpansionBuilder()
		{
			return new ExpansionBuilder();
		}
		/// <summary>
		/// Returns the trimmed parameter, or an empty string for a null or empty array, an
		/// out-of-range index or a null entry. For example, with {" a ", null}, index 0 gives "a"
		/// and indexes 1 and 2 give "".
		/// </summary>
		public string GetParameterValue(int index)
		{
			if(_Parameters==null || _Parameters.Length==0)
				return string.Empty;
			if(index<0 || index>=_Parameters.Length)
				return string.Empty;
			string Result = _Parameters[index];
			return Result==null ? string.Empty : Result.Trim();
		}

		public string[] Parameters { get { return _Parameters; } }
		/// <summary>
		/// Obsolete alias for the inherited Caret.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		[Obsolete("Use ExecuteTextCommandEventArgs.Caret")]
		public EditPoint Cursor { get { return Caret; } }
	}
}
