using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using BinaryOperatorType = DevExpress.ZenmeRix.Controls.Data.Filtering.BinaryOperatorType;
namespace DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers
{
    /// <summary>
    /// Extension through which plugins add grouping criteria and sorting rules for organizing
    /// members.
    /// </summary>
    [ToolboxItem(true)]
    public class OrganizeMemberProvider : ProviderBase
    {
        public delegate void GetCriteriesHandler(object sender, GetCriteriesEventArgs args);
        public delegate void GetSortingRulesHandler(object sender,GetSortingRulesEventArgs args);

        private System.ComponentModel.Container components;

        public OrganizeMemberProvider() : this(null)
        {
        }

        public OrganizeMemberProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);

            InitializeComponent();
        }


        /// <summary>
        /// Occurs when CodeRush wants to organized <see cref="LanguageElement"/> on criteria basis
        /// </summary>
        public event GetCriteriesHandler GetCriteries;

        /// <summary>
        /// Occurs when CodeRush wants to sort <see cref="LanguageElement"/> on specific sorting rule
        /// </summary>
        public event GetSortingRulesHandler GetSortingRules;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        protected internal override String ExtensionCategory
        {
            get { return "OrganizeMember"; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<Criteria> OnGetCriteries()
        {
            // Null when nothing subscribes, which differs from an empty list returned when
            // handlers add nothing.
            if(GetCriteries == null) return null;
            var args = new GetCriteriesEventArgs();
            // A throwing handler is logged and swallowed; whatever was added before the throw is
            // still returned. Handlers after the failing one do not run.
            try
            {
                GetCriteries(this,args);
            }
            catch(Exception e)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendExceptionSync(e);
            }

            return args.Criteries;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IEnumerable<SortingRule> OnGetSortingRules()
        {
            // Same rule as criteria: null with no subscribers, a partial list if a handler throws.
            if(GetSortingRules == null) return null;
            var args = new GetSortingRulesEventArgs();
            try
            {
                GetSortingRules(this,args);
            }
            catch(Exception e)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendExceptionSync(e);
            }

            return args.Rules;
        }
        public override bool IsLanguageSupported(string languageID)
        {
            return true;
        }
    }

    public class GetCriteriesEventArgs : EventArgs
    {
        /// <summary>
        /// Collects across every handler attached to the same event.
        /// </summary>
        private List<Criteria> _Criteria;

        public GetCriteriesEventArgs()
        {
            _Criteria = new List<Criteria>();
        }

        /// <summary>
        /// Adds a new <see cref="Criteria"/>
        /// </summary>
        /// <param name="criteria"></param>
        public void AddCriteria(Criteria criteria)
        {
            // Null entries are ignored here, although AddCritaries copies the range as given.
            if(criteria == null)
                return;
            _Criteria.Add(criteria);
        }

        /// <summary>
        /// Adds a range of <see cref="Criteria"/>-s
        /// </summary>
        /// <param name="criteries"></param>
        public void AddCritaries(IEnumerable<Criteria> criteries)
        {
            _Criteria.AddRange(criteries);
        }

        /// <summary>
        /// Exposes the live list, not a copy.
        /// </summary>
        public IEnumerable<Criteria> Criteries
        {
            get { return _Criteria; }
        }
    }

    public class GetSortingRulesEventArgs : EventArgs
    {
        private List<SortingRule> _Rules;

        public GetSortingRulesEventArgs()
        {
            _Rules = new List<SortingRule>();
        }

        /// <summary>
        /// Adds a new <see cref="SortingRule"/> for <see cref="LanguageElement"/> sorting
        /// </summary>
        /// <param name="rule"></param>
        public void AddRule(SortingRule rule)
        {
            if(rule == null)
                return;
            _Rules.Add(rule);
        }

        /// <summary>
        /// Adds a range of <see cref="SortingRule"/>-s for <see cref="LanguageElement"/>-s sorting
        /// </summary>
        /// <param name="rules"></param>
        public void AddRules(IEnumerable<SortingRule> rules)
        {
            _Rules.AddRange(rules);
        }

        public IEnumerable<SortingRule> Rules
        {
            get { return _Rules; }
        }
    }

    /// <summary>
    /// A named value set used to group members; Scope and Type describe where and how it applies.
    /// </summary>
    public abstract class Criteria
    {
        public abstract String Name { get; }
        public abstract CriteriaScope Scope { get; }
        public abstract CriteriaType Type { get; }
        public abstract IEnumerable<object> Values { get; }
    }

    public abstract class BinaryCriteria : Criteria
    {
        public abstract bool Match(LanguageElement element, BinaryOperatorType oper, object value);
    }

    /// <summary>
    /// Orders members by one rule. Rules combine through Enabled, direction and placement of
    /// elements the rule cannot compare.
    /// </summary>
    public abstract class SortingRule
    {
        /// <summary>
        /// Sorts ascending by default; Enabled and NotComparableToUp start false.
        /// </summary>
        public SortingRule()
        {
            UpToDown = true;
        }

        /// <summary>
        /// If <see cref="UpToDown"/> == false this rule results will be inverted
        /// </summary>
        public bool UpToDown { get; set; }

        /// <summary>
        /// If set to true, elements that this rule could not compare will be located before the elements that this rule could compare;
        /// otherwise they will be located after them.
        /// </summary>
        public bool NotComparableToUp { get; set; }

        /// <summary>
        /// If the rule is enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Compares two <see cref="LanguageElement"/>s
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(LanguageElement x, LanguageElement y)
        {
            // Elements the rule cannot compare are placed as a block, before or after the rest,
            // and their order within the block is unchanged.
            bool xComparable = CanCompare(x);
            bool yComparable = CanCompare(y);

            if (!xComparable && !yComparable)
                return 0;

            // With NotComparableToUp true, an incomparable x returns -1 and sorts first; an
            // incomparable y returns 1.
            int notComparebleToTop = NotComparableToUp ? -1 : 1;

            if (!xComparable)
                return notComparebleToTop;
            if (!yComparable)
                return -notComparebleToTop;

            // Only the rule's own result is inverted for descending order; placement of
            // incomparable elements does not depend on UpToDown.
            return CompareInternal(x, y) * (UpToDown ? 1 : -1);
        }

        /// <summary>
        /// Compares two <see cref="LanguageElement"/>-s
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        protected abstract int CompareInternal(LanguageElement x, LanguageElement y);

        /// <summary>
        /// Defines if this rule could compare concrete <see cref="LanguageElement"/>
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected abstract bool CanCompare(LanguageElement element);

        /// <summary>
        /// Returns a name of the <see cref="SortingRule"/>
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// A list of scopes that this Sorting rule supports
        /// </summary>
        public abstract List<CriteriaScope> Scopes { get; }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Needs a public parameterless constructor on the concrete type, and copies only the three
        /// base settings; fields in subclasses keep their constructor values.
        /// </summary>
        public SortingRule Clone()
        {
            var result = Activator.CreateInstance(GetType()) as SortingRule;
            result.Enabled = Enabled;
            result.NotComparableToUp = NotComparableToUp;
            result.UpToDown = UpToDown;
            return result;
        }
    }
}
