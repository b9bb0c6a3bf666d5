using System.ComponentModel;
using System;

namespace DevExpress.CodeRush.Core {
	[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
	public enum RefactoringAvailability {
		/// <summary>
		/// NotAvailable is zero, so a default value reads as not available.
		/// </summary>
		NotAvailable = 0x00,
		/// <summary>The name the refactoring core checks against; the same value as NotAvailable.</summary>
		Unavailable = NotAvailable,
		/// <summary>Not available: the name the markup refactorings use.</summary>
		None = NotAvailable,

		/// <summary>
		/// The obsolete members keep values 1, 3 and 4 taken, and only NotAvailable and Available
		/// are meant for use.
		/// </summary>
		[Obsolete("Do not use.")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		NotRecommended = 0x01,

		Available = 0x02,
		/// <summary>Available, offered in the menu and as a hint (make member static's name).</summary>
		MenuAndHint = Available,
		/// <summary>Available as a rename of the reference (update obsolete reference's name).</summary>
		Rename = Available,

		[Obsolete("Do not use.")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		AvailableWithCaution = 0x03,

		[Obsolete("Do not use.")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		Recommended = 0x04,

		/// <summary>
		/// Not available here, but still shown (with its captions) so the user learns why; a hard
		/// one is shown greyed, a soft one only in the menu.
		/// </summary>
		SoftUnavailable = 0x05,
		HardUnavailable = 0x06,
		/// <summary>Available (offered through the smart tag): as Available.</summary>
		SmartTag = Available,
		/// <summary>Available in full: as Available.</summary>
		FullyAvailable = Available,
		/// <summary>Available: the names the string and formatting refactorings use.</summary>
		Enabled = Available,
		Default = Available,
		SelectionAvailable = Available,
		Expand = Available,
		Active = Available,
		/// <summary>The names the call-parameter refactorings use: never here, and available in this context.</summary>
		Never = NotAvailable,
		SatisfiedByContext = Available,
		Full = Available,
		/// <summary>Available with the sub-menu the check defined (move type to namespace's namespaces).</summary>
		Defined = Available,
	};
}
