/*
 * Pairs a source element that carries an access specifier with the editor rectangle where its icon
 * is painted, and picks and draws that icon. The icon style comes from the plug-in settings at
 * each call, so a changed setting applies on the next paint. Identity is the rectangle: two
 * instances with equal rectangles compare equal whatever element they hold.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing;

namespace CR_MemberIcons
{
    public class MemberIconRect
    {
        Rectangle _EditRect;
        private AccessSpecifiedElement _Element;

        /// <summary>
        /// The rectangle is stored as given; drawing offsets from its top-left corner.
        /// </summary>
        public MemberIconRect(AccessSpecifiedElement aAccessSpecifiedElement, Rectangle aEditRect)
        {
            _EditRect = aEditRect;
            _Element = aAccessSpecifiedElement;
        }

        /// <summary>
        /// Uses Rectangle.Empty, so drawing from such an instance starts at (1, 1).
        /// </summary>
        public MemberIconRect(AccessSpecifiedElement aAccessSpecifiedElement)
            : this(aAccessSpecifiedElement, Rectangle.Empty)
        {
        }

        public Rectangle EditRect
        {
            get { return _EditRect; }
        }

        public AccessSpecifiedElement Element
        {
            get { return _Element; }
        }

        int ClassicVisibilityImageIndex
        {
            get
            {
                //The IDE API identifies non-field, non-constant property indexers as IndexingProperty
                //We want such indexers to look the same way as other properties, so we translate image index here.
                int lImageIndex = _Element.GetVisibilityImageIndex();
                
                // When the visibility index is 109, the member's own image index is returned
                // instead.
                if(lImageIndex == 109)
                {
                    return _Element.GetImageIndex();
                }

                return lImageIndex;
            }
        }

        /// <summary>
        /// Turns the 0–255 setting into a 0–1 opacity with the scale reversed; a setting of 51
        /// gives 1.0 - 51/255 = 0.8. The cast to double keeps the division from truncating to 0.
        /// </summary>
        double IconOpacity
        {
            get
            {
                MemberIconSettings lSettings = MemberIconsPlugIn.GetSettings();
                return 1.0 - (double)lSettings.IconOpacity / 255;
            }
        }

        private void DrawOverlayTransparentRect(Graphics graphics, System.Drawing.Color color) 
        {
            // Here the setting is used directly as the alpha, the opposite direction from
            // IconOpacity.
            System.Drawing.Brush lBrush = new SolidBrush(Color.FromArgb(MemberIconsPlugIn.GetSettings().IconOpacity, color));
            // Shrinks the area by one pixel at the top, right and bottom.
            Rectangle lEditRect = new Rectangle(_EditRect.Left, _EditRect.Top + 1, _EditRect.Width - 1,  _EditRect.Height - 2);
            graphics.FillRectangle(lBrush, lEditRect);
            lBrush.Dispose();
        }

        private int GetSmartStyleImageIndex()
        {
            // An element with an empty visibility range gets the visibility image; otherwise it
            // gets the member image.
            if (_Element.VisibilityRange == SourceRange.Empty)
                return _Element.GetVisibilityImageIndex();
            else
                return _Element.GetImageIndex();
        }

        public int GetIconIndex()
        {
            int lIconIndex;
            MemberIconSettings lSettings = MemberIconsPlugIn.GetSettings();
            // Any style not matched by the first three branches falls through to the smart style.
            if (lSettings.IconStyle == MemberIconStyle.Visibility)
                lIconIndex = _Element.GetVisibilityImageIndex();
            else if (lSettings.IconStyle == MemberIconStyle.Member)
                lIconIndex = _Element.GetImageIndex();
            else if (lSettings.IconStyle == MemberIconStyle.ClassicVisibility)
                lIconIndex = ClassicVisibilityImageIndex;
            else
                lIconIndex = GetSmartStyleImageIndex();

            return lIconIndex;
        }

        public void Draw(Graphics graphics, Color aBackgroundColor)
        {
            int lIconIndex = GetIconIndex();
            // Drawn one pixel inside the rectangle, faded by IconOpacity.
            CodeRush.Resources.DrawSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, lIconIndex, IconOpacity);
        }

        public void HighlightDraw(Graphics graphics, Color aBackgroundColor)
        {
            int lIconIndex = GetIconIndex();
            CodeRush.Resources.HighlightSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, lIconIndex, IconOpacity);
        }

        public void DrawSelected(Graphics graphics )
        {
            int lIconIndex = GetIconIndex();
            // Opacity 1 draws the selected icon fully opaque, whatever the setting.
            CodeRush.Resources.DrawSourceModelImage(graphics, _EditRect.X + 1, _EditRect.Y + 1, lIconIndex, 1);
        }

        public override int GetHashCode()
        {
            // Hashing only the rectangle matches Equals, where equal rectangles mean equal
            // objects.
            return _EditRect.GetHashCode();
        }

        public static implicit operator Rectangle(MemberIconRect iconRect)
        {
            return iconRect._EditRect;
        }

        public override bool Equals(object aObj)
        {
            if (aObj == null)
                return false;

            return aObj is MemberIconRect && Equals((MemberIconRect)aObj);
        }

        public bool Equals(MemberIconRect iconRect)
        {
            if ((object)iconRect == null)
                return false;

            if (iconRect.EditRect == this.EditRect)
                return true;

            // Only reached when the rectangles differ, so this is always false for a distinct
            // instance.
            return (object)iconRect == (object)this;
        }

        public static bool operator ==(MemberIconRect iconRect1, MemberIconRect iconRect2)
        {
            // Casting to object avoids calling this operator again; two nulls are equal.
            if ((object)iconRect1 == null)
                return (object)iconRect2 == null;
            return iconRect1.Equals(iconRect2);
        }

        public static bool operator !=(MemberIconRect iconRect1, MemberIconRect iconRect2)
        {
            return !(iconRect1 == iconRect2);
        }
    }
}
