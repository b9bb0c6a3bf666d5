namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Sets when the attribute suffix is added to a name.
	/// </summary>
	enum AttributeSyffixAppendOptions {
		DoNotAppend = 0,
		AppendIfAbsent = 1,
		Always = 2
	}
	/// <summary>
	/// The kind of change found between two versions of an element.
	/// </summary>
	public enum CodeDifferenceType {
		Name = 0,
		ElementType = 1,
		MemberContent = 2,
		NewElement = 3,
		SignatureChanged = 4,
		ChangedElement = 5,
		DeletedElement = 6,
		// The names the feature advisor's (003) tree matching writes and its rules read: an added element (in
		// NewElement), a deleted one (in Element), one changed in place (both); Remove is the comparer's new
		// node that no old one resembles.
		Insert = NewElement,
		Add = NewElement,
		AddNode = NewElement,
		ElementAdded = NewElement,
		Delete = DeletedElement,
		ElementDeleted = DeletedElement,
		Modify = ChangedElement,
		ElementChanged = ChangedElement,
		Remove = 7
	}
	public enum CssStyleFindingMode {
		ById = 0,
		ByClassName = 1,
		/// <summary>The names the style searchers (106) use.</summary>
		Id = ById,
		ClassName = ByClassName
	}
	/// <summary>
	/// The registration call that declared a dependency property or routed event.
	/// </summary>
	public enum DependencyRegisterType {
		None = 0,
		DependencyRegister = 1,
		DependencyRegisterAttached = 2,
		DependencyRegisterReadOnly = 3,
		DependencyRegisterAttachedReadOnly = 4,
		DependencyAddOwner = 5,
		DependencyOverrideMetadata = 6,
		AnimatableRegisterProperty = 7,
		EventManagerRegisterRoutedEvent = 8,
		XpfDependencyRegister = 9,
		XpfDependencyRegisterAttached = 10,
		XpfDependencyRegisterReadOnly = 11
	}
}
