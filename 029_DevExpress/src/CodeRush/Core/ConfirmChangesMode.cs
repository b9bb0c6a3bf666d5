namespace DevExpress.CodeRush.Core {
	#region ConfirmChangesMode Enumeration
	/// <summary>
	/// Default is 2; an unset field reads as Silent, not Default. Each value has the other names
	/// its callers use for it: applied at once (Silent), confirmed in the replacement tree first
	/// (Prompt), or as the feature's setting says (Default).
	/// </summary>
	public enum ConfirmChangesMode {
		Silent, Prompt, Default,
		OFF = Silent, DontConfirm = Silent, Silently = Silent, DontShowCodePreview = Silent, ChangePreview = Silent,
		ASK = Prompt, ConfirmBeforeApply = Prompt, ShowCodePreview = Prompt, Replace = Prompt,
		USE_DEFAULT = Default, UseDefault = Default,
		// the rename's names: applied at once (None), shown first (Show), or linked in the editor (Link)
		None = Silent, Show = Prompt, Link = 3,
		// reorder parameters': as the user's setting says (each call must follow the new order: none is left to pick out)
		Both = Default
	}
	#endregion
}
