/*
 * Extends element args for an activation. The inherited Element is the newly active element, and
 * the document and the previously active element sit alongside it.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class LanguageElementActivatedEventArgs : LanguageElementEventArgs
	{
		private Document _Document;
		LanguageElement _OldElement;

		public LanguageElementActivatedEventArgs(Document document, LanguageElement active, LanguageElement old) : base (active)
		{
			_Document = document;
			_OldElement = old;
		}
		/// <summary>
		/// Clears its own fields before the base element.
		/// </summary>
		protected internal override void ClearValues()
		{
			_Document = null;
			_OldElement = null;
			base.ClearValues();
		}
		protected internal void SetValues(Document document, LanguageElement active, LanguageElement old)
		{
			// Stores the active element through the base setter.
			SetValues(active);
			_Document = document;
			_OldElement = old;
		}
		public Document Document { get { return _Document; } }
		public LanguageElement OldElement { get { return _OldElement; } }
	}
}
