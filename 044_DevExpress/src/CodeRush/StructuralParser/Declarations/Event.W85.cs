namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Event
	{
		/// <summary>The add accessor (Adder), as IEventElement names it; null for an event with none.</summary>
		public EventAdd AddMethod { get { return Adder; } }
		/// <summary>The remove accessor (Remover), as IEventElement names it; null for an event with none.</summary>
		public EventRemove RemoveMethod { get { return Remover; } }
	}
}
