/*
 * Maps code issue types to icons in the shared 16x16 image list and draws them. GetIconIndex picks
 * an index. GetIssueImage fetches the image with a range check and logs any exception.
 * DrawHeaderIcon paints the icon as a square at a given offset.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	class IssueImages {
		public const int FileHasErrorsImageIndex = 78;
		public const int FileHasWarningsImageIndex = 80;
		public const int FileHasHintsImageIndex = 79;
		public const int FileHasCodeSmellsImageIndex = 82;
		public const int FileHasDeadCodeImageIndex = 81;
		public const int FileHasDuplicateCodeImageIndex = 30;

		public static Image GetIssueImage(CodeIssueType issueType)
		{
			int index = GetIconIndex(issueType);
			try
			{
				return GetIssueImage(index);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
			return null;
		}

		public static void DrawHeaderIcon(Graphics g, CodeIssueType issueType, int iconSize, int iconOffset)
		{
			Image image = GetIssueImage(issueType);
			if (image == null)
				return;
			try
			{
				// The fetched image is disposed as soon as it has been drawn.
				using (image)
				{
					// Example: iconSize 16 and iconOffset 2 draw a 16x16 icon with its corner at
					// (2,2).
					Rectangle prectImage = new Rectangle(iconOffset, iconOffset, iconSize, iconSize);
					g.DrawImage(image, prectImage);
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		public static Image GetIssueImage(int imageIndex)
		{
			// Index 0 and any index at or past the list count return null instead of throwing.
			if (imageIndex <= 0 || imageIndex >= SharedImages.Images16x16.Images.Count)
				return null;
			return SharedImages.Images16x16.Images[imageIndex];
		}

		public static bool ImageExists(CodeIssueType issueType)
		{
			return ImageExists(GetIconIndex(issueType));
		}

		public static bool ImageExists(int index)
		{
			return index >= 0 && index < SharedImages.Images16x16.Images.Count;
		}

		public static int GetIconIndex(CodeIssueType issueType)
		{
			switch (issueType)
			{
				case CodeIssueType.Error:
					return FileHasErrorsImageIndex;
				case CodeIssueType.Hint:
					return FileHasHintsImageIndex;
				case CodeIssueType.DeadCode:
					return FileHasDeadCodeImageIndex;
				case CodeIssueType.Warning:
					return FileHasWarningsImageIndex;
				case CodeIssueType.DuplicateCode:
					return FileHasDuplicateCodeImageIndex;
				case CodeIssueType.CodeSmell:
					return FileHasCodeSmellsImageIndex;
			}
			// Types not listed here return -1, which the range checks treat as having no image.
			return -1;
		}
	}
}
