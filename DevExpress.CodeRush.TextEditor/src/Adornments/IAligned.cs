using System.Windows;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>How a model's visual sits in the rectangle of its span.</summary>
	public interface IAligned {
		VerticalAlignment VerticalAlignment { get; }
		HorizontalAlignment HorizontalAlignment { get; }
	}
}
