namespace DevExpress.CodeRush.Core {
	public sealed partial class OptionsServices {
		static readonly OptionsCategories _Categories = new OptionsCategories();
		/// <summary>The names of the options dialog's categories that plug-ins keep their pages under.</summary>
		public OptionsCategories Categories { get { return _Categories; } }
	}

	/// <summary>The names of the options dialog's categories.</summary>
	public sealed class OptionsCategories {
		internal OptionsCategories() { }
		/// <summary>The category of the IDE's own settings ("IDE").</summary>
		public string IDE { get { return "IDE"; } }
	}
}
