namespace DevExpress.CodeRush.Core
{
	using System.Collections.Generic;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Adornments;
	using DevExpress.ZenmeRix.Platform.Drawing;

	/// <summary>
	/// A ready-made adornment (an arrow, an underline, a brush stroke) over one range: set its
	/// colors and range, then Add it to the views that show it. Each view gets its own code view
	/// adornment from CreateCodeViewAdornment, painted with these colors; Remove takes them all off.
	/// </summary>
	public abstract class SimpleViewAdornment : ITextViewAdornment
	{
		const string STR_Holder = "CR_Editor";
		readonly Dictionary<TextView, CodeViewAdornment> _ViewAdornments = new Dictionary<TextView, CodeViewAdornment>();
		SourceRange _Range = SourceRange.Empty;
		Color _FillColor;
		Color _OutlineColor;

		protected abstract CodeViewAdornment CreateCodeViewAdornment(TextView textView);

		/// <summary>
		/// Shows the adornment in the view, replacing what it showed there before; nothing is shown
		/// when the view can't make it.
		/// </summary>
		public void Add(TextView textView)
		{
			if (textView == null)
				return;
			RemoveFrom(textView);
			CodeViewAdornment adornment = CreateCodeViewAdornment(textView);
			if (adornment == null)
				return;
			adornment.FillColor = _FillColor;
			adornment.OutlineColor = _OutlineColor;
			_ViewAdornments.Add(textView, adornment);
			textView.AddAdornment(STR_Holder, adornment);
		}

		void RemoveFrom(TextView textView)
		{
			CodeViewAdornment adornment;
			if (!_ViewAdornments.TryGetValue(textView, out adornment))
				return;
			_ViewAdornments.Remove(textView);
			textView.RemoveAdornment(adornment);
		}

		public void Remove()
		{
			foreach (TextView textView in new List<TextView>(_ViewAdornments.Keys))
				RemoveFrom(textView);
		}

		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
		public Color FillColor
		{
			get { return _FillColor; }
			set
			{
				_FillColor = value;
				foreach (CodeViewAdornment adornment in _ViewAdornments.Values)
					adornment.FillColor = value;
			}
		}
		public Color OutlineColor
		{
			get { return _OutlineColor; }
			set
			{
				_OutlineColor = value;
				foreach (CodeViewAdornment adornment in _ViewAdornments.Values)
					adornment.OutlineColor = value;
			}
		}
	}
}
