/*
 * Provides a base user control for window plugins and a property editor for its image index.
 * EndInit from ISupportInitialize triggers the overridable InitializePlugIn hook. Setting Image
 * stores the bitmap and derives ImageBackColor from its bottom-left pixel. ImageIndex is wrapped
 * in an IntSerializedObject, so IntEditor unwraps it to a plain int for the base image-index
 * editor and wraps the edited int again. Tab handling and one window message are overridden so
 * focus moves among child controls rather than resting on the container.
 */
namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.ComponentModel;
    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.CodeRush.StructuralParser;

    [ToolboxItem(false), ComVisible(true)]
    public class WindowPlugin : XtraUserControl, ISupportInitialize
    {
        /// <summary>
        /// Set by SetImage from the bitmap's bottom-left pixel, but the ImageBackColor setter can
        /// overwrite it afterwards.
        /// </summary>
        protected Color _ImageBackColor;
        protected Bitmap _Image;

        public virtual void BeginInit()
        {
        }

        /// <summary>
        /// ISupportInitialize callers invoke EndInit after a batch of property sets, so
        /// InitializePlugIn runs once that state is in place.
        /// </summary>
        public virtual void EndInit()
        {
            InitializePlugIn();
        }

        public virtual void InitializePlugIn()
        {
        }

        public virtual void FinalizePlugIn()
        {
        }

        private Color GetColorOfBottomLeftPixel(Bitmap bmp)
        {
            // Returns Color.Empty when no image is set; for a 16x16 bitmap it reads pixel (0, 15).
            if (_Image == null)
                return Color.Empty;
            else
                return bmp.GetPixel(0, bmp.Height - 1);
        }

        protected void SetImage(Bitmap bitmap)
        {
            // _Image must be assigned before the color is computed, because
            // GetColorOfBottomLeftPixel tests _Image, not its argument, for null.
            _Image = bitmap;
            _ImageBackColor = GetColorOfBottomLeftPixel(_Image);
        }

        protected override bool ProcessTabKey(bool forward)
        {
            // Tab moves among tab-stop child controls, including nested ones, and wraps around
            // from last to first instead of leaving the control.
            return base.SelectNextControl(base.ActiveControl, forward, true, true, true);
        }

        protected override void WndProc(ref Message m)
        {
            // Message 7 is handled here without calling the base handler: focus goes to the active
            // child, or to the first selectable child when none is active.
            if (m.Msg == 7)
            {
                if (base.ActiveControl == null)
                    base.SelectNextControl(this, true, true, true, false);
                else
                    base.ActiveControl.Focus();
            }
            else
                base.WndProc(ref m);
        }

        [Description("Load an image to represent this control. The lower left pixel will be the transparent color for the image, unless otherwise specified.")]
        public Bitmap Image
        {
            get { return _Image; }
            set { SetImage(value); }
        }

        public Color ImageBackColor
        { 
            get { return _ImageBackColor; }
            set { _ImageBackColor = value; } 
        }

        [Browsable(false), TypeConverter(typeof(DevExpress.ZenmeRix.Controls.Utils.Design.ImageCollectionImagesConverter))]
        public object Images
        {
            get { return SharedImages.Images16x16; }
        }

        private IntSerializedObject _ImageIndex = new IntSerializedObject();

        [DevExpress.ZenmeRix.Controls.Utils.ImageList("Images"), DefaultValue(-1), Editor(typeof(IntEditor), typeof(UITypeEditor))]
        public IntSerializedObject ImageIndex
        {
            get { return _ImageIndex; }
            set { _ImageIndex = value; }
        }
    }

    public class IntEditor : DevExpress.ZenmeRix.Controls.Utils.Design.ImageIndexesEditor
    {

        public override void PaintValue(PaintValueEventArgs e)
        {
            // Unwraps the IntSerializedObject so the base editor paints from the plain int; any
            // other value is passed through unchanged.
            IntSerializedObject iso = e.Value as IntSerializedObject;
            if (iso != null)
            {
                PaintValueEventArgs ne = new PaintValueEventArgs(e.Context, iso.Value, e.Graphics, e.Bounds);
                base.PaintValue(ne);
            }
            else
                base.PaintValue(e);				
        }
	
        protected override DevExpress.ZenmeRix.Controls.Utils.Design.ObjectPickerControl CreateObjectPickerControl(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            // The picker is built from the plain int, so the current index is shown to the base
            // editor in the form it expects.
            IntSerializedObject iso = value as IntSerializedObject;
            if (iso != null)
                value = iso.Value;
            return base.CreateObjectPickerControl(context, value);
        }
        
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // The base editor returns an int index, which is wrapped back into IntSerializedObject
            // to match the ImageIndex property type.
            int res = (int)base.EditValue(context, provider, value);
            return new IntSerializedObject(res);
        }
    }

}
