using System;
using System.Collections;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// One selected line while it is inverted: Handled is set once an inversion has replaced it.
	/// </summary>
	public class SelectionInversionResult
	{
		private string _Line;
		private bool _Handled;

		public SelectionInversionResult(string line)
		{
			_Line = line;
		}
		public string Line
		{
			get { return _Line; }
			set { _Line = value; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}

	/// <summary>
	/// The selected lines with their inversions. The result that handles the most lines wins.
	/// </summary>
	public class SelectionInversionResultCollection : CollectionBase
	{
		public int Add(SelectionInversionResult result)
		{
			return InnerList.Add(result);
		}
		public SelectionInversionResult this[int index]
		{
			get { return (SelectionInversionResult)InnerList[index]; }
		}
		public int HandledCount
		{
			get
			{
				int count = 0;
				for (int i = 0; i < Count; i++)
					if (this[i].Handled)
						count++;
				return count;
			}
		}
		/// <summary>
		/// A copy with its own entries, so that trying an inversion on it leaves this one as it is.
		/// </summary>
		public SelectionInversionResultCollection Clone()
		{
			SelectionInversionResultCollection copy = new SelectionInversionResultCollection();
			for (int i = 0; i < Count; i++)
			{
				SelectionInversionResult result = new SelectionInversionResult(this[i].Line);
				result.Handled = this[i].Handled;
				copy.Add(result);
			}
			return copy;
		}
	}
}
