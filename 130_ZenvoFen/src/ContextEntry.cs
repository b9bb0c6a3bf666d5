namespace ZenvoFen
{
	/// <summary>
	/// One context of a binding, with whether the binding asks for it.
	/// </summary>
	public class ContextEntry
	{
		ContextOption _Choice = ContextOption.Ignored;

		public ContextOption Choice
		{
			get { return _Choice; }
			set { _Choice = value; }
		}
	}
}
