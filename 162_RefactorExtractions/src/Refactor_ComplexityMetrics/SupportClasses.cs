/*
 * Support types for the complexity metrics window: a min, max and warning bound record, and a
 * check button that carries a display name and the element types it does not support. A popup
 * editor opens above itself and is kept on screen. Two comparers order members by name or by
 * source position, and a source tree draws each element's text cut to its cell width.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;


namespace Refactor_ComplexityMetrics
{
   #region Class MetricBounds

    /// <summary>
    /// Both constructors leave WarningValue at 0; AddBound sets it to the maximum.
    /// </summary>
    public class MetricBounds
    {
        public int MaxValue;
        public int MinValue;
        public int WarningValue;

        public MetricBounds(int maxValue)
        {
            this.MinValue = 0;
            this.MaxValue = maxValue;
        }

        public MetricBounds(int minValue, int maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }
    }

    #endregion

    #region Class CheckButton

    public class CheckButton : DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton
    {
        private string _DisplayName = string.Empty;
        /// <summary>
        /// Stays null until the first AddNoSupportedElementType call, so NoSupportedElementTypes
        /// can return null.
        /// </summary>
        private ArrayList _NoSupportedElementTypes;
        
        public CheckButton() : base()
        {}

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        public ArrayList NoSupportedElementTypes
        {
            get { return _NoSupportedElementTypes; }
        }

        /// <summary>
        /// Creates the list on first use and ignores a type that is already present.
        /// </summary>
        public void AddNoSupportedElementType(LanguageElementType elementType)
        {
            if (_NoSupportedElementTypes == null)
                _NoSupportedElementTypes = new ArrayList();

            if (!_NoSupportedElementTypes.Contains(elementType))
                _NoSupportedElementTypes.Add(elementType);
        }
    }

    #endregion

    #region Class PopupMetricEdit

    public class PopupMetricEdit : DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerEdit
    {
        /// <summary>
        /// The popup closes on a click outside it but not when focus leaves.
        /// </summary>
        public PopupMetricEdit()
            : base()
        {
            Properties.CloseOnOuterMouseClick = true;
            Properties.CloseOnLostFocus = false;
        }

        /// <summary>
        /// Prefers opening above: topLocation moves up by the popup height when Y stays at or above
        /// 0, otherwise the popup opens at bottomLocation. X is then clamped into the virtual
        /// screen, or, on several monitors, into the working area of the screen under topLocation,
        /// or under bottomLocation when the two differ. Example: right edge 1920, X 1800 and width
        /// 300 give X 1620.
        /// </summary>
        private static Point CalcLocation(Point bottomLocation,
            Point topLocation, Size popupSize)
        {
            Point result = topLocation;
            Rectangle rect = SystemInformation.VirtualScreen;
            if (SystemInformation.MonitorCount > 1)
            {
                rect = SystemInformation.WorkingArea;
                Screen bottomScreen = Screen.FromPoint(bottomLocation);
                Screen topScreen;
                if (bottomLocation == topLocation)
                    topScreen = bottomScreen;
                else
                    topScreen = Screen.FromPoint(topLocation);
                if (bottomScreen.Equals(topScreen))
                    rect = topScreen.WorkingArea;
                else
                    rect = bottomScreen.WorkingArea;
            }
            if (topLocation.Y - popupSize.Height >= 0)
                result.Y -= popupSize.Height;
            else
                result = bottomLocation;
            if (result.X + popupSize.Width > rect.Right)
                result.X = rect.Right - popupSize.Width;
            if (result.X < rect.Left)
                result.X = rect.Left;
            return result;
        }

        protected override Rectangle CalcPopupFormBounds(Size size)
        {
            // The top corner is the control's screen origin plus PopupOffset; the bottom point
            // lies one control height lower, or one AltBounds height when AltBounds is set.
            Point loc = this.PointToScreen(Point.Empty);
            loc.Offset(this.Properties.PopupOffset.X, this.Properties.PopupOffset.Y);
            return new Rectangle(CalcLocation(new Point(loc.X,
                loc.Y + (this.AltBounds.IsEmpty ? this.Height : this.AltBounds.Height)),
                loc, size), size);
        }

        protected override void ClosePopup(PopupCloseMode closeMode)
        {
            // An immediate close is downgraded to a normal one before it is passed to the base
            // class.
            if (closeMode == PopupCloseMode.Immediate)
                closeMode = PopupCloseMode.Normal;
            base.ClosePopup(closeMode);
        }
    }

    #endregion

    #region Class NameSorter

    /// <summary>
    /// Orders elements by name with culture-sensitive String.Compare, dropping a get_ prefix from
    /// Get elements and a set_ prefix from Set elements, so get_Count sorts as Count.
    /// </summary>
    internal class NameSorter : IComparer
    {
        private string GetElementName(object x)
        {
            string name = ((LanguageElement)x).Name;

            Get get = x as Get;

            if (get != null)
            {
                if (name.StartsWith("get_"))
                    name = name.Remove(0, 4);
            }
            else
            {
                Set set = x as Set;

                if (set != null)
                {
                    if (name.StartsWith("set_"))
                        name = name.Remove(0, 4);
                }
            }

            return name;
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            return String.Compare(GetElementName(x), GetElementName(y));
        }

        #endregion
    }

    #endregion

    #region Class LineNumberSorter

    internal class LineNumberSorter : IComparer
    {
        #region IComparer Members

        /// <summary>
        /// The earlier top line comes first; equal tops put the range ending higher first, and
        /// identical spans compare equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            SourceRange rangeX = ((LanguageElement)x).Range;
            SourceRange rangeY = ((LanguageElement)y).Range;

            if (rangeX.Top > rangeY.Top)
                return 1;
            if (rangeX.Top < rangeY.Top)
                return -1;
            
            if (rangeX.Bottom > rangeY.Bottom)
                return 1;
            if (rangeX.Bottom < rangeY.Bottom)
                return -1;
            return 0;
        }

        #endregion
    }

    #endregion

    #region Class SourceTreeMetricList

    public class SourceTreeMetricList : SourceTree
    {
        #region Overriders

        /// <summary>
        /// Draws the cell text itself and marks the event handled before the base class raises the
        /// tree list's own custom draw event.
        /// </summary>
        protected override void RaiseCustomDrawNodeCell(CustomDrawNodeCellEventArgs e)
        {
            string text = GetDisplayText(e);
            e.Appearance.DrawString(e.Cache, text, e.Bounds);
            e.Handled = true;

            base.RaiseCustomDrawNodeCellFromTreeList(e);          
        }

        #endregion

        /// <summary>
        /// The MetricValue column shows its cell text unchanged; other columns show the node
        /// element's ToString cut to the cell width, or empty text when there is no element. An
        /// exception from ToString is shown in the cell instead of propagating.
        /// </summary>
        private string GetDisplayText(CustomDrawNodeCellEventArgs e)
        {
            try
            {
                if (e.Column.Name == "MetricValue")
                {                    
                    return e.CellText;
                }

                LanguageElement element = GetElement(e.Node);
                string txt = string.Empty;

                if (element != null)
                    txt = element.ToString();

                return GetCutText(e.Graphics, Font, txt, e.Bounds.Width);
            }
            catch (Exception ex)
            {
                return "Exception raised in call to ToString(): " + ex.Message;
            }
        }

        /// <summary>
        /// Estimates the fit from the average character width of the measured text. Example: a
        /// 40-character text measuring 200 gives 5 per character; in a 100-wide cell 100 / 5 - 1 =
        /// 19 characters fit and 18 are kept. When 2 or fewer fit, the cell is left blank.
        /// </summary>
        private string GetCutText(Graphics gr, Font font, string text, int width)
        {
            if (gr == null || text == null || font == null)  return text;
     
            SizeF size = gr.MeasureString(text, font);
            float fullTxtWidth = size.Width;   
     
            if(fullTxtWidth<=width)
                return text;
            
            int textCount = text.Length;
            if (textCount <= 0 || fullTxtWidth <= 0)
                return text;

            float symbolWidth = fullTxtWidth / textCount;
            int countSymbolToCut = (int)(width / symbolWidth)-1;

            if (countSymbolToCut >= textCount)
                return text;

            if (countSymbolToCut <= 2)
                return string.Empty;

            return text.Substring(0, countSymbolToCut-1);
        }
    }

    #endregion
}
