using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Foundation.Options {
	/// <summary>Places an options page in the options dialog: its category and name.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RegisterOptionsPageAttribute : Attribute {
		public RegisterOptionsPageAttribute(string category, string pageName) {
			Category = category;
			PageName = pageName;
		}
		public string Category { get; }
		public string PageName { get; }
	}

	/// <summary>An options page's type, with where its RegisterOptionsPage attribute places it.</summary>
	public class OptionsPageType {
		public OptionsPageType(Type type) {
			Type = type;
			RegisterOptionsPageAttribute attribute = type.GetCustomAttributes(typeof(RegisterOptionsPageAttribute), true).OfType<RegisterOptionsPageAttribute>().FirstOrDefault();
			if (attribute != null) {
				Category = attribute.Category;
				PageName = attribute.PageName;
			}
		}
		public Type Type { get; }
		public string Category { get; }
		public string PageName { get; }

		public static OptionsPageType[] FromTypes(params Type[] types) {
			return types.Select(t => new OptionsPageType(t)).ToArray();
		}
	}

	/// <summary>Hands the options dialog a part's pages (Export(typeof(IOptionsPageTypeProvider))).</summary>
	public interface IOptionsPageTypeProvider {
		OptionsPageType[] GetOptionPageTypes();
	}

	/// <summary>
	/// A page of the options dialog: it shows the options container LoadOptions reads (its data
	/// context), and Save writes it back through the storage.
	/// </summary>
	public partial class OptionsPage : UserControl {
		[Import]
		public IOptionsStorageService OptionsStorage { get; set; }

		public string Description { get; set; }
		public Uri Uri { get; set; }

		protected virtual OptionsContainer LoadOptions() {
			return null;
		}

		protected T LoadOptions<T>() where T : OptionsContainer, new() {
			return OptionsStorage == null ? new T() : OptionsStorage.GetOptions<T>(CRCOptionLanguages.Neutral);
		}

		public void Load() {
			DataContext = LoadOptions();
		}

		public void Save() {
			OptionsContainer options = DataContext as OptionsContainer;
			if (options != null && OptionsStorage != null)
				OptionsStorage.SaveOptions(options, CRCOptionLanguages.Neutral);
		}
	}
}
