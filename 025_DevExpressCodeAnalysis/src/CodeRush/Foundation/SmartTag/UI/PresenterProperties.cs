using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace DevExpress.CodeRush.Foundation.SmartTag.UI {
	/// <summary>The brushes the smart-tag menu paints with.</summary>
	public class PresenterBrushes {
		public Brush SelectedItemBackgroundBrush { get; set; }
	}

	/// <summary>The text properties and brushes the menu's view models show their entries in.</summary>
	public interface IPresenterPropertiesProvider {
		TextRunProperties TextRunProperties { get; }
		PresenterBrushes Brushes { get; }
	}

	public interface IHasPresenterBrushes {
		PresenterBrushes Brushes { get; }
	}

	/// <summary>An entry with an image of the IDE's image catalog.</summary>
	public interface IHasImageMoniker {
		object ImageMoniker { get; }
		bool HasMoniker { get; }
	}

	/// <summary>The template that shows an entry's catalog image.</summary>
	public interface IHasImageMonikerTemplateProvider {
		DataTemplate GetDataTemplate(IHasImageMoniker owner);
	}
}
