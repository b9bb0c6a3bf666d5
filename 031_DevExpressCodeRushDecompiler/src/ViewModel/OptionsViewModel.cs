using System;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
	using DevExpress.Mvvm;
	using DevExpress.CodeRush.Decompiler.Options;
	using DevExpress.CodeRush.Platform.Options;

	public class OptionsViewModel : ViewModelBase, IOptionsViewModel {
		private IDecompilerOptions options;
		private IOptionsStorageService service;
		/// <summary>
		/// The service is cached only once a handler supplies a non-null one. Until then, every
		/// access raises RequestOptionService again.
		/// </summary>
		protected IOptionsStorageService Service {
			get {
				if(this.service != null)
					return this.service;
				RequestOptionServiceEventArgs args = new RequestOptionServiceEventArgs();
				this.TriggerRequestOptionService(args);
				this.service = args.OptionService;
				return args.OptionService;
			}
		}
		public IDecompilerOptions Options {
			get {
				if(this.options != null)
					return this.options;
				this.Restore();
				return this.options;
			}
			// Every assignment raises OptionsChanged, including the one that Restore makes.
			set {
				this.options = value;
				this.TriggerOptionsChanged();
			}
		}
		public event EventHandler OptionsChanged;
		public event EventHandler<RequestOptionServiceEventArgs> RequestOptionService;
		public void TriggerOptionsChanged() {
			if(this.OptionsChanged != null)
				this.OptionsChanged(this, null);
		}
		public void TriggerRequestOptionService(RequestOptionServiceEventArgs e) {
			if(this.RequestOptionService != null)
				this.RequestOptionService(this, e);
		}

		public void Restore() {
			if(this.Service == null) {
				this.Options = new DecompilerOptions();
				return;
			}
			this.Options = this.Service.LoadOptions<DecompilerOptions>("Neutral");
		}
		public void Save() {
			if(this.Service == null)
				return;
			// The cast throws unless Options is an OptionsContainer.
			this.Service.SaveOptions((OptionsContainer)this.Options, "Neutral");
		}
	}
}
