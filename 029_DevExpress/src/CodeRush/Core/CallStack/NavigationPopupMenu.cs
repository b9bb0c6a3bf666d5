/*
 * Popup menu listing candidate navigation targets, one button per element. CreateInstance builds
 * the buttons, then fills and shows a zero-size, fully transparent menu at the given point. The
 * caller then shows the popup and subscribes to ElementAccepted. Each button carries its element
 * in Tag, and accepting an item raises ElementAccepted with that element.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace DevExpress.CodeRush.Core.CallStack {
  public class NavigationPopupMenu : PopupMenu {
    /// <summary>
    /// One instance is shared by all menus and refilled by SetValues before each raise, so handlers
    /// should read the element during the call rather than keep the arguments.
    /// </summary>
    private static ElementEventArgs _ElementAcceptedEventArgs = new ElementEventArgs();
    public event EventHandler<ElementEventArgs> ElementAccepted;
    public static NavigationPopupMenu CreateInstance(Point p, IEnumerable<IElement> navigationTargets) {
      var menu = new NavigationPopupMenu() {
        Size = new Size(0, 0),
        Location = p
      };
      IEnumerable<BarItem> buttons = CreateButtons(navigationTargets);
      menu.FillItems(buttons);
      menu.Show();
      menu.Opacity = 0;
      return menu;
    }
    /// <summary>
    /// Returns null for a null or empty sequence. Each caption uses the element's signature and
    /// falls back to its name.
    /// </summary>
    public static IEnumerable<BarItem> CreateButtons(IEnumerable<IElement> navigationTargets) {
      if (navigationTargets == null || !navigationTargets.Any())
        return null;
      var collection = new List<BarItem>();
      foreach (var lElement in navigationTargets) {
        var button = new BarButtonItem();
        string signature = SignatureBuilder.GetSignature(lElement);
        if (signature == null)
          button.Caption = lElement.Name;
        else
          button.Caption = signature;
        button.Tag = lElement;
        Image image = GetGlyphImage(lElement);
        if (image != null)
          button.Glyph = image;
        collection.Add(button);
      }
      return collection;
    }
    /// <summary>
    /// Any failure getting the image, such as an index outside the image list, yields null, and the
    /// button then has no glyph.
    /// </summary>
    private static Image GetGlyphImage(IElement lElement) {
      Image result = null;
      try {
        result = CodeRush.Resources.SourceModelImages.Images[lElement.ImageIndex] as Image;
      }
      catch { }
      
      return result;
    }
    protected override void OnItemAccepted(ItemClickEventArgs e) {
      base.OnItemAccepted(e);
      // Items whose Tag is not an element raise nothing.
      IElement element = e.Item.Tag as IElement;
      if (element != null)
        OnAccepted(element);
    }
    private void OnAccepted(IElement element) {
      _ElementAcceptedEventArgs.SetValues(element);
      OnElementAccepted(_ElementAcceptedEventArgs);
    }
    private void OnElementAccepted(ElementEventArgs ea) {
      EventHandler<ElementEventArgs> handler = ElementAccepted;
      if (handler != null)
        handler(this, ea);
    }
  }
}
