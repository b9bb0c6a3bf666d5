/*
 * A smart-tag menu entry with a name, caption, hint text, optional image and optional child items,
 * backed by a ContentProvider that does the real work. Through the ISmartTagItem interface,
 * execute, preview, hide and context-string calls are forwarded to the provider, and choosing an
 * entry tells the provider which SubMenuItem, if any, was picked. Children added with
 * AddSubMenuItem are visible through the public SubMenuItems property, while the interface always
 * reports no children.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;

namespace DevExpress.Refactor.Core {
  public class SubMenuItem : ISmartTagItem {

    #region Variables

    #region Private Variables

    string _Name;
    string _Caption;
    string _HintText;
    ContentProvider _Provider;
    object _Tag;

    string _ParentMenu;
    TransparentBitmap _Image;

    List<SubMenuItem> _SubMenuItems;

    #endregion

    #endregion

    #region Constructors

    /// <summary>
    /// With only a name, the caption is the name and the hint text is empty.
    /// </summary>
    public SubMenuItem(string name) : this(name, name, string.Empty) {
    }

    public SubMenuItem(string name, string caption) : this(name, caption, string.Empty) {
    }

    /// <summary>
    /// A null value for any of the three texts is stored as an empty string.
    /// </summary>
    public SubMenuItem(string name, string caption, string hintText) {
      this.SetName(name);
      this.SetCaption(caption);
      this.SetHintText(hintText);
    }

    #endregion

    #region Properties

    #region Public Properties

    public string Name {
      get { return _Name; }
    }
    public string Caption {
      get { return _Caption; }
    }
    public string HintText {
      get { return _HintText; }
    }

    public string ParentMenu {
      get { return _ParentMenu; }
    }
    public bool ShowBigHint {
      get {
        // Without a provider the big hint is shown; otherwise it is shown only when the provider
        // has no preview of its own.
        if (_Provider == null)
          return true;
        return !_Provider.HasOwnPreview;
      }
    }
    public int ImageIndex
    {
      get; set; 
    }

    public Bitmap Image {
      get {
        if (_Image == null)
          return null;
        else {
          return _Image.Bitmap;
        }
      }
      // The first set wraps the bitmap in a new TransparentBitmap; later sets replace the bitmap
      // inside that wrapper.
      set {
        if (_Image == null)
          _Image = new TransparentBitmap(value);
        else
          _Image.Bitmap = value;
      }
    }

    #region ISmartTagItem Members

    public Color ImageBackColor {
      get {
        if (_Image == null)
          return Color.Empty;
        return _Image.TransparentColor;
      }
      set {
        if (_Image == null)
          _Image = new TransparentBitmap(value);
        else
          _Image.TransparentColor = value;
      }
    }

    #endregion

    /// <summary>
    /// Null until Image or ImageBackColor has been set.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public TransparentBitmap TransparentBitmap {
      get { return _Image; }
    }
    public ContentProvider Provider {
      get { return _Provider; }
    }
    public object Tag
    {
      get { return _Tag; }
      set { _Tag = value; }
    }
    public SubMenuItem[] SubMenuItems
    {
      get
      {
        // Returns an empty array when there are no children, and otherwise a new copy of the list.
        if (_SubMenuItems == null || _SubMenuItems.Count == 0)
          return new SubMenuItem[] { };
        else
          return _SubMenuItems.ToArray();
      }
    }
    public bool HasSubMenuItems
    {
          get
          {
          return _SubMenuItems != null && _SubMenuItems.Count > 0;
    }
    }
    #endregion

    #endregion

    #region Methods

    private void SetName(string value) {
      _Name = value;
      if (_Name == null)
        _Name = string.Empty;
    }
    private void SetCaption(string value) {
      _Caption = value;
      if (_Caption == null)
        _Caption = string.Empty;
    }
    private void SetHintText(string value) {
      _HintText = value;
      if (_HintText == null)
        _HintText = string.Empty;
    }
    /// <summary>
    /// The ISmartTagItem members below that use the provider read it without a null check, so it
    /// has to be set before the item is used through that interface.
    /// </summary>
    public void SetProvider(ContentProvider value) {
      _Provider = value;
    }
    
    public void AddSubMenuItem(SubMenuItem subMenuItem) 
    {
      // The child list is created on the first add; null items are not filtered out.
      if (_SubMenuItems == null)
        _SubMenuItems = new List<SubMenuItem>();
      _SubMenuItems.Add(subMenuItem);
    }

    #region ISmartTagItem Members
    #region ISmartTagItem Members

    ISmartTagItem[] ISmartTagItem.GetSubMenuItems()
    {
      return new ISmartTagItem[] { };
    }

    ISmartTagItem ISmartTagItem.GetSubMenuItem(string name)
    {
      return null;
    }


    #endregion

    /// <summary>
    /// Any selection that is not a SubMenuItem, including null, clears the provider's selected
    /// item.
    /// </summary>
    void ISmartTagItem.SelectMenuItem(ISmartTagItem item) {
      
      
      // To notify users on description selection
      if (item is SubMenuItem) {
        _Provider.SetSelectedSubMenuItem(item as SubMenuItem);
      }
      else {
        _Provider.SetSelectedSubMenuItem(null);
      }
    }

    string ISmartTagItem.Name {
      get { return this.Name; }
    }
    string ISmartTagItem.Caption {
      get { return this.Caption; }
    }
    /// <summary>
    /// The hint caption reuses the caption.
    /// </summary>
    string ISmartTagItem.HintCaption {
      get { return this.Caption; }
    }
    string ISmartTagItem.HintText {
      get { return this.HintText; }
    }
    bool ISmartTagItem.HasSubMenuItems {
      get { return false; }
    }
    SmartTagItemType ISmartTagItem.ItemType {
      get { return SmartTagItemType.Default; }
    }
    void ISmartTagItem.Execute() {
      _Provider.Execute();
    }
    void ISmartTagItem.ShowPreview(Rectangle rectangle) {
      _Provider.ShowContentPreview(rectangle);
    }
    void ISmartTagItem.ShowPreview(Rectangle rectangle, out Rectangle[] rectangles, out HintSurface legend) {
      _Provider.ShowContentPreview(rectangle, out rectangles, out legend);
    }
    void ISmartTagItem.HidePreview(Rectangle rectangle) {
      _Provider.HideContentPreview(rectangle);
    }
    SmartTagProviderBase ISmartTagItem.Provider {
      get { return _Provider.SmartTagProvider; }
      set { _Provider.SmartTagProvider = value; }
    }
    string ISmartTagItem.GetContextString() {
      return _Provider.GetContextString();
    }

    #endregion

    #endregion

    #region Public Properties

    public bool SortSubMenuItems {
      // False when there is no provider.
      get { return _Provider != null && _Provider.SortSubMenuItems; }
    }
    #endregion
    public bool BeginGroup { get; set; }
  }
}
