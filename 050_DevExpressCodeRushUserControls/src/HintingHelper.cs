/*
 * Maps code issue kinds to icons in a shared 16x16 image list. GetIconIndex turns an issue type
 * into an index, or -1 for kinds it does not handle, and GetIssueImage loads that index. It
 * returns null for -1, and also when loading throws, after logging the exception.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls {
  class HintingHelper {
    /// <summary>
    /// Indexes into SharedImages.Images16x16.Images; they are not in the order of the issue kinds.
    /// </summary>
    public const int FileHasErrorsImageIndex = 78;
    public const int FileHasWarningsImageIndex = 80;
    public const int FileHasHintsImageIndex = 79;
    public const int FileHasDeadCodeImageIndex = 81;
    public const int IssueProviderImageIndex = 270;
    public const int FileHasDuplicateCodeImageIndex = 83;
    public const int FileHasCodeSmellImageIndex = 82;

    static Image GetIssueImage(int index) {
      // -1 is GetIconIndex's "no icon" result, checked before any lookup.
      if (index == -1) {
        return null;
      }
      try {
        return LoadIconFromResource(index);
      } catch (Exception e) {
        Log.SendException(e);
      }
      return null;
    }

    static Image LoadIconFromResource(int index) {
      return SharedImages.Images16x16.Images[index];
    }

    static int GetIconIndex(CodeIssueType issueType) {
      switch (issueType) {
        case CodeIssueType.Hint:
          return FileHasHintsImageIndex;
        case CodeIssueType.Warning:
          return FileHasWarningsImageIndex;
        case CodeIssueType.Error:
          return FileHasErrorsImageIndex;
        case CodeIssueType.CodeSmell:
          return FileHasCodeSmellImageIndex;
        case CodeIssueType.DeadCode:
          return FileHasDeadCodeImageIndex;
        case CodeIssueType.DuplicateCode:
          return FileHasDuplicateCodeImageIndex;
        default:
          return -1;
      }
    }

    public static Image GetIssueImage(CodeIssueType issueType) {
      return GetIssueImage(GetIconIndex(issueType));
    }
    public static Image GetIssueProviderImage() {
      return GetIssueImage(IssueProviderImageIndex);
    }
  }
}
