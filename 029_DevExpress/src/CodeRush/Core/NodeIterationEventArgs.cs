/*
 * Carries the current language element of a node iteration and a stop flag for handlers. The
 * StopIteration setter goes through the virtual SetStopIteration, so derived args can override how
 * the flag is stored.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class NodeIterationEventArgs : EventArgs
	{
		private LanguageElement _LanguageElement;
		private bool _StopIteration;
		public NodeIterationEventArgs()
		{
			ClearValues();
		}
		public NodeIterationEventArgs(LanguageElement element)
		{
			SetValues(element);
		}
		protected internal virtual void ClearValues()
		{
			_StopIteration = false;
			_LanguageElement = null;
		}
		protected internal virtual void SetValues(LanguageElement element)
		{
			_LanguageElement = element;
			_StopIteration = false;
		}
		/// <summary>
		/// Replaces only the element and keeps the current stop flag, unlike SetValues, which also
		/// resets it to false.
		/// </summary>
		protected internal virtual void SetLanguageElement(LanguageElement value)
		{
			_LanguageElement = value;
		}
		protected internal virtual void SetStopIteration(bool value)
		{
			_StopIteration = value;
		}
		public virtual bool StopIteration { get { return _StopIteration; } set { SetStopIteration(value); } }
		public LanguageElement LanguageElement{ get { return _LanguageElement; } }
	}
}
