// Stand-in for the Windows Forms control suite that can't be had (no registry serves it):
// the shared attributes, options, appearance and look-and-feel types, with only the members
// the parts call, doing their work on Windows Forms and System.Drawing.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls {
	/// <summary>Names the description resource of a property; the key is kept as the description.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DXDescriptionAttribute : DescriptionAttribute {
		public DXDescriptionAttribute(string key) : base(key) { }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Serializing {
	/// <summary>Marks a property as saved with the layout.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute {
		public XtraSerializablePropertyAttribute() { }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Controls {
	public class BaseOptionChangedEventArgs : EventArgs {
		public BaseOptionChangedEventArgs(string name, object oldValue, object newValue) {
			Name = name; OldValue = oldValue; NewValue = newValue;
		}
		public string Name { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}
	public delegate void BaseOptionChangedEventHandler(object sender, BaseOptionChangedEventArgs e);

	/// <summary>
	/// A set of options that tells its owner when one changes. Changes made between BeginUpdate
	/// and EndUpdate are told once, at the last EndUpdate.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class BaseOptions {
		int lockUpdate;
		bool changedInUpdate;
		public event BaseOptionChangedEventHandler Changed;
		public virtual void Assign(BaseOptions options) { }
		public virtual void BeginUpdate() { lockUpdate++; }
		public virtual void EndUpdate() {
			if(--lockUpdate == 0 && changedInUpdate) {
				changedInUpdate = false;
				OnChanged(new BaseOptionChangedEventArgs(string.Empty, null, null));
			}
		}
		public virtual void CancelUpdate() { lockUpdate--; }
		/// <summary>Whether any option differs from its DefaultValue, so the options are worth saving.</summary>
		protected virtual bool ShouldSerialize() {
			foreach(PropertyDescriptor p in TypeDescriptor.GetProperties(this)) {
				DefaultValueAttribute d = (DefaultValueAttribute)p.Attributes[typeof(DefaultValueAttribute)];
				if(d != null && !object.Equals(p.GetValue(this), d.Value)) return true;
			}
			return false;
		}
		protected bool IsLockUpdate { get { return lockUpdate > 0; } }
		protected virtual void OnChanged(BaseOptionChangedEventArgs e) {
			if(IsLockUpdate) { changedInUpdate = true; return; }
			if(Changed != null) Changed(this, e);
		}
		public override string ToString() { return string.Empty; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
	public enum FormatType { None, Numeric, DateTime, Custom }
	public enum AutoFilterCondition { Default, Like, Equals, Contains }
	public enum FilterPopupMode { Default, List, CheckedList, Date, DateSmart, DateAlt }
	public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }

	/// <summary>How a value is turned into display text.</summary>
	public class FormatInfo {
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; }
		public string GetDisplayText(object value) {
			if(value == null) return string.Empty;
			IFormattable f = value as IFormattable;
			if(FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && f != null)
				return f.ToString(FormatString, null);
			return value.ToString();
		}
	}

	public class AppearanceOptions {
		readonly AppearanceObject owner;
		bool useBackColor, useForeColor, useFont, useTextOptions, useBorderColor, useImage;
		internal AppearanceOptions(AppearanceObject owner) { this.owner = owner; }
		bool Set(ref bool field, bool value) { if(field != value) { field = value; owner.RaiseChanged(); } return value; }
		public bool UseBackColor { get { return useBackColor; } set { Set(ref useBackColor, value); } }
		public bool UseForeColor { get { return useForeColor; } set { Set(ref useForeColor, value); } }
		public bool UseFont { get { return useFont; } set { Set(ref useFont, value); } }
		public bool UseTextOptions { get { return useTextOptions; } set { Set(ref useTextOptions, value); } }
		public bool UseBorderColor { get { return useBorderColor; } set { Set(ref useBorderColor, value); } }
		public bool UseImage { get { return useImage; } set { Set(ref useImage, value); } }
	}

	public class TextOptions {
		readonly AppearanceObject owner;
		HorzAlignment hAlignment;
		VertAlignment vAlignment;
		WordWrap wordWrap;
		Trimming trimming;
		internal TextOptions(AppearanceObject owner) { this.owner = owner; }
		public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; owner.RaiseChanged(); } }
		public VertAlignment VAlignment { get { return vAlignment; } set { vAlignment = value; owner.RaiseChanged(); } }
		public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; owner.RaiseChanged(); } }
		public Trimming Trimming { get { return trimming; } set { trimming = value; owner.RaiseChanged(); } }
		/// <summary>A string format carrying the alignment, wrapping and trimming set here.</summary>
		public StringFormat GetStringFormat() {
			StringFormat format = new StringFormat();
			format.Alignment = ToAlignment(hAlignment == HorzAlignment.Default ? HorzAlignment.Near : hAlignment);
			format.LineAlignment = vAlignment == VertAlignment.Top ? StringAlignment.Near : vAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
			if(wordWrap != WordWrap.Wrap) format.FormatFlags |= StringFormatFlags.NoWrap;
			switch(trimming) {
				case Trimming.None: format.Trimming = StringTrimming.None; break;
				case Trimming.Word: format.Trimming = StringTrimming.Word; break;
				case Trimming.EllipsisWord: format.Trimming = StringTrimming.EllipsisWord; break;
				case Trimming.EllipsisPath: format.Trimming = StringTrimming.EllipsisPath; break;
				case Trimming.Character: format.Trimming = StringTrimming.Character; break;
				default: format.Trimming = StringTrimming.EllipsisCharacter; break;
			}
			return format;
		}
		static StringAlignment ToAlignment(HorzAlignment a) {
			return a == HorzAlignment.Center ? StringAlignment.Center : a == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
		}
	}

	/// <summary>Colours, font and text layout of one painted element; owners listen to Changed.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AppearanceObject {
		Color backColor = Color.Empty, backColor2 = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
		Font font;
		int lockChanges;
		public AppearanceObject() {
			Options = new AppearanceOptions(this);
			TextOptions = new TextOptions(this);
		}
		public event EventHandler Changed;
		internal void RaiseChanged() { if(lockChanges == 0 && Changed != null) Changed(this, EventArgs.Empty); }
		public AppearanceOptions Options { get; private set; }
		public TextOptions TextOptions { get; private set; }
		public Color BackColor { get { return backColor; } set { backColor = value; if(!value.IsEmpty) SetUse(o => o.UseBackColor = true); RaiseChanged(); } }
		public Color BackColor2 { get { return backColor2; } set { backColor2 = value; RaiseChanged(); } }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; if(!value.IsEmpty) SetUse(o => o.UseForeColor = true); RaiseChanged(); } }
		public Color BorderColor { get { return borderColor; } set { borderColor = value; if(!value.IsEmpty) SetUse(o => o.UseBorderColor = true); RaiseChanged(); } }
		public Font Font { get { return font ?? Control.DefaultFont; } set { font = value; if(value != null) SetUse(o => o.UseFont = true); RaiseChanged(); } }
		public Image Image { get; set; }
		public ContentAlignment ImageAlign { get; set; }
		public int ImageIndex { get; set; } = -1;
		public object ImageList { get; set; }
		AppearanceObject pageClient;
		/// <summary>A tab page's client area's appearance.</summary>
		public AppearanceObject PageClient { get { return pageClient ?? (pageClient = new AppearanceObject()); } set { pageClient = value; } }
		public TextOptions GetTextOptions() { return TextOptions; }
		public Pen GetForePen(object cache) { return new Pen(GetForeColor()); }
		public void DrawBackground(object cache, Rectangle bounds) { FillRectangle(cache, bounds); }
		void SetUse(Action<AppearanceOptions> set) { lockChanges++; try { set(Options); } finally { lockChanges--; } }
		public Font GetFont() { return Font; }
		public Color GetForeColor() { return foreColor.IsEmpty ? SystemColors.ControlText : foreColor; }
		public Color GetBackColor() { return backColor.IsEmpty ? SystemColors.Window : backColor; }
		public Brush GetForeBrush(object cache) { return new SolidBrush(GetForeColor()); }
		public Brush GetBackBrush(object cache) { return new SolidBrush(GetBackColor()); }
		public StringFormat GetStringFormat() { return TextOptions.GetStringFormat(); }
		public void DrawString(object cache, string text, Rectangle bounds) {
			using(StringFormat f = GetStringFormat())
				DrawString(cache, text, bounds, f);
		}
		public void DrawString(object cache, string text, Rectangle bounds, StringFormat format) {
			Graphics g = cache as Graphics ?? (cache is Drawing.GraphicsCache ? ((Drawing.GraphicsCache)cache).Graphics : null);
			if(g == null || text == null) return;
			using(Brush b = GetForeBrush(null))
				g.DrawString(text, GetFont(), b, bounds, format);
		}
		public void FillRectangle(object cache, Rectangle bounds) {
			Graphics g = cache as Graphics ?? (cache is Drawing.GraphicsCache ? ((Drawing.GraphicsCache)cache).Graphics : null);
			if(g == null) return;
			using(Brush b = GetBackBrush(null)) g.FillRectangle(b, bounds);
		}
		public void Assign(AppearanceObject source) {
			if(source == null) return;
			backColor = source.backColor; foreColor = source.foreColor; borderColor = source.borderColor; font = source.font;
			Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor; Options.UseFont = source.Options.UseFont;
			RaiseChanged();
		}
		/// <summary>Applies the colours and font that this appearance sets to a control.</summary>
		internal void ApplyTo(Control control) {
			if(Options.UseBackColor && !backColor.IsEmpty) control.BackColor = backColor;
			if(Options.UseForeColor && !foreColor.IsEmpty) control.ForeColor = foreColor;
			if(Options.UseFont && font != null) control.Font = font;
		}
		/// <summary>Keeps a control in step with this appearance, now and on every change.</summary>
		internal void Bind(Control control) {
			Changed += delegate { ApplyTo(control); };
		}
		public override string ToString() { return string.Empty; }
	}

	public enum ToolTipType { Default, Standard, SuperTip, Flyout }

	/// <summary>A key with its modifiers, as a shortcut.</summary>
	public class KeyShortcut {
		public KeyShortcut(Keys key) { Key = key; }
		public Keys Key { get; private set; }
		public bool IsExist { get { return Key != Keys.None; } }
	}

	/// <summary>An appearance that the designer writes out.</summary>
	public class SerializableAppearanceObject : AppearanceObject { }

	/// <summary>What a tool tip is about and the text it shows.</summary>
	public class ToolTipControlInfo {
		public ToolTipControlInfo() { }
		public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
		public ToolTipControlInfo(object obj, string text, string title) : this(obj, text) { Title = title; }
		public object SuperTip { get; set; }
		public int Interval { get; set; }
		public object Object { get; set; }
		public string Text { get; set; }
		public string Title { get; set; }
	}
	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs {
		public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point point) { SelectedControl = control; ControlMousePosition = point; }
		public Control SelectedControl { get; private set; }
		public Point ControlMousePosition { get; private set; }
		public ToolTipControlInfo Info { get; set; }
	}
	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);
	public class ToolTipControllerShowEventArgs : EventArgs {
		public ToolTipControllerShowEventArgs(Control control, string toolTip) { SelectedControl = control; ToolTip = toolTip; }
		public Control SelectedControl { get; private set; }
		public object SelectedObject { get; set; }
		public string ToolTip { get; set; }
		public string Title { get; set; }
		public int IconType { get; set; }
		public int ImageIndex { get; set; } = -1;
		public object ImageList { get; set; }
		public bool AutoHide { get; set; } = true;
	}
	public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

	/// <summary>
	/// Tool tips of a set of controls, shown through a Windows Forms ToolTip. A control that uses
	/// this controller asks GetActiveObjectInfo what is under the mouse; BeforeShow may change the text.
	/// </summary>
	public class ToolTipController : Component {
		readonly ToolTip toolTip = new ToolTip();
		object shownObject;
		public ToolTipController() { }
		public ToolTipController(IContainer container) { container.Add(this); }
		public static ToolTipController DefaultController { get; } = new ToolTipController();
		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;
		public event ToolTipControllerBeforeShowEventHandler BeforeShow;
		public ToolTipType ToolTipType { get; set; }
		public object ImageList { get; set; }
		public void SetSuperTip(Control control, object superTip) { if(superTip == null) toolTip.SetToolTip(control, null); }
		/// <summary>Shows the tip of the object under the mouse in a control, or hides it when there is none.</summary>
		public void ProcessMouseMove(Control control, Point point) {
			if(GetActiveObjectInfo == null) return;
			ToolTipControllerGetActiveObjectInfoEventArgs e = new ToolTipControllerGetActiveObjectInfoEventArgs(control, point);
			GetActiveObjectInfo(this, e);
			if(e.Info == null || string.IsNullOrEmpty(e.Info.Text)) { shownObject = null; toolTip.Hide(control); return; }
			if(object.Equals(shownObject, e.Info.Object)) return;
			shownObject = e.Info.Object;
			ToolTipControllerShowEventArgs show = new ToolTipControllerShowEventArgs(control, e.Info.Text) { SelectedObject = e.Info.Object, Title = e.Info.Title };
			if(BeforeShow != null) BeforeShow(this, show);
			toolTip.ToolTipTitle = show.Title ?? string.Empty;
			if(show.AutoHide) toolTip.Show(show.ToolTip, control, point.X + 10, point.Y + 18, toolTip.AutoPopDelay);
			else toolTip.Show(show.ToolTip, control, point.X + 10, point.Y + 18);
		}
		public int InitialDelay { get { return toolTip.InitialDelay; } set { toolTip.InitialDelay = value; } }
		public int AutoPopDelay { get { return toolTip.AutoPopDelay; } set { toolTip.AutoPopDelay = value; } }
		public int ReshowDelay { get { return toolTip.ReshowDelay; } set { toolTip.ReshowDelay = value; } }
		public bool Active { get { return toolTip.Active; } set { toolTip.Active = value; } }
		public bool Rounded { get; set; }
		public bool ShowBeak { get; set; }
		public bool AllowHtmlText { get; set; }
		public void SetToolTip(Control control, string text) { toolTip.SetToolTip(control, text); }
		public string GetToolTip(Control control) { return toolTip.GetToolTip(control); }
		public void ShowHint(string text, Point screenPoint) {
			Form owner = Form.ActiveForm;
			if(owner != null) toolTip.Show(text, owner, owner.PointToClient(screenPoint));
		}
		public void HideHint() { Form owner = Form.ActiveForm; if(owner != null) toolTip.Hide(owner); }
		protected override void Dispose(bool disposing) { if(disposing) toolTip.Dispose(); base.Dispose(disposing); }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	/// <summary>A Graphics with the brushes and pens painting needs.</summary>
	public class GraphicsCache : IDisposable {
		public GraphicsCache(Graphics graphics) { Graphics = graphics; }
		public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }
		public Graphics Graphics { get; private set; }
		public Brush GetSolidBrush(Color color) { return new SolidBrush(color); }
		public Pen GetPen(Color color) { return new Pen(color); }
		public void FillRectangle(Brush brush, Rectangle r) { Graphics.FillRectangle(brush, r); }
		public void FillRectangle(Color color, Rectangle r) { using(Brush b = GetSolidBrush(color)) Graphics.FillRectangle(b, r); }
		public void DrawString(string text, Font font, Brush brush, Rectangle r, StringFormat format) { Graphics.DrawString(text, font, brush, r, format); }
		public void Dispose() { }
	}
	public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }
}

namespace DevExpress.ZenmeRix.Controls.LookAndFeel {
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }
	public enum ActiveLookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

	/// <summary>The paint style of a control; a control that uses the default follows Default.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class UserLookAndFeel {
		static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel { UseDefaultLookAndFeel = false };
		LookAndFeelStyle style = LookAndFeelStyle.Flat;
		bool useWindowsXPTheme;
		string skinName = string.Empty;
		public UserLookAndFeel() { UseDefaultLookAndFeel = true; }
		public static UserLookAndFeel Default { get { return defaultLookAndFeel; } }
		public event EventHandler StyleChanged;
		public bool UseDefaultLookAndFeel { get; set; }
		public LookAndFeelStyle Style { get { return style; } set { style = value; OnChanged(); } }
		public bool UseWindowsXPTheme { get { return useWindowsXPTheme; } set { useWindowsXPTheme = value; OnChanged(); } }
		public string SkinName { get { return skinName; } set { skinName = value; OnChanged(); } }
		/// <summary>The look and feel that applies: the default one unless this one is set apart.</summary>
		public UserLookAndFeel ActiveLookAndFeel { get { return UseDefaultLookAndFeel && this != defaultLookAndFeel ? defaultLookAndFeel : this; } }
		public ActiveLookAndFeelStyle ActiveStyle {
			get {
				UserLookAndFeel a = ActiveLookAndFeel;
				if(a.useWindowsXPTheme) return ActiveLookAndFeelStyle.WindowsXP;
				return (ActiveLookAndFeelStyle)Enum.Parse(typeof(ActiveLookAndFeelStyle), a.style.ToString());
			}
		}
		public string ActiveSkinName { get { return ActiveLookAndFeel.skinName; } }
		public void SetSkinStyle(string skinName) { this.skinName = skinName; style = LookAndFeelStyle.Skin; UseDefaultLookAndFeel = false; OnChanged(); }
		public void SetWindowsXPStyle() { useWindowsXPTheme = true; UseDefaultLookAndFeel = false; OnChanged(); }
		public void SetUltraFlatStyle() { Style = LookAndFeelStyle.UltraFlat; UseDefaultLookAndFeel = false; }
		public void SetFlatStyle() { Style = LookAndFeelStyle.Flat; UseDefaultLookAndFeel = false; }
		public void Reset() { style = LookAndFeelStyle.Flat; useWindowsXPTheme = false; skinName = string.Empty; UseDefaultLookAndFeel = true; OnChanged(); }
		public void Assign(UserLookAndFeel source) { style = source.style; useWindowsXPTheme = source.useWindowsXPTheme; skinName = source.skinName; UseDefaultLookAndFeel = source.UseDefaultLookAndFeel; OnChanged(); }
		void OnChanged() { if(StyleChanged != null) StyleChanged(this, EventArgs.Empty); }
		public override string ToString() { return string.Empty; }
	}

	public interface ISupportLookAndFeel {
		bool IgnoreChildren { get; }
		UserLookAndFeel LookAndFeel { get; }
	}

	/// <summary>A component whose look and feel is the default one that controls follow.</summary>
	public class DefaultLookAndFeel : Component {
		public DefaultLookAndFeel() { }
		public DefaultLookAndFeel(IContainer container) { container.Add(this); }
		public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
	}

	public static class LookAndFeelHelper {
		/// <summary>Colours are the system ones in every style that Windows Forms paints.</summary>
		public static Color GetSystemColor(UserLookAndFeel lookAndFeel, Color color) { return color; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	public class ImageCollectionImages : System.Collections.ObjectModel.Collection<Image> {
		public void AddRange(Image[] images) { foreach(Image i in images) Add(i); }
		public Image[] ToArray() { Image[] a = new Image[Count]; CopyTo(a, 0); return a; }
	}

	/// <summary>A list of images that controls take by index.</summary>
	public class ImageCollectionBase : Component, ISupportInitialize {
		public ImageCollectionBase() { Images = new ImageCollectionImages(); ImageSize = new Size(16, 16); }
		// Designer code brackets its settings with BeginInit/EndInit; this collection defers nothing:
		// an image can be taken as soon as it is added.
		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
		public ImageCollectionImages Images { get; private set; }
		public Size ImageSize { get; set; }
		public Color TransparentColor { get; set; }
		public void Clear() { Images.Clear(); }
		/// <summary>The image at an index of an image collection or a Windows Forms image list.</summary>
		public static Image GetImageListImage(object images, int index) {
			if(index < 0) return null;
			ImageCollectionBase collection = images as ImageCollectionBase;
			if(collection != null) return index < collection.Images.Count ? collection.Images[index] : null;
			ImageList list = images as ImageList;
			if(list != null) return index < list.Images.Count ? list.Images[index] : null;
			return null;
		}
		/// <summary>A Windows Forms image list holding the images of an image collection or list.</summary>
		public static ImageList ToImageList(object images) {
			ImageList list = images as ImageList;
			ImageCollectionBase collection = images as ImageCollectionBase;
			if(list != null || collection == null) return list;
			list = new ImageList { ImageSize = collection.ImageSize, ColorDepth = ColorDepth.Depth32Bit };
			foreach(Image i in collection.Images) list.Images.Add(i);
			return list;
		}
		public static int GetImageListImageCount(object images) {
			ImageCollectionBase collection = images as ImageCollectionBase;
			if(collection != null) return collection.Images.Count;
			ImageList list = images as ImageList;
			return list == null ? 0 : list.Images.Count;
		}
	}

	public class ImageCollection : ImageCollectionBase {
		public ImageCollection() { }
		public ImageCollection(IContainer container) { container.Add(this); }
		public void AddImage(Image image) { Images.Add(image); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	/// <summary>Options of a grid view; a change is told to the view through Changed.</summary>
	public class ViewBaseOptions : DevExpress.ZenmeRix.Controls.Utils.Controls.BaseOptions { }
}

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	/// <summary>Print options of a grid view.</summary>
	public class ViewPrintOptionsBase : ViewBaseOptions { }
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public enum FindMode { Default, Always, FindClick }
}

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing {
	/// <summary>What a painter paints with: the graphics and the bounds to fill.</summary>
	public class GraphicsInfoArgs {
		public GraphicsInfoArgs(GraphicsCache cache, Rectangle bounds) { Cache = cache; Bounds = bounds; }
		public GraphicsCache Cache { get; set; }
		public Graphics Graphics { get { return Cache == null ? null : Cache.Graphics; } }
		public Rectangle Bounds { get; set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>What a drop-down button opens: a popup menu or a popup container.</summary>
	public interface IDXDropDownControl {
		void ShowPopup(Point screenPoint);
		void HidePopup();
	}

	/// <summary>Names the property that holds the images an image index property picks from.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ImageListAttribute : Attribute {
		public ImageListAttribute(string dataMember) { DataMember = dataMember; }
		public string DataMember { get; private set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	/// <summary>Shows an image collection in the property grid as its image count.</summary>
	public class ImageCollectionImagesConverter : TypeConverter {
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if(destinationType == typeof(string)) {
				int count = ImageCollectionBase.GetImageListImageCount(value);
				return value == null ? "(none)" : count + " image(s)";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>Picks an image index from a drop-down list of the images that ImageListAttribute names.</summary>
	public class ImageIndexesEditor : System.Drawing.Design.UITypeEditor {
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return System.Drawing.Design.UITypeEditorEditStyle.DropDown; }
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			System.Windows.Forms.Design.IWindowsFormsEditorService service = provider == null ? null : (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
			if(service == null || context == null || context.Instance == null) return value;
			ImageListAttribute attribute = context.PropertyDescriptor == null ? null : (ImageListAttribute)context.PropertyDescriptor.Attributes[typeof(ImageListAttribute)];
			PropertyDescriptor imagesProperty = attribute == null ? null : TypeDescriptor.GetProperties(context.Instance)[attribute.DataMember];
			int count = ImageCollectionBase.GetImageListImageCount(imagesProperty == null ? null : imagesProperty.GetValue(context.Instance));
			ObjectPickerControl list = CreateObjectPickerControl(context, value);
			list.Items.Add(-1);
			for(int i = 0; i < count; i++) list.Items.Add(i);
			list.SelectedItem = list.InitialValue;
			list.Click += delegate { service.CloseDropDown(); };
			service.DropDownControl(list);
			return list.SelectedItem ?? value;
		}
		/// <summary>Makes the drop-down list; value is the one it starts on.</summary>
		protected virtual ObjectPickerControl CreateObjectPickerControl(ITypeDescriptorContext context, object value) {
			return new ObjectPickerControl(value);
		}
	}
	/// <summary>The drop-down list an editor picks a value from.</summary>
	public class ObjectPickerControl : ListBox {
		public ObjectPickerControl(object initialValue) {
			BorderStyle = BorderStyle.None;
			InitialValue = initialValue;
		}
		public object InitialValue { get; private set; }
	}
}
