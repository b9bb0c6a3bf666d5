/*
 * One entry of a smart tag menu. It may hold named sub-items, it runs through Execute, and it can
 * show or hide a preview in a given rectangle. It also carries the caption, hint, image and
 * grouping data a menu needs to draw it.
 */
using System.Drawing;

namespace DevExpress.CodeRush.Core {
  public interface ISmartTagItem {
    ISmartTagItem[] GetSubMenuItems();
    ISmartTagItem GetSubMenuItem(string name);
    void SelectMenuItem(ISmartTagItem item);
    void Execute();
    void ShowPreview(Rectangle rectangle);
    /// <summary>
    /// This overload also hands back the rectangles the preview uses and a HintSurface legend
    /// through out parameters.
    /// </summary>
    void ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend);
    void HidePreview(Rectangle rectangle);
    string GetContextString();
    string Name { get; }
    string Caption { get; }
    string HintCaption { get; }
    string HintText { get; }
    string ParentMenu { get; }
    bool ShowBigHint { get; }
    bool HasSubMenuItems { get; }
    SmartTagItemType ItemType { get; }
    int ImageIndex { get; }
    Bitmap Image { get; set; }
    Color ImageBackColor { get;  set;  }
    TransparentBitmap TransparentBitmap { get; }
    SmartTagProviderBase Provider { get; set; }
    bool SortSubMenuItems { get; }
    bool BeginGroup { get; set; }
  }
}
