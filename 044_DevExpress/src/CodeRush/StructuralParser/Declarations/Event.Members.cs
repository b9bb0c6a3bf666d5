namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Event
	{
		/// <summary>Drops the value the event starts with (an interface's event has none).</summary>
		public void ClearInitializer()
		{
			Initializer = null;
		}

		/// <summary>The add accessor (Adder), as IEventElement names it; null for an event with none.</summary>
		public EventAdd AddMethod { get { return Adder; } }
		/// <summary>The remove accessor (Remover), as IEventElement names it; null for an event with none.</summary>
		public EventRemove RemoveMethod { get { return Remover; } }
	}
}
