/*
 * Shared base for a tool window that lists types and their members with code metric values and
 * complexity bars. Collected members go into _Members, where AddMember drops null elements and,
 * while Settings.IgnoreInitializeComponentMethod is set, InitializeComponent methods; Sort then
 * orders them by metric, name or line according to _SortOption. Metric values are read through
 * _MetricsCache for the member provider _Metric or the type provider _TypeMetric, and ClearMembers
 * resets members and cache together. Display names give property and event accessors their
 * parent's name plus a suffix, and further helpers build the filter, bounds and metric captions.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_ComplexityMetrics
{
    /// <summary>
    /// Process-wide switch read by IsInitializeComponentMethod; while true, AddMember skips methods
    /// named InitializeComponent.
    /// </summary>
    public class Settings
    {
        public static bool IgnoreInitializeComponentMethod = true;
    }

    public abstract class ComplexityMetricsWindowBase : ToolWindowPlugIn
    {
        protected const string STR_InitializeComponent = "InitializeComponent";

        protected static int INT_MinLinesToCheck = 1;
        protected static int INT_LocatorRadius = 60;
        /// <summary>
        /// Static initializers run in declaration order, so INT_LocatorRadius must stay above this
        /// line for the diameter to come out as 120 rather than 0.
        /// </summary>
        protected static int INT_LocatorDiameter = 2 * INT_LocatorRadius;
        protected static int INT_MinComplexityBarWidth = 20;
        protected static int INT_ImageWidth = 20;
        protected static int INT_TextRightBorder = 4;
        protected static int INT_SizeTextLeftBorder = 2;
        protected static int INT_SizeTextRightBorder = 2;

        protected bool _Enabled = false;
        protected bool _IsLoadListBox;
        protected bool _IsLoadingMetrics = false;
        protected bool _OnLoad = false;

        protected LanguageElement _ActiveType = null;
        protected TreeListNode _LastSelectedTreeNode = null;
        protected LanguageElement _LastActiveMember = null;

        protected ICodeMetricProvider _Metric;
        protected ICodeMetricProvider _TypeMetric;
        protected SortOption _SortOption;

        /// <summary>
        /// Defaults to recalculating after parsing; IsUserInvoke and IsAfterParse test this field.
        /// </summary>
        private CalculateOption _CalculateOption = CalculateOption.AfterParse;
        protected CalculateOption CalculateOption
        {
            get { return _CalculateOption; }
            set { _CalculateOption = value; }
        }

        /// <summary>
        /// Maps a type element to its tree node; filled by AddToTypesList and read by
        /// GetTreeNodeByType.
        /// </summary>
        protected Hashtable _TypesInTreeList = new Hashtable();
        protected Hashtable _MembersInListBox = new Hashtable();

        protected int _LargestTextWidth = 0;

        protected int _SizeTextWidth = 0;

        protected ArrayList _FilterList = new ArrayList();
        protected ArrayList _MemberFilterList = new ArrayList();
        /// <summary>
        /// Maps a provider name to its MetricBounds, filled by AddBound.
        /// </summary>
        protected Hashtable _MetricBounds = new Hashtable();

        protected ArrayList _TypeMetrics = new ArrayList();
        protected ArrayList _MemberMetrics = new ArrayList();

        protected LanguageElementCollection _Members = new LanguageElementCollection();
        protected CodeMetricsCache _MetricsCache = new CodeMetricsCache();
        protected ComplexityPainter _ComplexityPainter = null;

        /// <summary>
        /// Both complexity maxima are stored on the painter, so these properties rely on
        /// _ComplexityPainter, which the constructor creates.
        /// </summary>
        protected int _MaxComplexity
        {
            get { return _ComplexityPainter.MaxComplexity; }
            set { _ComplexityPainter.MaxComplexity = value; }
        }
        public int _MaxComplexityWithinSet
        {
            get { return _ComplexityPainter.MaxComplexityWithinSet; }
            set { _ComplexityPainter.MaxComplexityWithinSet = value; }
        }

        public ComplexityMetricsWindowBase()
        {
            _ComplexityPainter = new ComplexityPainter();
        }

        /// <summary>
        /// A null element counts as small; otherwise an element is small when it spans fewer than
        /// INT_MinLinesToCheck lines, which at 1 means only a zero line count.
        /// </summary>
        protected bool ElementIsSmall(LanguageElement element)
        {
            if (element == null)
                return true;
            return element.Range.LineCount < INT_MinLinesToCheck;
        }

        protected int GetMemberMetricValue(LanguageElement element)
        {
            return _MetricsCache.GetValue(_Metric, element);
        }

        protected int GetTypeMetricValue(LanguageElement element)
        {
            return _MetricsCache.GetValue(_TypeMetric, element);
        }

        /// <summary>
        /// True only for a method element named exactly InitializeComponent while the global
        /// setting is on.
        /// </summary>
        protected bool IsInitializeComponentMethod(LanguageElement element)
        {
            return Settings.IgnoreInitializeComponentMethod &&
                (element.ElementType == LanguageElementType.Method) &&
                (element.Name == STR_InitializeComponent);
        }

        protected void AddMember(LanguageElement element)
        {
            if (element == null)
                return;

            if (IsInitializeComponentMethod(element))
                return;

            _Members.Add(element);
        }

        /// <summary>
        /// Only elements with a parent get a suffix; combined with GetElementName this gives names
        /// such as "Count {get}" for the getter of a property Count.
        /// </summary>
        protected string GetElementSuffix(LanguageElement element)
        {
            if (element.Parent != null)
            {
                if (element.ElementType == LanguageElementType.PropertyGetter)
                    return " {get}";

                if (element.ElementType == LanguageElementType.PropertySetter)
                    return " {set}";

                if (element.ElementType == LanguageElementType.EventAdder)
                    return " {add}";

                if (element.ElementType == LanguageElementType.EventRemover)
                    return " {remove}";

                if ((int)element.ElementType == 173)
                    return " {raise}";
            }

            return string.Empty;
        }

        protected void SortMembers(IComparer sorter)
        {
            _Members.Sort(sorter);
        }

        /// <summary>
        /// ByComplexity compares metric values through _Metric and the cache, ByName uses
        /// NameSorter, and any other option falls back to source position via LineNumberSorter.
        /// </summary>
        protected void Sort()
        {
            IComparer sorter;

            switch (_SortOption)
            {
                case SortOption.ByComplexity:
                    sorter = new CodeMetricComparer(_Metric, _MetricsCache);
                    break;

                case SortOption.ByName:
                    sorter = new NameSorter();
                    break;

                default:
                    sorter = new LineNumberSorter();
                    break;
            }

            if (sorter != null)
                SortMembers(sorter);
        }

        /// <summary>
        /// Cached metric values are cleared along with the members, so the next listing starts with
        /// an empty cache.
        /// </summary>
        protected void ClearMembers()
        {
            _Members.Clear();
            _MetricsCache.Clear();
        }

        protected string GetFullElementName(LanguageElement element)
        {
            return GetElementName(element) + GetElementSuffix(element);
        }

        /// <summary>
        /// For getters, setters, adders, removers and element type 173 the name of the parent
        /// element is used instead of the element's own name.
        /// </summary>
        protected string GetElementName(LanguageElement element)
        {
            if (element.Parent != null)
            {
                if (element.ElementType == LanguageElementType.PropertyGetter ||
                    element.ElementType == LanguageElementType.PropertySetter ||
                    element.ElementType == LanguageElementType.EventAdder ||
                    element.ElementType == LanguageElementType.EventRemover ||
                    (int)element.ElementType == 173)
                {
                    return element.Parent.Name;
                }
            }

            return element.Name;
        }

        /// <summary>
        /// Null nodes or elements are ignored; Hashtable.Add throws ArgumentException if the
        /// element is already listed.
        /// </summary>
        protected void AddToTypesList(LanguageElement element, TreeListNode node)
        {
            if (node == null || element == null)
                return;

            _TypesInTreeList.Add(element, node);
        }

        protected void PaintComplexity(int complexity, Graphics graphics, Rectangle bounds)
        {
            _ComplexityPainter.PaintComplexity(complexity, graphics, bounds);
        }

        /// <summary>
        /// Appends to a filter caption: a checked button leaves resultStr as it is, while an
        /// unchecked one adds " Not" and its display name, after "Filter:" when resultStr is empty.
        /// Example: unchecked buttons Methods then Properties give "Filter: NotMethods
        /// NotProperties".
        /// </summary>
        protected string GetCheckButtonText(CheckButton chBut, string resultStr)
        {
            if (chBut.Checked)
                return resultStr;

            string txt = " Not" + chBut.DisplayName;

            if (resultStr == string.Empty)
                resultStr = "Filter:";

            resultStr += txt;
            return resultStr;
        }

        /// <summary>
        /// Empty unless the check edit exists and is checked; otherwise both spin values appear in
        /// one caption.
        /// </summary>
        protected string GetBoundsText(CheckEdit chBut, SpinEdit min, SpinEdit max)
        {
            if (chBut == null || !chBut.Checked)
                return string.Empty;

            string minStr = min.Value.ToString();
            string maxStr = max.Value.ToString();

            return "Min Value: " + minStr + "  MaxValue: " + maxStr;
        }

        protected string GetMeticText(ICodeMetricProvider prov)
        {
            if(prov == null || prov.DisplayName == null)
                return string.Empty;

            return "Metric: " + prov.DisplayName;
        }

        /// <summary>
        /// The spin value is cast to int before formatting, so only its whole part is shown.
        /// </summary>
        protected string GetBoundValue(SpinEdit num)
        {
            if (num == null)
                return string.Empty;

            return ((int)num.Value).ToString();
        }

        /// <summary>
        /// Bounds run from 0 to maxValue with the warning level equal to the maximum; a provider
        /// name already present makes Hashtable.Add throw.
        /// </summary>
        protected void AddBound(string providerName, int maxValue)
        {
            MetricBounds bounds = new MetricBounds(maxValue);
            bounds.WarningValue = maxValue;

            _MetricBounds.Add(providerName, bounds);
        }
      
        /// <summary>
        /// Null for a null type or for one never passed to AddToTypesList.
        /// </summary>
        protected TreeListNode GetTreeNodeByType(LanguageElement type)
        {
            if (type == null)
                return null;

            TreeListNode res = null;

            if(_TypesInTreeList.Contains(type))
                res = _TypesInTreeList[type] as TreeListNode;
            return res;
        }
        
        /// <summary>
        /// Only records treeNode as the last selected node; a null node leaves the previous one in
        /// place.
        /// </summary>
        protected void HideLastSelectNode(TreeListNode treeNode)
        {
            if (treeNode == null)
                return;

            _LastSelectedTreeNode = treeNode;
        }

        /// <summary>
        /// Starts at the caret's element, climbs out of XML nodes, moves from a comment to the
        /// element it targets, then walks up through parents to the element directly under the
        /// source file. That element is returned only if it is a Member; otherwise, or when no
        /// source file is reached, the result is null.
        /// </summary>
        protected LanguageElement GetActiveMemberAlsoWithSourceFileParent()
        {
            LanguageElement tempElement = CodeRush.Source.Active;

            for(; tempElement is XmlNode; tempElement=tempElement.Parent);

            if (tempElement is Comment)
                tempElement = ((Comment)tempElement).TargetNode;

            while (tempElement != null)
            {
                LanguageElement parent = tempElement.Parent;
                if (IsSourceFile(parent) && tempElement != null)
                {
                    return tempElement as Member;
                }

                tempElement = parent;
            }

            return null;
        }

        public bool IsSourceFile(LanguageElement languageElement)
        {
            if (languageElement == null)
                return false;

            return (languageElement.ElementType == LanguageElementType.SourceFile);
        }

        /// <summary>
        /// Falls back to the active source file when the caret is not inside a type.
        /// </summary>
        protected LanguageElement GetActiveElement()
        {
            LanguageElement element = CodeRush.Source.ActiveType;
            if (element == null)
                element = CodeRush.Source.ActiveSourceFile;
            return element;
        }

        protected bool IsUserInvoke
        {
            get { return _CalculateOption == CalculateOption.UserInvoke; }
        }

        protected bool IsAfterParse
        {
            get { return _CalculateOption == CalculateOption.AfterParse; }
        }
    }
}
