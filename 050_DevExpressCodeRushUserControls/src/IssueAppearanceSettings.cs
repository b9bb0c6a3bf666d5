/*
 * Holds the colors and icons used for code issues. Each color blends a base color with the editor
 * background through ColorServices.BlendColor, and the icon list gathers HintingHelper images
 * keyed by issue name. Everything is set once in the constructor, so a later change to the
 * background is not picked up.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	class IssueAppearanceSettings {
		public const int INT_IconSize = 14;
		public Color DefaultBackgroundColor { get; protected set; }

		public Color ErrorColor { get; protected set; }
		public Color WarningColor { get; protected set; }
		public Color HintColor { get; protected set; }
		public Color DeadCodeColor { get; protected set; }
		public Color DuplicateCodeColor { get; protected set; }
		public Color CodeSmellColor { get; protected set; }
		public ImageList Icons { get; protected set; }

		private Color CreateColor(Color baseColor) {
			return ColorServices.BlendColor(CodeRush.VSSettings.BackgroundColor, baseColor, 65);
		}
		private ImageList CreateImageList() {
			ImageList result = new ImageList();
			result.ColorDepth = ColorDepth.Depth24Bit;
			result.ImageSize = new Size(INT_IconSize, INT_IconSize);
			// Pure green pixels in the images are drawn as transparent.
			result.TransparentColor = Color.FromArgb(0, 255, 0);
			CollectImage(result, "error", CreateImage2(CodeIssueType.Error));
			CollectImage(result, "warning", CreateImage2(CodeIssueType.Warning));
			CollectImage(result, "hint", CreateImage2(CodeIssueType.Hint));
			CollectImage(result, "deadcode", CreateImage2(CodeIssueType.DeadCode));
			CollectImage(result, "duplicatecode", CreateImage2(CodeIssueType.DuplicateCode));
			CollectImage(result, "codesmell", CreateImage2(CodeIssueType.CodeSmell));
			return result;
		}
		private Image CreateImage2(CodeIssueType issueType){
			return HintingHelper.GetIssueImage(issueType);
			 }
		 /// <summary>
		 /// Issue kinds without an image are skipped, so the list can hold fewer than six entries;
		 /// look icons up by key rather than by position.
		 /// </summary>
		 private void CollectImage(ImageList list, string name, Image image) {
			 if(image == null) return;
			list.Images.Add(name, image);
		}
		public IssueAppearanceSettings() {
			DefaultBackgroundColor = CodeRush.VSSettings.BackgroundColor;
			ErrorColor = CreateColor(Color.Red);
			WarningColor = CreateColor(Color.DarkOrange);
			HintColor = CreateColor(Color.SteelBlue);
			DeadCodeColor = CreateColor(Color.DarkGray);
			DuplicateCodeColor = CreateColor(Color.DarkMagenta);
			CodeSmellColor = CreateColor(Color.LimeGreen);
			Icons = CreateImageList();
		}
	}
}
