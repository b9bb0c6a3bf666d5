/*
 * Holds the data for one member icon adornment: its image, the file path, the member's position in
 * that file, and the layout answers the adornment host asks for. The factory creates it and the
 * host hands it the adornment through SetAdornment. A click on the visual built by
 * CreateVisualElement is then passed back to the listener together with that adornment and path.
 */
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	internal class MemberIconAdornmentModel : DevExpress.Mvvm.BindableBase, IMemberIconDocumentAdornmentModel
	{
		private ImageSource image;
		private string filePath;
		private IMemberIconClickListener listener;
		private TextSpanDocumentAdornment adornment;

		public IEnumerable<string> CollidingItems { get; } = new string[] { "EditorText", "ReserveSpaceAdornment" };
		public MemberIconAdornmentModel(ImageSource image, int memberLocation, string filePath, IMemberIconClickListener listener)
		{
			this.image = image;
			this.filePath = filePath;
			this.listener = listener;
			this.MemberLocation = memberLocation;
		}

		public void OnClick(Control visual)
		{
			// Until SetAdornment has run the adornment is null, and the factory's OnClick then
			// returns without showing a menu.
			listener.OnClick(visual, this.adornment, this.FilePath);
		}

		public double CalculateHeight(ITextView wpfView)
		{
			// Height and width both equal the line height, so a 16-pixel line gives a 16 by 16
			// icon.
			return wpfView.LineHeight;
		}

		public double CalculateWidth(ITextView wpfView)
		{
			return wpfView.LineHeight;
		}

		public void SetAdornment(TextSpanDocumentAdornment adornment)
		{
			this.adornment = adornment;
		}

		public FrameworkElement CreateVisualElement(ITextView wpfView, TextViewAdornment viewAdornment)
		{
			return new MemberIconVisual() { DataContext = this };
		}

		public void AddedToHolder()
		{
		}

		public void RemovedFromHolder()
		{
		}

		public Brush TextViewBackground { get; private set; }
		public string FilePath => filePath;
		public int MemberLocation { get; }
		public TextLineGeometryKind Geometry => TextLineGeometryKind.ExpandToTextMargin;
		public HorizontalAlignment HorizontalAlignment => HorizontalAlignment.Stretch;
		public ImageSource Image => this.image;
		public Direction LocationMove => Direction.Left;
		public ResolveCollisionStrategy Strategy => ResolveCollisionStrategy.ShrinkHolder;
		public VerticalAlignment VerticalAlignment => VerticalAlignment.Stretch;
		public string Feature => MemberIconService.FeatureName;
	}
}
