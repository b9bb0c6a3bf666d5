/*
 * Exposes a resource's data and whether it displays as an image or a resource dictionary, raising
 * change notifications only when a value changes.
 */
namespace DevExpress.CodeRush.Decompiler.ViewModel {
	using DevExpress.Mvvm;
	using DevExpress.CodeRush.Decompiler.DataModel.Resources;
	public class ResourceViewModel : ViewModelBase, IResourceViewModel {
		private bool active;
		private object data;
		public bool Active {
			get { return active; }
			set {
				if (active == value)
					return;
				active = value;
				RaisePropertyChanged("Active");
			}
		}
		public object Data {
			get { return data; }
			set {
				// This is a reference comparison, so an equal but distinct object still counts as
				// a change. IsImage and IsResourceDictionary are raised too, because both derive
				// from Data.
				if (data == value)
					return;
				data = value;
				RaisePropertyChanged("Data");
				RaisePropertyChanged("IsImage");
				RaisePropertyChanged("IsResourceDictionary");
			}
		}
		public bool IsImage {
			get { return ResourceHelper.IsImage(Data) || ResourceHelper.IsIcon(Data); }
		}
		public bool IsResourceDictionary {
			get { return ResourceHelper.IsResourceDictionary(Data); }
		}
	}
}
