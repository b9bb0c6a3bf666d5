namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Event
	{
		/// <summary>Drops the value the event starts with (an interface's event has none).</summary>
		public void ClearInitializer()
		{
			Initializer = null;
		}
	}
}
