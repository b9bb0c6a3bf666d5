namespace DevExpress.CodeAnalysis {
	/// <summary>The IDE's fonts and colours of the editor's classifications, as the IDE integration exports them.</summary>
	public interface IFontsAndColors {
	}
}
