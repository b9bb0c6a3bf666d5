/*
 * Passes clip-region validation args to handlers visited during a node iteration. The wrapped
 * EditorValidateClipRegionEventArgs is exposed alongside the current language element.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class EditorValidateLanguageElementClipRegionEventArgs : NodeIterationEventArgs
	{
		private EditorValidateClipRegionEventArgs _ValidateClipRegionArgs;
		internal EditorValidateLanguageElementClipRegionEventArgs(): base()
		{
		}
		internal EditorValidateLanguageElementClipRegionEventArgs(EditorValidateClipRegionEventArgs validateClipRegionArgs): base()
		{
			SetValues(validateClipRegionArgs);
		}
		protected internal override void ClearValues()
		{
			base.ClearValues();
			_ValidateClipRegionArgs = null;
		}
		protected internal void SetValues(EditorValidateClipRegionEventArgs validateClipRegionArgs)
		{
			// The element starts null and the stop flag false; SetLanguageElement can change the
			// element later.
			base.SetValues(null);
			_ValidateClipRegionArgs = validateClipRegionArgs;
		}
		/// <summary>
		/// Ignores the value and stores false, so StopIteration on this class always reads false.
		/// </summary>
		protected internal override void SetStopIteration(bool value)
		{
			base.SetStopIteration(false);
		}
		public override string ToString()
		{
			if (LanguageElement == null)
				return base.ToString();
			SourceRange Range = LanguageElement.Range;
			return string.Format("[{0},{1},{2},{3}], {4}", Range.Start.Line, Range.Start.Offset, Range.End.Line, Range.End.Offset, LanguageElement.Name);
		}
		public EditorValidateClipRegionEventArgs ValidateClipRegionArgs { get { return _ValidateClipRegionArgs; } }
	}
}
