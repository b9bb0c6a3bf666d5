using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData.Signatures {
	/// <summary>
	/// Optional is the default value of this enum.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Advanced )]
	public enum CustomModifierKind {
		/// <summary>
		/// Modopt
		/// </summary>
		Optional,
		/// <summary>
		/// Modreq
		/// </summary>
		Required,
	}
}
