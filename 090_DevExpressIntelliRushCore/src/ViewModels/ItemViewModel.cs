using System.Collections.Generic;
using System.Windows.Documents;
using DevExpress.Mvvm;

namespace DevExpress.IntelliRush.Core {
	/// <summary>
	/// Base of the entries of a completion list and of their overload submenus. Services (the
	/// session context, text parts, measurements) come from the parent view model's container.
	/// </summary>
	public abstract class ItemViewModel : ViewModelBase {
		protected ItemViewModel(object parentViewModel) {
			ParentViewModel = parentViewModel;
		}
		public IIntelliRushSessionContext Context { get { return ServiceContainer.GetService<IIntelliRushSessionContext>(); } }
		protected ITextPartsService TextPartsService { get { return ServiceContainer.GetService<ITextPartsService>(); } }
		protected IIntellisenseUIContext IntellisenseUIContext { get { return ServiceContainer.GetService<IIntellisenseUIContext>(); } }
		protected abstract IEnumerable<Inline> GetDescriptionItems();
		public IEnumerable<Inline> DescriptionItems { get { return GetDescriptionItems(); } }
		public abstract bool HasDescription { get; }
	}
}
