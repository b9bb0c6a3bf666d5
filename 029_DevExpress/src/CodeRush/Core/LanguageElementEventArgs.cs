/*
 * Carries one language element. ClearValues is virtual and runs from the parameterless
 * constructor, so derived overrides also run there.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class LanguageElementEventArgs : EventArgs
	{
		private LanguageElement _Element;
		public LanguageElementEventArgs(LanguageElement element)
		{
			_Element = element;
		}
		public LanguageElementEventArgs()
		{
			ClearValues();
		}
		protected internal virtual void ClearValues()
		{
			_Element = null;
		}
		protected internal void SetValues(LanguageElement element)
		{
			_Element = element;
		}
		public LanguageElement Element{ get { return _Element; } }
	}
}
