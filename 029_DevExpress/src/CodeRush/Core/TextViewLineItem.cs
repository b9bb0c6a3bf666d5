/*
 * Ties a line index, fixed at creation, to a text view.
 */
namespace DevExpress.CodeRush.Core
{
	public class TextViewLineItem : TextViewObject
	{
		private int _Index;

		internal TextViewLineItem(TextView view, int index) : base(view)
		{
			_Index = index;
		}

		public int Index { get { return _Index; } }
	}
}
