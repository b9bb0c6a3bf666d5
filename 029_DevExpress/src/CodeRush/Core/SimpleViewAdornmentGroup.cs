namespace DevExpress.CodeRush.Core
{
	using System.Collections.Generic;

	/// <summary>
	/// Adornments shown and taken off together, such as the previews of one change: Add shows each
	/// of them in a view, Clear takes them off every view and empties the group.
	/// </summary>
	public class SimpleViewAdornmentGroup
	{
		readonly List<ITextViewAdornment> _Adornments = new List<ITextViewAdornment>();

		public void AddPreview(ITextViewAdornment adornment)
		{
			if (adornment != null)
				_Adornments.Add(adornment);
		}

		public void Add(TextView textView)
		{
			if (textView == null)
				return;
			foreach (ITextViewAdornment adornment in _Adornments)
				adornment.Add(textView);
		}

		public void Clear()
		{
			foreach (ITextViewAdornment adornment in _Adornments)
				adornment.Remove();
			_Adornments.Clear();
		}
	}
}
