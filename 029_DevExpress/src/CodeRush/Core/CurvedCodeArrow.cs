namespace DevExpress.CodeRush.Core
{
	using DevExpress.ZenmeRix.Adornments;

	/// <summary>
	/// A curved arrow between the ends of its range, showing code that moves: Forward points from
	/// the start of the range to its end, Backward the other way; Mirror bends it to the other side.
	/// </summary>
	public class CurvedCodeArrow : SimpleViewAdornment
	{
		CurvedCodeArrowDirection _Direction;
		bool _Mirror;

		protected override CodeViewAdornment CreateCodeViewAdornment(TextView textView)
		{
			CurvedCodeArrowDocAdornment adornment = new CurvedCodeArrowDocAdornment(this.Range, _Direction, _Mirror);
			return adornment.CreateTextViewAdornment(textView) as CodeViewAdornment;
		}

		public CurvedCodeArrowDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public bool Mirror
		{
			get { return _Mirror; }
			set { _Mirror = value; }
		}
	}
}
