/*
 * Describes one member group for organizing code and decides whether a parsed code element belongs
 * to it. A group carries a display name, two priorities, layout options (region, leading comment,
 * blank lines) and an ordered list of sorting rules, plus a filter string such as "[Class member
 * type] = 'Method'". Match parses that filter once into a CriteriaOperator tree, cached until
 * Filter changes, and walks it. Each binary node's left property name is resolved to a
 * BinaryCriteria, for example a MemberTypeCriteriaBase subclass, which does the real test against
 * the element. CreateDefaultCriteria builds groups with such filters, and Save and Load persist
 * every setting under keys suffixed with the group's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using BinaryOperatorType = DevExpress.ZenmeRix.Controls.Data.Filtering.BinaryOperatorType;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using CR_CodeCleanup.Rules.OrganizeMembers.Sorting;

namespace CR_CodeCleanup.Rules.OrganizeMembers.Criteries
{
    /// <summary>
    /// A configurable member group: the filter selects members, the other properties control how
    /// the selected members are sorted and laid out.
    /// </summary>
    public class CriteriaGroup
    {
        #region STR_

        /// <summary>
        /// Each key gets the group index appended, so group 3's name is stored under
        /// "CriteriaName_3" and many groups can share one storage section.
        /// </summary>
        const string STR_CriteriaName = "CriteriaName_";
        const string STR_CriteriaPriorityGroup = "CriteriaPriorityGroup_";
        const string STR_CriteriaPriorityGeneration = "CriteriaPriorityGeneration_";
        const string STR_CriteriaFilter = "CriteriaFilter_";

        /// <summary>
        /// These keys have no trailing underscore, so the index is appended directly, e.g.
        /// "WrapInRegion3".
        /// </summary>
        const string STR_WrapInRegion = "WrapInRegion";
        const string STR_RegionText = "RegionText";
        const string STR_CommentBefore = "CommentBefore";
        const string STR_CommentText = "CommentText";
        const string STR_CountEmptyLinesBetweenMembers = "CountEmptyLinesBetweenMembers";
        #endregion STR_

        /// <summary>
        /// Backing store for Filter; its setter also clears the cached parse in _Operator.
        /// </summary>
        string _Filter;

        /// <summary>
        /// Starts with an empty sorting list so SortingList and Save work before Load or
        /// AssignRules replaces it.
        /// </summary>
        public CriteriaGroup()
        {
            _SortingList = new List<SortingRule>();
        }

        /// <summary>
        /// Dispatches on the operator's runtime type; any operator that is neither binary nor group
        /// yields false, so such a filter matches nothing.
        /// </summary>
        bool Match(CriteriaOperator oper, LanguageElement element)
        {
            if (oper is BinaryOperator)
                return Math((BinaryOperator)oper, element);
            else if (oper is GroupOperator)
                return Math((GroupOperator)oper, element);
            return false;
        }
        /// <summary>
        /// Evaluates operands in order with short-circuiting: an Or group returns true at the first
        /// match, an And group returns false at the first miss. For "A AND B" with A false, B is
        /// never evaluated. With no operands the result stays false, so an empty group of either
        /// kind fails.
        /// </summary>
        bool Math(GroupOperator oper, LanguageElement element)
        {
            if (oper == null || element == null)
                return false;                        
            
            bool rezult = false;
            foreach (CriteriaOperator operand in oper.Operands)
            {
                rezult = Match(operand, element);
                if (rezult && oper.OperatorType == GroupOperatorType.Or)
                    return rezult;
                else if (!rezult && oper.OperatorType == GroupOperatorType.And)
                    return rezult;
            }
            return rezult;           
        }
        /// <summary>
        /// Accepts only the shape [Property] op 'Value'. The property name must be the Name of a
        /// registered BinaryCriteria, e.g. "Class member type", and the right side must be a
        /// literal; any other shape returns false instead of throwing.
        /// </summary>
        bool Math(BinaryOperator oper, LanguageElement element)
        {
            if (oper == null || element == null)
                return false;

            OperandProperty operandProperty = oper.LeftOperand as OperandProperty;
            if (operandProperty == null)
                return false;

            BinaryCriteria criteria = OrganizeMembersProviderHelper.Find(operandProperty.PropertyName) as BinaryCriteria;
            if (criteria == null)
                return false;

            OperandValue operandValue = oper.RightOperand as OperandValue;
            if (operandValue == null)
                return false;

            // The operator type is passed on so the criteria itself decides what Equal versus
            // other operators mean.
            return criteria.Match(element, oper.OperatorType, operandValue.Value);
        }

        /// <summary>
        /// True for the member kinds that are themselves types and can contain members of their
        /// own.
        /// </summary>
        static bool IsType(SupportedMemberTypes memberTypeCasted)
        {
            return memberTypeCasted == SupportedMemberTypes.Class || memberTypeCasted == SupportedMemberTypes.Struct
                || memberTypeCasted == SupportedMemberTypes.Interface || memberTypeCasted == SupportedMemberTypes.Enum;
        }

        /// <summary>
        /// Fresh rule instances on each call, all enabled, kept in this order: name, parameter
        /// count, generic parameter count, return type.
        /// </summary>
        internal static List<SortingRule> GetDefaultSortingRules()
        {
            List<SortingRule> list = new List<SortingRule>()
            { new SortingByName(), new SortingByParametersCount(), new SortingByGenericParametersCount(), new SortingByReturnType() };

            foreach (SortingRule item in list)
                item.Enabled = true;
            return list;
        }

        /// <summary>
        /// Enum elements are ordered by initializer value and then by name; both rules are switched
        /// on.
        /// </summary>
        internal static List<SortingRule> GetEnumDefaultSortingRules()
        {
            List<SortingRule> list = new List<SortingRule>()
            { new SortingEnumElementsByInitializerValue(), new SortingByName() };

            list[0].Enabled = true;
            list[1].Enabled = true;
            return list;
        }

        /// <summary>
        /// Shortcut with no visibility criteria, visibility None and not const, so the filter tests
        /// member type alone.
        /// </summary>
        internal static CriteriaGroup CreateDefaultCriteria(MemberTypeCriteriaBase memberTypeCriteria, SupportedMemberTypes memberType)
        {
            return CreateDefaultCriteria(memberTypeCriteria, memberType, null, VisibilityTypes.None, false);
        }
        internal static CriteriaGroup CreateDefaultCriteria(MemberTypeCriteriaBase memberTypeCriteria, SupportedMemberTypes memberType,
                                                   VisibilityCriteriaBase visibilityCriteria, VisibilityTypes visibility)
        {
            return CreateDefaultCriteria(memberTypeCriteria, memberType, visibilityCriteria, visibility, false);
        }
        /// <summary>
        /// Builds a default group for one member type, optionally narrowed by visibility and by the
        /// Const specifier. May return null, so callers must check the result.
        /// </summary>
        internal static CriteriaGroup CreateDefaultCriteria(MemberTypeCriteriaBase memberTypeCriteria, SupportedMemberTypes memberType,
                                                   VisibilityCriteriaBase visibilityCriteria, VisibilityTypes visibility, bool @const)
        {
            // skip protected elements of class or structute - because it will be mach elements in nested types
            if ((memberTypeCriteria is MemberTypeCriteriaClass || memberTypeCriteria is MemberTypeCriteriaStruct) && IsType(memberType))
            {
                if (visibility == VisibilityTypes.Protected || visibility == VisibilityTypes.ProtectedInternal)
                    return null;
            }

            CriteriaGroup Rez = new CriteriaGroup();

            string memberTypeStr = OrganizeMembersHelper.GetNameByValue(memberType);
            // Visibility counts only when a visibility criteria is supplied; otherwise the
            // visibility argument leaves both the name and the filter unchanged.
            string visibilityStr = visibilityCriteria != null ? OrganizeMembersHelper.GetNameByValue(visibility) : null;
            string constStr = @const ? "Const" : null;

            // Name is "[visibility ][Const ]plural". Plurals add "es" after a trailing "s" (so
            // "Class" becomes "Classes") and "s" otherwise; Property is special-cased because that
            // rule would give "Propertys". If GetNameByValue returned "Public" and "Field", a
            // const group would be "Public Const Fields".
            string grpName = (visibilityStr != null ? visibilityStr + " " : "")
                              + (constStr != null ? constStr + " " : "")
                              + (memberType == SupportedMemberTypes.Property ? "Properties" : memberTypeStr + (memberTypeStr.EndsWith("s") ? "es" : "s"));

            Rez.Name = "Group " + grpName;
            // Usings, aliases, fields and enum elements get no leading comment; every other kind
            // does.
            Rez.CommentBefore = memberType != SupportedMemberTypes.Using && memberType != SupportedMemberTypes.Alias
                                                                    && memberType != SupportedMemberTypes.Field && memberType != SupportedMemberTypes.EnumElement;
            // The comment is the lower-cased group name with a leading space and trailing
            // ellipsis, e.g. " public methods..."; it is empty when CommentBefore is false.
            Rez.CommentText = Rez.CommentBefore ? " " + grpName.ToLower() + "..." : "";
            Rez.WrapInRegion = false;
            // Types and namespaces are separated by one blank line, all other members by none.
            Rez.CountEmptyLinesBetweenMembers = memberType == SupportedMemberTypes.Class || memberType == SupportedMemberTypes.Struct
                                                || memberType == SupportedMemberTypes.Interface || memberType == SupportedMemberTypes.Enum
                                                || memberType == SupportedMemberTypes.Namespace ? 1 : 0;

            SpecifierCriteriaBase specifierCriteria = null;

            // The Const test uses the specifier criteria that matches the container kind, class or
            // struct.
            if (@const)
            {
                if (memberTypeCriteria is MemberTypeCriteriaClass)
                    specifierCriteria = new SpecifierCriteriaClass();
                else if (memberTypeCriteria is MemberTypeCriteriaStruct)
                    specifierCriteria = new SpecifierCriteriaStruct();
            }

            // Filter text uses the enum values' ToString and the criteria Names, e.g. "[Class
            // member type] = 'Method'" for a class method group. This is exactly the shape
            // Math(BinaryOperator) resolves back through Find and GetValueByName.
            Rez.Filter = "[" + memberTypeCriteria.Name + "] = '" + memberType + "'"
                            + (visibilityCriteria != null ? " AND [" + visibilityCriteria.Name + "] = '" + visibility + "'" : "") +
                            (@const ? " AND [" + specifierCriteria.Name + "] = 'Const'" : "");

            // Enum element groups get the enum rule set; every other kind gets the general one.
            Rez._SortingList = memberType != SupportedMemberTypes.EnumElement ? GetDefaultSortingRules() : GetEnumDefaultSortingRules();

            return Rez;
        }


        /// <summary>
        /// Shows the group by its Name wherever it is converted to text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Copies every setting. The sorting list is new, but it holds the same SortingRule
        /// objects, so toggling a rule's Enabled or direction on the clone also changes the
        /// original. The parsed operator is not copied; the clone parses its own on first Match.
        /// </summary>
        public CriteriaGroup Clone()
        {
            CriteriaGroup Rez = new CriteriaGroup();

            Rez.Name = Name;

            Rez.PriorityGroup = PriorityGroup;
            Rez.PriorityGeneration = PriorityGeneration;

            Rez.Filter = Filter;
            Rez._SortingList = new List<SortingRule>(this.SortingList);
            Rez.CommentBefore = CommentBefore;
            Rez.CommentText = CommentText;
            Rez.WrapInRegion = WrapInRegion;
            Rez.RegionText = RegionText;
            Rez.CountEmptyLinesBetweenMembers = CountEmptyLinesBetweenMembers;

            return Rez;
        }
        /// <summary>
        /// A null or empty filter matches nothing. Otherwise the filter is parsed on first use and
        /// the tree is reused until Filter is assigned again.
        /// </summary>
        public bool Match(LanguageElement element)
        {
            if (string.IsNullOrEmpty(Filter))
                return false;
            if (_Operator == null)
                _Operator = CriteriaOperator.Parse(Filter);

            return Match(_Operator, element);
        }

        /// <summary>
        /// Cached parse of Filter; null means not parsed yet.
        /// </summary>
        CriteriaOperator _Operator;


        /// <summary>
        /// Writes the scalar settings under index-suffixed keys, then the sorting rules as a count
        /// plus per-rule entries. For group 2, rule 0 the name key is "Criteria2Sorting_Name0".
        /// Load must read the same keys with the same index for a round trip.
        /// </summary>
        public void Save(DecoupledStorage storage, string sectionName, int i)
        {            
            storage.WriteString(sectionName, STR_CriteriaName + i, Name);
            storage.WriteInt32(sectionName, STR_CriteriaPriorityGroup + i, PriorityGroup);            
            storage.WriteInt32(sectionName, STR_CriteriaPriorityGeneration + i, PriorityGeneration);
            storage.WriteString(sectionName, STR_CriteriaFilter + i, Filter);
            storage.WriteBoolean(sectionName, STR_WrapInRegion + i, WrapInRegion);
            storage.WriteString(sectionName, STR_RegionText + i, RegionText);
            storage.WriteBoolean(sectionName, STR_CommentBefore + i, CommentBefore);
            storage.WriteString(sectionName, STR_CommentText + i, CommentText);
            storage.WriteInt32(sectionName, STR_CountEmptyLinesBetweenMembers + i, CountEmptyLinesBetweenMembers);

            // The per-group prefix keeps each group's sorting entries apart inside the shared
            // section.
            var sectionOfSoreaing = "Criteria" + i + "Sorting_";
            storage.WriteInt32(sectionName, sectionOfSoreaing + "Count", _SortingList.Count);
            for (int j = 0; j < _SortingList.Count; j++)
            {
                SortingRule rule = _SortingList[j];
                storage.WriteString(sectionName, sectionOfSoreaing + "Name" + j, rule.Name);
                storage.WriteBoolean(sectionName, sectionOfSoreaing + "UpToDown" + j, rule.UpToDown);
                // NotComparableToUp is stored under the key "NotSortedToUp"; Load reads that same
                // key, so both must change together.
                storage.WriteBoolean(sectionName, sectionOfSoreaing + "NotSortedToUp" + j, rule.NotComparableToUp);
                storage.WriteBoolean(sectionName, sectionOfSoreaing + "Enabled" + j, rule.Enabled);
            }
        }
        /// <summary>
        /// Restores what Save wrote, falling back to empty strings, zero and false when a key is
        /// missing. Setting Filter through its property also drops any cached parse.
        /// </summary>
        public void Load(DevExpress.CodeRush.Core.DecoupledStorage storage, string sectionName, int i)
        {
            Name = storage.ReadString(sectionName, STR_CriteriaName + i, string.Empty);
            PriorityGroup = storage.ReadInt32(sectionName, STR_CriteriaPriorityGroup + i, 0);
            PriorityGeneration = storage.ReadInt32(sectionName, STR_CriteriaPriorityGeneration + i, 0);
            Filter = storage.ReadString(sectionName, STR_CriteriaFilter + i, string.Empty);
            WrapInRegion = storage.ReadBoolean(sectionName, STR_WrapInRegion + i, false);
            RegionText = storage.ReadString(sectionName, STR_RegionText + i, string.Empty);
            CommentBefore = storage.ReadBoolean(sectionName, STR_CommentBefore + i, false);
            CommentText = storage.ReadString(sectionName, STR_CommentText + i, string.Empty);
            CountEmptyLinesBetweenMembers = storage.ReadInt32(sectionName, STR_CountEmptyLinesBetweenMembers + i, 0);

            // The sorting list is rebuilt from storage, not merged with the current one.
            _SortingList = new List<SortingRule>();
            var sectionOfSoreaing = "Criteria" + i + "Sorting_";
            int count = storage.ReadInt32(sectionName, sectionOfSoreaing + "Count", 0);

            for (int j = 0; j < count; j++)
            {
                // Rules are recreated from their stored names. An unknown name yields null and is
                // skipped, so the loaded list can be shorter than the stored count, and later
                // rules move up.
                SortingRule rule = OrganizeMembersProviderHelper.GetSortingRule(storage.ReadString(sectionName, sectionOfSoreaing + "Name" + j, string.Empty));
                if (rule != null)
                {
                    _SortingList.Add(rule);
                    // A missing direction entry defaults to true, while the other two flags
                    // default to false.
                    rule.UpToDown = storage.ReadBoolean(sectionName, sectionOfSoreaing + "UpToDown" + j, true);
                    rule.NotComparableToUp = storage.ReadBoolean(sectionName, sectionOfSoreaing + "NotSortedToUp" + j, false);
                    rule.Enabled = storage.ReadBoolean(sectionName, sectionOfSoreaing + "Enabled" + j, false);
                }
            }
        }        

        /// <summary>
        /// Copies the sequence into a new list, though the rule objects themselves are shared. Null
        /// gives an empty list rather than a null one.
        /// </summary>
        public void AssignRules(IEnumerable<SortingRule> newRules)
        {
            if (newRules == null)
            {
                _SortingList = new List<SortingRule>();
                return;
            }
            _SortingList = new List<SortingRule>(newRules);
        }
#region Properties

        /// <summary>
        /// Group name, for user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Priority in which group should be considered. Prior then less.
        /// Well, if less, it goes first (if not conflicting by other criteria). So the least is more prior!
        /// </summary>
        public int PriorityGroup { get; set; }

        /// <summary>
        /// Priority in which group should be sorted. Prior then less.
        /// Well, if less, it goes first (if not conflicting by other criteria). So the least is more prior!
        /// </summary>
        public int PriorityGeneration { get; set; }

        /// <summary>
        /// Sorting rules.
        /// </summary>
        public List<SortingRule> SortingList
        {
            // Returns the live list, so callers who add, remove or reorder rules change this group
            // directly.
            get { return _SortingList; }
        }
        List<SortingRule> _SortingList;

        /// <summary>
        /// Group filter string, parsed as a criteria operator,
        /// e.g. "[Class member type] = 'Method'".
        /// </summary>
        public string Filter
        {
            get
            {
                return _Filter;
            }
            set
            {
                _Filter = value;
                // Clearing the cache forces the next Match to parse the new filter text.
                _Operator = null;
            }
        }

        /// <summary> Wrap nested names in region. </summary>
        public bool WrapInRegion { get; set; }

        /// <summary> Region text. </summary>
        public string RegionText { get; set; }

        /// <summary> Add comment before. </summary>
        public bool CommentBefore { get; set; }

        /// <summary> Comment text. </summary>
        public string CommentText { get; set; }

        /// <summary> Count empty lines between members. </summary>
        public int CountEmptyLinesBetweenMembers { get; set; }
#endregion Properties
    }

    
    /// <summary>
    /// A binary criteria that tests what kind of member a parsed element is. Subclasses supply the
    /// name used in filter strings, the values offered and the scope.
    /// </summary>
    public abstract class MemberTypeCriteriaBase : BinaryCriteria
    {
        /// <summary>
        /// Maps the element's parser kind to a member kind. Some parser kinds split in two: a
        /// method element is a constructor, destructor, operator or plain method, where plain means
        /// none of the other three. A property element is an indexer exactly when IsIndexed is
        /// true.
        /// </summary>
        bool Equals(LanguageElement element, SupportedMemberTypes requiredType)
        {
            switch (element.ElementType)
            {
                case LanguageElementType.Class:
                    return requiredType == SupportedMemberTypes.Class;
                case LanguageElementType.Struct:
                    return requiredType == SupportedMemberTypes.Struct;
                case LanguageElementType.Namespace:
                    return requiredType == SupportedMemberTypes.Namespace;

                case LanguageElementType.Variable:
                case LanguageElementType.InitializedVariable:
                case LanguageElementType.Const:
                case LanguageElementType.ConstVolatile:
                case LanguageElementType.Volatile:
                    return requiredType == SupportedMemberTypes.Field;

                case LanguageElementType.Method:
                    {
                        var method = element as Method;
                        if (method == null)
                            return false;

                        if (requiredType == SupportedMemberTypes.Constructor)
                            return method.IsConstructor;

                        if (requiredType == SupportedMemberTypes.Destructor)
                            return method.IsDestructor;

                        if (requiredType == SupportedMemberTypes.Operator)
                            return method.IsClassOperator;

                        if (requiredType == SupportedMemberTypes.Method)
                            return !method.IsConstructor && !method.IsDestructor && !method.IsClassOperator;

                    }
                    // A method element asked about any other member kind falls through to false.
                    break;

                case LanguageElementType.Enum:
                    return requiredType == SupportedMemberTypes.Enum;

                case LanguageElementType.Interface:
                    return requiredType == SupportedMemberTypes.Interface;

                case LanguageElementType.Property:
                    {
                        var prop = element as Property;
                        if (prop == null)
                            return false;

                        if (requiredType == SupportedMemberTypes.Property)
                            return !prop.IsIndexed;

                        if (requiredType == SupportedMemberTypes.Indexer)
                            return prop.IsIndexed;
                    }
                    break;

                case LanguageElementType.Delegate:
                    return requiredType == SupportedMemberTypes.Delegate;

                case LanguageElementType.Event:
                    return requiredType == SupportedMemberTypes.Event;

                case LanguageElementType.EnumElement:
                    return requiredType == SupportedMemberTypes.EnumElement;

                case LanguageElementType.NamespaceReference:
                    // A namespace reference whose first and last detail are the same object counts
                    // as a using; otherwise it counts as an alias.
                    if (element.FirstDetail == element.LastDetail)
                        return requiredType == SupportedMemberTypes.Using;
                    else
                        return requiredType == SupportedMemberTypes.Alias;

                case LanguageElementType.ExternAlias:
                    return requiredType == SupportedMemberTypes.ExternAlias;
            }            
            return false;
        }

        /// <summary>
        /// The filter value is converted by name to a member kind. The Equal operator matches when
        /// the kinds agree; every other operator inverts the test, so "[Class member type] &lt;&gt;
        /// 'Field'" matches every non-field member. A null element or value matches nothing.
        /// </summary>
        public override bool Match(LanguageElement element, BinaryOperatorType oper, object value)
        {
            if (element == null || value == null)
                return false;
            SupportedMemberTypes memberTypeCasted = OrganizeMembersHelper.GetValueByName<SupportedMemberTypes>(value);

            bool Rez = oper == BinaryOperatorType.Equal;

            return Equals(element, memberTypeCasted) == Rez;
        }

        public override CriteriaType Type { get { return CriteriaType.Binary; } }
    }

    /// <summary>
    /// Member kinds that can appear inside a class or struct; Name is the property name that class
    /// filters refer to.
    /// </summary>
    public class MemberTypeCriteriaClass : MemberTypeCriteriaBase
    {
        public override string Name { get { return "Class member type"; } }

        public override IEnumerable<object> Values
        {
            get
            {
                yield return SupportedMemberTypes.Field;
                yield return SupportedMemberTypes.Constructor;
                yield return SupportedMemberTypes.Destructor;
                yield return SupportedMemberTypes.Delegate;
                yield return SupportedMemberTypes.Event;
                yield return SupportedMemberTypes.Enum;
                yield return SupportedMemberTypes.Interface;
                yield return SupportedMemberTypes.Property;
                yield return SupportedMemberTypes.Indexer;
                yield return SupportedMemberTypes.Method;
                yield return SupportedMemberTypes.Operator;
                yield return SupportedMemberTypes.Struct;
                yield return SupportedMemberTypes.Class;
            }
        }

        public override CriteriaScope Scope { get { return CriteriaScope.Class; } }
    }
    /// <summary>
    /// Enum bodies contain only enum elements, so this is the single value offered.
    /// </summary>
    public class MemberTypeCriteriaEnum : MemberTypeCriteriaBase
    {
        public override string Name { get { return "Enum member type"; } }

        public override IEnumerable<object> Values
        {
            get
            {
                yield return SupportedMemberTypes.EnumElement;
            }
        }

        /// <summary>
        /// Enum elements are offered only in enum scope.
        /// </summary>
        public override CriteriaScope Scope { get { return CriteriaScope.Enum; } }
    }

    /// <summary>
    /// Member kinds that can appear at file or namespace level, including using directives, aliases
    /// and nested namespaces.
    /// </summary>
    public class MemberTypeCriteriaFile : MemberTypeCriteriaBase
    {
        public override string Name { get { return "File member type"; } }

        public override IEnumerable<object> Values
        {
            get
            {
                yield return SupportedMemberTypes.ExternAlias;
                yield return SupportedMemberTypes.Using;
                yield return SupportedMemberTypes.Alias;
                yield return SupportedMemberTypes.Namespace;
                yield return SupportedMemberTypes.Delegate;
                yield return SupportedMemberTypes.Enum;
                yield return SupportedMemberTypes.Interface;
                yield return SupportedMemberTypes.Struct;
                yield return SupportedMemberTypes.Class;
            }
        }

        public override CriteriaScope Scope { get { return CriteriaScope.File; } }
    }
}
