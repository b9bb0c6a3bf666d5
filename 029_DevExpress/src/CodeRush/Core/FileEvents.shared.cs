using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public class ElementEventArgs : EventArgs
	{
		private IElement _Element;

		#region Contructors
		///<summary>
		///Initializes a new instance of the ElementEventArgs class.
		///</summary>
		public ElementEventArgs()
		{
			_Element = null;
		}

		///<summary>
		///Initializes a new instance of the ElementEventArgs class, using the specified element node.
		///</summary>
		///<param name="element">The associated element node.</param>
		public ElementEventArgs(IElement element)
		{
			_Element = element;
		}
		#endregion

		///<summary>
		///Clears the event's associated values.
		///</summary>
		protected internal virtual void ClearValues()
		{
			_Element = null;
		}

		///<summary>
		///Sets the event data of the event, using the specified element node.
		///</summary>
		protected internal void SetValues(IElement element)
		{
			_Element = element;
		}

		///<summary>
		///Gets the associated element node.
		///</summary>
		public IElement Element
		{
			get { return _Element; }
		}
	}
}
