namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// A whole-number property of a visual object (an adornment's "ZIndex", for one), as its
	/// callers register it beside the double, colour and point properties.
	/// </summary>
	public class IntProperty : Property<int> {
		public IntProperty(int value)
			: base(value) {
		}
		public static implicit operator IntProperty(int value) {
			return new IntProperty(value);
		}
	}
}
