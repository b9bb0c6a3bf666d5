using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Foundation.References.ViewModels {
	/// <summary>Which scope groups the references tree shows above its places (none: a flat list).</summary>
	public class ScopeFilter {
		public static ScopeFilter CreateEmpty() {
			return new ScopeFilter();
		}
		public bool ShowProjectNodes { get; set; }
		public bool ShowFolderNodes { get; set; }
		public bool ShowFileNodes { get; set; }
		public bool ShowNamespaceNodes { get; set; }
		public bool ShowClassNodes { get; set; }
		public bool ShowMemberNodes { get; set; }
	}
	/// <summary>The scope groups as the window's options keep them.</summary>
	public class ScopeFilterOptions {
		public bool ShowProject { get; set; }
		public bool ShowFolder { get; set; }
		public bool ShowFile { get; set; }
		public bool ShowNamespace { get; set; }
		public bool ShowClass { get; set; }
		public bool ShowMember { get; set; }
		public ScopeFilter ToFilter() {
			return new ScopeFilter {
				ShowProjectNodes = ShowProject, ShowFolderNodes = ShowFolder, ShowFileNodes = ShowFile,
				ShowNamespaceNodes = ShowNamespace, ShowClassNodes = ShowClass, ShowMemberNodes = ShowMember
			};
		}
	}
	/// <summary>Where a session's code preview stands beside its tree: none (stretched), at the bottom or at the right.</summary>
	public enum PreviewAlignment {
		None,
		Bottom,
		Right
	}
	public class PreviewOptions : OptionsContainer {
		PreviewAlignment previewAlignment;
		public PreviewAlignment PreviewAlignment {
			get { return previewAlignment; }
			set { SetProperty(ref previewAlignment, value, nameof(PreviewAlignment)); }
		}
		/// <summary>A copy of these options (they hold values only, so a deep copy is the same).</summary>
		public OptionsContainer CloneContainer(bool deep) {
			return new PreviewOptions { previewAlignment = previewAlignment };
		}
	}
	/// <summary>The sessions' options: the scope groups and the preview's place.</summary>
	public class SessionsOptions {
		public ScopeFilterOptions ScopeFilter { get; set; } = new ScopeFilterOptions();
		public PreviewOptions Preview { get; set; } = new PreviewOptions();
	}
}
