using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using DevExpress.CodeRush.Menus;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Design;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// How an action shows on a toolbar (ToolbarBase places it on the bar named ToolbarName). Once
  /// the toolbar has given it its button, a change of the pressed or enabled state shows on it.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class ToolbarAction {
    Action _ParentAction;
    IMenuButton _Button;
    bool _PlaceIntoToolbar;
    string _ToolbarName;
    string _Caption;
    Bitmap _Image;
    int _ImageIndex = -1;
    int _Index = -1;
    bool _BeginGroup;
    bool _ButtonIsPressed;
    bool _Enabled = true;
    ToolbalTarget _Target = ToolbalTarget.Editor;

    internal void SetParentAction(Action action) {
      _ParentAction = action;
    }
    internal void SetButton(IMenuButton button) {
      _Button = button;
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public uint CommandId { get; set; }

    [DefaultValue(false), Description("Places a button for this action on the toolbar named ToolbarName.")]
    public bool PlaceIntoToolbar {
      get { return _PlaceIntoToolbar; }
      set { _PlaceIntoToolbar = value; }
    }
    [DefaultValue(null)]
    public string ToolbarName {
      get { return _ToolbarName; }
      set { _ToolbarName = value; }
    }
    [DefaultValue(null)]
    public string Caption {
      get { return _Caption; }
      set { _Caption = value; }
    }
    [DefaultValue(null)]
    public Bitmap Image {
      get { return _Image; }
      set { _Image = value; }
    }
    [Browsable(false)]
    public object Images {
      get { return DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16; }
    }
    [DefaultValue(-1), Editor(typeof(ImageIndexesEditor), typeof(UITypeEditor)), ImageList("Images")]
    public int ImageIndex {
      get { return _ImageIndex; }
      set { _ImageIndex = value; }
    }
    /// <summary>
    /// The button's face: the shared 16x16 image at ImageIndex, else Image; null when there is neither.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TransparentBitmap TransparentBitmap {
      get { return TransparentBitmapHelper.GetAnyBitmap16x16(_ImageIndex, _Image == null ? null : new TransparentBitmap(_Image)); }
    }
    /// <summary>
    /// The place on the toolbar; a negative index puts the button after all placed ones.
    /// </summary>
    [DefaultValue(-1)]
    public int Index {
      get { return _Index; }
      set { _Index = value; }
    }
    [DefaultValue(false)]
    public bool BeginGroup {
      get { return _BeginGroup; }
      set { _BeginGroup = value; }
    }
    [DefaultValue(false)]
    public bool ButtonIsPressed {
      get { return _ButtonIsPressed; }
      set {
        _ButtonIsPressed = value;
        if (_Button != null && _Button.IsAlive)
          _Button.IsDown = value;
      }
    }
    [DefaultValue(true)]
    public bool Enabled {
      get { return _Enabled; }
      set {
        _Enabled = value;
        if (_Button != null && _Button.IsAlive)
          _Button.Enabled = value;
      }
    }
    /// <summary>
    /// Editor: the button is enabled only while a text document is active; All: always.
    /// </summary>
    [DefaultValue(ToolbalTarget.Editor)]
    public ToolbalTarget Target {
      get { return _Target; }
      set { _Target = value; }
    }
  }
}
