/*
 * Generates constructor code for the type at the caret through two text commands. The smart
 * command loads options and gathers fields and settable auto-properties from all partial
 * declarations, plus protected or public ones of the base class when enabled. When an
 * InitializeComponent method exists, it drops fields that have initializers or are assigned there.
 * It then either builds at once or creates a field picker, which the next template expansion shows
 * and whose acceptance builds. Building turns the chosen fields into syntax trees, renders them
 * with embedded text commands and inserts them as one undoable action before formatting;
 * per-invocation state lives in fields that InitializeVariables fills and ClearFields resets.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using System.Windows.Forms;
using System.Drawing;
using EnvDTE;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix.TextBuffers;
using Property = DevExpress.CodeRush.StructuralParser.Property;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using CodeElement = DevExpress.CodeRush.StructuralParser.CodeElement;
using System.Collections.Specialized;

namespace CR_SmartConstructor
{
    /// <summary>
    /// One instance serves both commands and the picker callbacks, and they share state through the
    /// fields below. A new smart-constructor run while a picker is pending calls ClearFields and
    /// refills everything, so the Accepted handler then works with the newer run's state.
    /// </summary>
    public class SmartConstructorPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Separator placed between generated pieces. AddSmartConstructorExpansion compares the
        /// last collection entry to this exact string to avoid adding a second separator.
        /// </summary>
        private const string STR_LineTerminator = "\r\n";

        /// <summary>
        /// _MaxFieldsCount and _SelectWhenGrater together decide in txtSmartConstructor_Execute
        /// whether the picker is skipped. With a threshold of 3, two candidate fields build at once
        /// and four open the picker.
        /// </summary>
        private int _MaxFieldsCount;
        private bool _AlwaysSelect;
        private bool _SelectWhenGrater;
        private bool _NeverSelect;
        /// <summary>
        /// When set, fields left unchecked in the picker still get a default-value assignment in
        /// the generated constructor body.
        /// </summary>
        private bool _InitializeUnselected;
        private bool _GenerateProperties;
        private bool _GenerateXmlComments;
        private bool _GenerateBaseFields;
        private bool _UseSerialization;
        /// <summary>
        /// _FormatClass is set by GetPropertiesInsertionPoint when properties go at the type's
        /// closing brace, and makes FormatRange reformat the whole class. _FormatActiveRange is set
        /// whenever a smart constructor is added and formats only the inserted range. ClearFields
        /// resets neither flag.
        /// </summary>
        private bool _FormatClass = false;
        private bool _FormatActiveRange = false;
        /// <summary>
        /// Computed in InitializeTypes; when true, no new serialization constructor text is
        /// produced, although the type still counts as serializable.
        /// </summary>
        private bool _HasSerializationConstructor = false;

        /// <summary>
        /// Comes from the options and is wrapped in line terminators inside the generated summary
        /// element.
        /// </summary>
        private string _DefaultSummaryText;

        /// <summary>
        /// Element builder for the active language, fetched again on each invocation; most
        /// generated nodes come from it, the rest from direct node constructors.
        /// </summary>
        private ElementBuilder _Builder;
        /// <summary>
        /// _TypeElement is the project-level symbol used for members, base type, visibility and
        /// serialization checks. _ActiveTypeDeclaration is a clone of the declaration at the caret
        /// that the generated constructors are named and shaped after.
        /// </summary>
        private ITypeElement _TypeElement;
        private TypeDeclaration _ActiveTypeDeclaration;
        private MemberVisibility _TypeVisibility;
        /// <summary>
        /// _TypeDeclarations holds clones of every declaration of the type, the active one
        /// included. _BaseTypes holds the first base class's declarations, or null when there is
        /// none or the option does not need them.
        /// </summary>
        private LanguageElementCollection _TypeDeclarations;
        private LanguageElementCollection _BaseTypes;
        /// <summary>
        /// Deep clone of the active declaration's attributes, searched for Serializable when
        /// deciding on a serialization constructor.
        /// </summary>
        private NodeList _TypeAttributes;
        /// <summary>
        /// InitializeComponent found in the type or, for Basic, in the file it depends on. When
        /// present, fields it assigns are excluded and a call to it ends each generated instance
        /// constructor.
        /// </summary>
        private IMethodElement _InitializeComponentMethod;

        /// <summary>
        /// The view, document and caret are captured at invocation. _Caret is where the caret
        /// returns after the picker closes. _ResolvePoint is non-null only while
        /// ApplySmartConstructor runs and anchors type resolution for visibility checks.
        /// </summary>
        private TextView _ActiveView;
        private TextDocument _ActiveDocument;
        private LanguageElement _ResolvePoint;
        private SourcePoint _Caret;

        /// <summary>
        /// _Fields is the filtered candidate list. _CheckedFields starts as a copy of it and is
        /// replaced by the picker's selection. _UncheckedFields is set only by the picker and stays
        /// null when code is built without it.
        /// </summary>
        private ArrayList _Fields;
        private ArrayList _CheckedFields;
        private ArrayList _UncheckedFields;
        /// <summary>
        /// Names of all properties on the type symbol, used so that no property is generated under
        /// a name that already exists.
        /// </summary>
        private System.Collections.Specialized.StringCollection _ClassProperties;
        private TextCommand txtSmartConstructor;
        private TextCommand txtDefaultConstructor;
        private BigHint FieldsHint;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Non-null means a picker is pending. ehAfterTemplateExpand shows it, and the Closed
        /// handler sets this field back to null.
        /// </summary>
        private CheckFieldsDialog _FieldsDialog;

        public SmartConstructorPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes to template expansion so that a pending picker can be shown; FinalizePlugIn
        /// removes the same handler.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.AfterTemplateExpand += ehAfterTemplateExpand;
        }

        public override void FinalizePlugIn()
        {
            EventNexus.AfterTemplateExpand -= ehAfterTemplateExpand;
            base.FinalizePlugIn();
        }

        #region Option Changed event handlers
        #endregion

        #region Private procedures

        #region Designer generated code
        /// <summary>
        /// Registers the two text commands by name and binds their Execute handlers; only the smart
        /// command also binds AfterExpand. BeginInit and EndInit bracket the property setup of each
        /// component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtSmartConstructor = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.txtDefaultConstructor = new DevExpress.CodeRush.Core.TextCommand(this.components);
            this.FieldsHint = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.txtSmartConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDefaultConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // txtSmartConstructor
            // 
            this.txtSmartConstructor.CommandName = "SmartConstructor";
            this.txtSmartConstructor.Description = "Generates constructor for the current class";
            this.txtSmartConstructor.AfterExpand += new DevExpress.CodeRush.Core.AfterTextExpansionEventHandler(this.txtSmartConstructor_AfterExpand);
            this.txtSmartConstructor.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtSmartConstructor_Execute);
            // 
            // txtDefaultConstructor
            // 
            this.txtDefaultConstructor.CommandName = "DefaultConstructor";
            this.txtDefaultConstructor.Description = "Generates default constructor for the current class";
            this.txtDefaultConstructor.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtDefaultConstructor_Execute);
            // 
            // FieldsHint
            // 
            this.FieldsHint.Color = System.Drawing.Color.DarkGray;
            this.FieldsHint.Feature = null;            
            this.FieldsHint.IsSingleton = false;
            this.FieldsHint.OptionsPath = null;
            this.FieldsHint.ResetDisplayCountOnStartup = false;
            this.FieldsHint.Text = null;
            this.FieldsHint.Title = null;
            this.FieldsHint.UserGuidePage = null;
            ((System.ComponentModel.ISupportInitialize)(this.txtSmartConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDefaultConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FieldsHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Options       

        /// <summary>
        /// Copies the loaded options into plain fields for the current run. Only the smart command
        /// reloads options; txtDefaultConstructor_Execute never calls LoadOptions.
        /// </summary>
        private void TransferOptionsToFields(SmartConstructorOptions options)
        {
            _MaxFieldsCount = options.FieldsCount;
            _AlwaysSelect = options.AlwaysSelect;
            _SelectWhenGrater = options.SelectWhenGrater;
            _NeverSelect = options.NeverSelect;
            _InitializeUnselected = options.InitializeUnselected;
            _UseSerialization = options.UseSerialization;
            _GenerateProperties = options.GenerateProperties;
            _GenerateBaseFields = options.GenerateBaseFields;
            _GenerateXmlComments = options.GenerateXmlComments;
            _DefaultSummaryText = options.DefaultSummaryText;
        }

        private void LoadOptions()
        {
            SmartConstructorOptions options = OptSmartConstructor.LoadOptions();
            TransferOptionsToFields(options);
        }

        #endregion

        #region Common

        /// <summary>
        /// Follows the current file's project item to the file named in its DependentUpon entry and
        /// searches a fresh snapshot of that file for InitializeComponent. Returns null at each
        /// missing link: no text document, no DependentUpon value, or no project source model
        /// cache.
        /// </summary>
        private IMethodElement GetInitializeComponentFromDependentUponItem(ITypeElement type)
        {
            SourceFile srcFile = type.FirstFile as SourceFile;
            TextDocument txtDocument = srcFile?.Document as TextDocument;
            if (txtDocument == null)
                return null;

            ProjectItem pItem = txtDocument.GetProjectItem();
            string depUpon = pItem?.GetDependentUpon();
            if (string.IsNullOrEmpty(depUpon))
                return null;

            ProjectSourceModelCache projectSourceModel = type.Project.SourceModel as ProjectSourceModelCache;
            if (projectSourceModel == null)
                return null;

            IElementCollection list = projectSourceModel.GetFileSnapshotListWithoutCacheSync(depUpon);
            return XamlResolvingHelper.FindInitializeComponentMethod(list);
        }

        /// <summary>
        /// Linear scan that returns the first method named exactly InitializeComponent, whatever
        /// its parameters or static-ness; returns null if there is none.
        /// </summary>
        private IMethodElement FindInitializeComponentMethod(ITypeElement type)
        {
            int membersCount = type.Members.Count;
            for (int i = 0; i < membersCount; i++)
            {
                IMethodElement method = type.Members[i] as IMethodElement;
                if (method != null)
                {
                    if (method.Name == "InitializeComponent")
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the type itself first and falls back to the dependent file only for Basic. A
        /// null result turns off InitializeComponent filtering and the generated call to it.
        /// </summary>
        private IMethodElement GetInitializeComponentMethod(ITypeElement type)
        {
            if (type == null)
                return null;

            IMethodElement method = FindInitializeComponentMethod(type);
            if (method != null)
                return method;

            if (CodeRush.Language.IsBasic)
            {
                method = GetInitializeComponentFromDependentUponItem(type);
                if (method != null)
                    return method;
            }

            return null;

        }

        /// <summary>
        /// Accepts non-constant fields only, since a constant cannot be assigned in a constructor
        /// and so can never become a parameter.
        /// </summary>
        private bool IsValidField(LanguageElement element)
        {
            Variable varElement = element as Variable;
            return varElement != null && varElement.IsField && !varElement.IsConst;
        }

        /// <summary>
        /// Accepts auto-implemented properties that have a setter. In Basic the setter check is
        /// skipped, so any auto-implemented property qualifies.
        /// </summary>
        private bool IsValidProperty(LanguageElement element)
        {
            Property propertyElement = element as Property;
            return propertyElement != null &&
                propertyElement.IsAutoImplemented && ((propertyElement.Setter != null) || CodeRush.Language.IsBasic);
        }

        /// <summary>
        /// Collects direct child fields and auto-properties whose static-ness matches the type's:
        /// instance members for a normal type, static members for a static type. A null type yields
        /// an empty list. Nodes that are not Members cast to null and fail both validity checks, so
        /// IsStatic is only read on real members.
        /// </summary>
        private ArrayList GetTypeFields(TypeDeclaration type)
        {
            ArrayList fields = new ArrayList();

            if (type == null)
                return fields;

            int nodesCount = type.NodeCount;
            for (int i = 0; i < nodesCount; i++)
            {
                Member field = type.Nodes[i] as Member;
                if (IsValidField(field) || IsValidProperty(field))
                {
                    if (field.IsStatic == type.IsStatic)
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// True only for protected or public members; private, internal and combined forms are
        /// excluded.
        /// </summary>
        private bool IsVisible(Member element)
        {
            return element != null &&
                (element.Visibility == MemberVisibility.Protected || element.Visibility == MemberVisibility.Public);
        }

        /// <summary>
        /// Appends members of each declaration in declaration order; with considerVisibility set,
        /// only protected or public ones are kept. A null list or an empty or null types collection
        /// leaves the list unchanged, and non-TypeDeclaration entries contribute nothing through
        /// GetTypeFields.
        /// </summary>
        private void CollectTypeFields(ArrayList list, LanguageElementCollection types, bool considerVisibility)
        {
            if (list == null || types == null || types.Count == 0)
                return;

            int typesCount = types.Count;
            for (int i = 0; i < typesCount; i++)
            {
                ArrayList fields = GetTypeFields(types[i] as TypeDeclaration);
                if (fields != null && fields.Count != 0) 
                {
                    for (int j = 0; j < fields.Count; j++)
                    {
                        Member member = fields[j] as Member;
                        if (member != null)
                        {
                            if ((!considerVisibility) || (considerVisibility && IsVisible(member)))
                                list.Add(member);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The type's own members come first, then the base class's visible ones when
        /// GenerateBaseFields is on. This order becomes the parameter and assignment order of the
        /// constructor.
        /// </summary>
        private ArrayList GetTypesFields(LanguageElementCollection types, LanguageElementCollection baseTypes)
        {
            ArrayList fields = new ArrayList();

            CollectTypeFields(fields, types, false);

            if (_GenerateBaseFields)
                CollectTypeFields(fields, baseTypes, true);

            return fields;
        }

        /// <summary>
        /// Names of every property member of _TypeElement, auto-implemented or not. A missing
        /// symbol or an empty member list gives an empty collection.
        /// </summary>
        private StringCollection GetClassProperties()
        {
            StringCollection props = new StringCollection();

            if (_TypeElement == null || _TypeElement.Members == null || _TypeElement.Members.Count == 0)
                return props;

            int membersCount = _TypeElement.Members.Count;
            for (int i = 0; i < membersCount; i++)
            {
                IPropertyElement pe = _TypeElement.Members[i] as IPropertyElement;
                if (pe != null)
                {
                    props.Add(pe.Name);
                }
            }
            return props;
        }

        /// <summary>
        /// Exact, case-sensitive match of each attribute's Name against the given text; null inputs
        /// give false.
        /// </summary>
        private bool HasAttribute(NodeList attributes, string attribute)
        {
            if (attributes == null || attribute == null)
                return false;

            int count = attributes.Count;
            for (int i = 0; i < count; i++)
            {
                if ((attributes[i] as DevExpress.CodeRush.StructuralParser.Attribute).Name == attribute)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the interface name by exact string against the class's Implements entries. A
        /// declaration that is not a Class reaches here as null and returns false.
        /// </summary>
        private bool Implements(Class someClass, string someInterface)
        {
            if (someClass == null || someInterface == null || someClass.Implements == null)
                return false;

            int count = someClass.Implements.Count;
            for (int i = 0; i < count; i++)
            {
                if (someClass.Implements[i] == someInterface)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Fields Dialog

        /// <summary>
        /// Creates the picker and wires its Accepted and Closed events without showing it;
        /// ehAfterTemplateExpand shows it later.
        /// </summary>
        private void CreateFieldsDialog(ArrayList fields)
        {
            _FieldsDialog = new CheckFieldsDialog(fields);
            _FieldsDialog.Accepted += new AcceptedEventHandler(_FieldsDialog_Accepted);
            _FieldsDialog.Closed += new EventHandler(_FieldsDialog_Closed);
        }

        /// <summary>
        /// On first display, while its location is still empty, the picker is placed at the caret's
        /// screen point. If the view cannot map the caret to a point, an error is logged and the
        /// picker is not shown. The finally block balances the log level on every return.
        /// </summary>
        private void ShowFieldsDialog()
        {
            Log.IncreaseLevel("ShowFieldsDialog");
            try
            {
                if (_FieldsDialog == null)
                {
                    Log.SendMsg("FieldsDialog is null");
                    return;
                }

                Point location = _FieldsDialog.Location;
                if (location.IsEmpty)
                {
                    SourcePoint sPoint = _ActiveView.Caret.SourcePoint;
                    Point point;
                    if (_ActiveView.GetPoint(sPoint, out point))
                    {
                        _FieldsDialog.Location = _ActiveView.ToScreenPoint(point);
                    }

                    if (_FieldsDialog.Location.IsEmpty)
                    {
                        Log.SendError("SmartConstructor: Empty location for field picker");
                        return;
                    }
                }

                Log.SendMsg("Fields Dialog Shown");
                _FieldsDialog.Show();
            }
            finally
            {
                Log.DecreaseLevel();
            }
        }

        #endregion

        #region Initialization

        private void AdjustTextViewIfNeeded(int recCount)
        {
            if (_ActiveView == null)
                return;

            int bottomLine = _ActiveView.BottomLine;            
            int currentLine = _ActiveView.Caret.Line;

            if (currentLine + recCount < bottomLine)
                return;

            int offset = (currentLine + recCount) - bottomLine;
            _ActiveView.VerticalScrollPosition = _ActiveView.VerticalScrollPosition + offset;
        }

        /// <summary>
        /// Converts the InitializeComponent symbol back to a parsed method and scans only its
        /// top-level statements. An assignment counts when its target is a bare name or this.name:
        /// this.button1 = … and button1 = … both add "button1", while any other qualifier is
        /// skipped. Nested statements are not visited.
        /// </summary>
        private StringCollection GetInitializedFields()
        {
            StringCollection initializedFields = new StringCollection();

            if (_InitializeComponentMethod == null)
                return initializedFields;

            Method method = LanguageElementRestorer.ConvertToLanguageElement(_InitializeComponentMethod) as Method;
            if (method == null)
                return initializedFields;

            for (int i = 0; i < method.NodeCount; i++)
            {
                Assignment assignment = method.Nodes[i] as Assignment;
                if (assignment != null)
                {
                    ElementReferenceExpression leftSide = assignment.LeftSide as ElementReferenceExpression;
                    if (leftSide != null)
                    {
                        if (leftSide.NodeCount == 0 || leftSide.NodeCount == 1 && leftSide.Nodes[0] is ThisReferenceExpression)
                        {
                            initializedFields.Add(leftSide.Name);
                        }
                    }
                }
            }

            return initializedFields;
        }

        /// <summary>
        /// Derives the would-be property name with the PropertyNameFromField template and looks it
        /// up in _ClassProperties. This is the template name before any "p" prefix that
        /// FieldToProperty may add.
        /// </summary>
        private bool IsPropertyExists(Variable field)
        {
            if (field == null)
                return false;

            string propertyName = CodeRush.Strings.Get("PropertyNameFromField", field.Name);
            return _ClassProperties.Contains(propertyName);
        }

        /// <summary>
        /// Applies only when InitializeComponent was found. Fields with an initializer expression
        /// (InitializedVariable) and fields assigned in InitializeComponent are then dropped,
        /// keeping order. Without InitializeComponent, the same list instance is returned
        /// unchanged.
        /// </summary>
        private ArrayList FilterNotInitializedFields(ArrayList fields)
        {
            if (_InitializeComponentMethod == null)
                return fields;

            StringCollection initializedFields = GetInitializedFields();

            ArrayList result = new ArrayList();

            for (int i = 0; i < fields.Count; i++)
            {
                if (!(fields[i] is InitializedVariable))
                {
                    LanguageElement le = (LanguageElement)fields[i];
                    if (!initializedFields.Contains(le.Name))
                    {
                        result.Add(le);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps CodeElements that lack a NonSerialized attribute; entries that are not
        /// CodeElements are dropped.
        /// </summary>
        private ArrayList FilterSerializableFields(ArrayList fields)
        {
            ArrayList filteredFields = new ArrayList();
            for(int i = 0; i < fields.Count; i++)
            {
                CodeElement le = fields[i] as CodeElement;
                if (le != null && !HasAttribute(le.Attributes, "NonSerialized"))
                {
                    filteredFields.Add(fields[i]);
                }
            }
            return filteredFields;
        }

        /// <summary>
        /// Returns a new list, so replacing or changing _CheckedFields does not affect _Fields; the
        /// member objects themselves are shared between both lists.
        /// </summary>
        private ArrayList CopyFields(ArrayList fields)
        {
            ArrayList copyFields = new ArrayList();
            if (fields == null || fields.Count == 0)
                return copyFields;

            copyFields.AddRange(fields);
            return copyFields;
        }
        #endregion

        #region Fields to LanguageElement

        private void MakeOverloaded(Method method)
        {
            if (method != null)
                method.IsOverloads = true;
        }

        private void MakeProtected(Method method)
        {
            if (method != null)
                method.Visibility = MemberVisibility.Protected;
        }

        private void MakePrivate(Method method)
        {
            if (method != null)
                method.Visibility = MemberVisibility.Private;
        }

        #region Parameters

        private static string GetLinkedParamName(string name)
        {
            return GetLinkedParamName(name, false);
        }

        /// <summary>
        /// Builds the parameter name from the field name and wraps it in the Link text command. A
        /// bracketed result such as [Name] keeps its brackets outside the link, giving "[" +
        /// Link(Name) + "]". With ignoreServiceSymbols, as for XML param names, the brackets are
        /// dropped and only Link(Name) remains.
        /// </summary>
        private static string GetLinkedParamName(string name, bool ignoreServiceSymbols)
        {
            string val = GetParamName(name);
            
            if (val.StartsWith("[") && val.EndsWith("]"))
            {
                string trimVal = val.Trim('[', ']');
                return ignoreServiceSymbols ? 
                    CodeRush.TextCommands.Format("Link", new string[]{ trimVal }) :
                    "[" + CodeRush.TextCommands.Format("Link", new string[]{ trimVal }) + "]";
            }

            return CodeRush.TextCommands.Format("Link", new string[] { val });
        }

        /// <summary>
        /// Applies two string templates in sequence: field name to property name, then property
        /// name to parameter name. The exact forms come from the host's string settings.
        /// </summary>
        private static string GetParamName(string name)
        {
            string baseVal = CodeRush.Strings.Get("PropertyNameFromField", name);
            return CodeRush.Strings.Get("FormatParamName", baseVal);
        }

        /// <summary>
        /// Creates a parameter with the member's type and its linked name. The type reference is
        /// cloned so that the parameter gets its own node.
        /// </summary>
        private Param FieldToParameter(Member member)
        {
            if (member == null)
                return null;

            string val = GetLinkedParamName(member.Name);

            Param param = new Param(member.MemberType, val);
            if (member.MemberTypeReference != null)
                param.MemberTypeReference = member.MemberTypeReference.Clone() as TypeReferenceExpression;

            return param;
        }

        /// <summary>
        /// A null list gives an empty result; null members are skipped and order is kept.
        /// </summary>
        private ArrayList FieldsToParameters(ArrayList fields)
        {
            ArrayList parameters = new ArrayList();
            if (fields == null)
                return parameters;

            for (int i = 0; i < fields.Count; i++)
            {
                Param param = FieldToParameter(fields[i] as Member);
                if (param != null)
                    parameters.Add(param);
            }

            return parameters;
        }

        private Assignment FieldToAssignment(Member field)
        {
            return FieldToAssignment(field, false);
        }

        /// <summary>
        /// Builds field = linkedParam. When the parameter name equals the field name (ignoring case
        /// in case-insensitive languages), the target becomes this.field so it is not the
        /// parameter, and no marker is added. Otherwise, with pasteMarker, the Marker command is
        /// prefixed to the target. Example: if the templates map field count to parameter count,
        /// the result is this.count = count; a field _count mapped to count gives a plain _count =
        /// count.
        /// </summary>
        private Assignment FieldToAssignment(Member field, bool pasteMarker)
        {
            if (field == null)
                return null;

            string leftPart = field.Name;
            string rightPart = GetLinkedParamName(field.Name);

            bool objectInit = string.Compare(GetParamName(field.Name),
                leftPart, !CodeRush.Language.IsCaseSensitive) == 0;

            if (pasteMarker && !objectInit)
            {
                leftPart = Marker + leftPart;
            }

            Expression left = new QualifiedElementReference(leftPart, SourceRange.Empty);
            if (objectInit)
            {
                left = _Builder.BuildMemberAccessReference(
                    (new ThisReferenceExpression()), leftPart, MemberAccesOperatorType.Dot);
            }

            return _Builder.BuildAssignment(left, rightPart);
        }

        private Assignment FieldToDefaultAssignment(Member field)
        {
            return FieldToDefaultAssignment(field, false);
        }

        /// <summary>
        /// Builds field = the default value that the host's type initializers give for the field's
        /// type. Returns null for fields without a type reference and for fields that already have
        /// an initializer expression, so those are neither overwritten nor marked. The marker is
        /// never added in Basic.
        /// </summary>
        private Assignment FieldToDefaultAssignment(Member field, bool pasteMarker)
        {
            if (field == null || field.MemberTypeReference == null)
                return null;

            InitializedVariable iv = field as InitializedVariable;
            if (iv != null && iv.Expression != null)
                return null;

            string leftPart = field.Name;
            string rightPart = CodeRush.TypeInitializers.GetDefaultValue(field.MemberTypeReference);

            bool objectInit = string.Compare(leftPart,
                rightPart, !CodeRush.Language.IsCaseSensitive) == 0;

            if (pasteMarker && !objectInit && !CodeRush.Language.IsBasic)
            {
                leftPart = Marker + leftPart;
            }

            return _Builder.BuildAssignment(leftPart, rightPart);
        }

        /// <summary>
        /// Shared signature for the per-field assignment builders, so that one loop can decide
        /// marker placement for all of them.
        /// </summary>
        private delegate Assignment AssignmentGenerationEventHandler(Member field, bool pasteMarker);

        private ArrayList FieldsToDefaultAssignments(ArrayList fields, bool withoutMarker)
        {
            AssignmentGenerationEventHandler proc = new AssignmentGenerationEventHandler(FieldToDefaultAssignment);
            return FieldsToAssignments(fields, proc, withoutMarker);
        }

        private ArrayList FieldsToAssignments(ArrayList fields)
        {
            AssignmentGenerationEventHandler proc = new AssignmentGenerationEventHandler(FieldToAssignment);

            return FieldsToAssignments(fields, proc);
        }

        private ArrayList FieldsToAssignments(ArrayList fields, AssignmentGenerationEventHandler proc)
        {
            return FieldsToAssignments(fields, proc, false);
        }

        /// <summary>
        /// Only index 0 may carry the marker, and only when withoutMarker is false; if the first
        /// field yields no assignment, no marker is placed at all. Callers pass withoutMarker =
        /// checked count &gt; 0 for unchecked fields, so the marker sits on the first checked
        /// assignment whenever one exists.
        /// </summary>
        private ArrayList FieldsToAssignments(ArrayList fields, AssignmentGenerationEventHandler proc, bool withoutMarker)
        {
            ArrayList assignments = new ArrayList();
            if (fields == null || proc == null)
                return assignments;

            for (int i = 0; i < fields.Count; i++)
            {
                bool pasteMarker = i == 0 && !withoutMarker;
                Assignment assignment = proc.Invoke(fields[i] as Member, pasteMarker);
                if (assignment != null)
                    assignments.Add(assignment);
            }

            return assignments;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Builds a read-only property that returns the field. The name comes from
        /// PropertyNameFromField and gets a "p" prefix when the template leaves it unchanged, so
        /// field Count would give pCount. Visibility starts as Public and drops to the field type's
        /// visibility when resolution at _ResolvePoint finds a less visible type. If the enclosing
        /// type's own visibility then ranks below that result, it is set back to Public.
        /// </summary>
        private Property FieldToProperty(Variable field)
        {
            if (field == null)
                return null;

            string leadStr = "p";

            string name = CodeRush.Strings.Get("PropertyNameFromField", field.Name);

            if (name == field.Name)
                name = string.Format("{0}{1}", leadStr, name);

            Property prop = _Builder.BuildProperty(field.MemberType, name);
            prop.MemberTypeReference = field.MemberTypeReference;

            Get get = _Builder.AddGetter(prop);
            _Builder.AddReturn(get, field.Name);
            MemberVisibility visibility = MemberVisibility.Public;

            TypeReferenceExpression typeReference = field.MemberTypeReference;
            if (_ResolvePoint != null && typeReference != null)
            {
                SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                SourceTreeResolver resolver = new SourceTreeResolver(options);
                ITypeElement typeElement = resolver.ResolveType(_ResolvePoint, typeReference.Name) as ITypeElement;
                if (typeElement != null && CompareVisibilities(typeElement.Visibility, visibility) < 0)
                    visibility = typeElement.Visibility;
            }

            if (CompareVisibilities(_TypeVisibility, visibility) < 0)
                visibility = MemberVisibility.Public;

            prop.Visibility = visibility;

            return prop;
        }

        /// <summary>
        /// Only non-public Variables get a property; auto-properties and public fields are skipped.
        /// A property is also skipped when one with the derived name already exists on the type.
        /// </summary>
        private ArrayList FieldsToProperties(ArrayList fields)
        {
            ArrayList properties = new ArrayList();
            if (fields == null || fields.Count == 0)
                return properties;

            for (int i = 0; i < fields.Count; i++)
            {
                Variable variable = fields[i] as Variable;
                if (variable != null && variable.Visibility != MemberVisibility.Public)
                {
                    if (!IsPropertyExists(variable))
                    {
                        Property property = FieldToProperty(variable);
                        if (property != null)
                            properties.Add(property);
                    }
                }
            }
            return properties;
        }

        #endregion

        #region Constructor Initializer

        private string RemoveBrackets(string expansion)
        {
            if (CodeRush.Language.IsBasic || expansion.Length == 0)
                return expansion;
            
            string result = expansion;

            int openPos = result.IndexOf("(");
            int closePos = result.LastIndexOf(")");

            if (openPos > -1 && closePos > -1)
            {
                result = result.Remove(closePos, 1);
                result = result.Remove(openPos, 1);
            }

            return result;
        }
        
        #endregion
        #region Serialization Constructor

        /// <summary>
        /// Maps the field's full type name to the matching typed SerializationInfo getter, with
        /// isSimpleType reporting whether one was found. Any other type falls to GetValue, which
        /// needs a Type argument and a cast. A null field returns an empty name while isSimpleType
        /// stays true.
        /// </summary>
        private string GetInfoMethodName(Member field, out bool isSimpleType)
        {
            isSimpleType = true;

            if (field == null)
                return "";

            switch (CodeRush.Language.GetFullTypeName(field.MemberType))
            {
                case "System.Boolean": return "GetBoolean";
                case "System.Byte": return "GetByte";
                case "System.Char": return "GetChar";
                case "System.DateTime": return "GetDateTime";
                case "System.Decimal": return "GetDecimal";
                case "System.Double": return "GetDouble";
                case "System.Int16": return "GetInt16";
                case "System.Int32": return "GetInt32";
                case "System.Int64": return "GetInt64";
                case "System.SByte": return "GetSByte";
                case "System.Single": return "GetSingle";
                case "System.String": return "GetString";
                case "System.UInt16": return "GetUInt16";
                case "System.UInt32": return "GetUInt32";
                case "System.UInt64": return "GetUInt64";
                default: isSimpleType = false; return "GetValue";
            }
        }

        private TypeCastExpression TransformToTypeCast(Expression expression, string typeName)
        {
            return new TypeCastExpression(new TypeReferenceExpression(typeName), expression);
        }

        /// <summary>
        /// Builds the read expression for one field, keyed by the field name as a quoted string. In
        /// C# form, an int field count gives info.GetInt32("count"), and a Point field p gives
        /// (Point)info.GetValue("p", typeof(Point)). The name "info" must match the parameter added
        /// by AddSerializationParameters.
        /// </summary>
        private Expression GetInfoRightSideExpression(Member field)
        {
            if (field == null)
                return null;

            bool isSimpleType;
            string infoMethodName = GetInfoMethodName(field, out isSimpleType);
            MethodCallExpression invocation = new MethodCallExpression(
                new MethodReferenceExpression(new ElementReferenceExpression("info"), infoMethodName)
                );

            PrimitiveExpression fieldName = new PrimitiveExpression(String.Empty);
            fieldName.PrimitiveType = PrimitiveType.QuotedString;
            fieldName.PrimitiveValue = field.Name;

            invocation.Arguments.Add(fieldName);

            if (isSimpleType)
                return invocation;

            TypeOfExpression typeOf = new TypeOfExpression(
                new TypeReferenceExpression(field.MemberType));
            invocation.Arguments.Add(typeOf);

            return TransformToTypeCast(invocation, field.MemberType);
        }

        private Assignment FieldToInfoAssignment(Member field)
        {
            return FieldToInfoAssignment(field, false);
        }

        /// <summary>
        /// Prefixes the marker to the target name when requested; unlike FieldToAssignment, no
        /// this-qualification is used.
        /// </summary>
        private Assignment FieldToInfoAssignment(Member field, bool pasteMarker)
        {
            if (field == null)
                return null;

            string leftSide = field.Name;

            if (pasteMarker)
                leftSide = Marker + field.Name;

            return _Builder.BuildAssignment(leftSide, GetInfoRightSideExpression(field));
        }

        /// <summary>
        /// Places the marker on the first field only; fields that yield no assignment are skipped.
        /// </summary>
        private ArrayList FieldsToInfoAssignments(ArrayList fields)
        {
            ArrayList assignments = new ArrayList();
            if (fields == null)
                return assignments;

            for (int i = 0; i < fields.Count; i++)
            {
                bool pasteMarker = i == 0;
                Assignment assignment = FieldToInfoAssignment(fields[i] as Member, pasteMarker);
                if (assignment != null)
                    assignments.Add(assignment);
            }

            return assignments;
        }

        #endregion
        #region Adding                

        /// <summary>
        /// Turns fields into parameters and appends them in field order; a null method or list does
        /// nothing.
        /// </summary>
        private void AddParametersFromFields(Method method, ArrayList fields)
        {
            if (fields == null || method == null)
                return;

            ArrayList parametersFromFields = FieldsToParameters(fields);
            for (int i = 0; i < parametersFromFields.Count; i++)
            {
                Param param = parametersFromFields[i] as Param;
                if (param != null)
                    method.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Appends the already prepared parameter nodes as given, used for the merged
        /// base-plus-field list.
        /// </summary>
        private void AddParameters(Method method, IEnumerable<Param> parameters)
        {
            if (method == null || parameters == null)
                return;

            foreach (Param param in parameters)
                method.Parameters.Add(param);
        }

        /// <summary>
        /// Creates the parameter info for a checked field in the based-constructor path. Param and
        /// ParameterName start as the raw field name with Link set, so renaming compares base
        /// parameter names against raw field names. ApplyLinks later turns them into linked
        /// parameter names.
        /// </summary>
        private ParamInfo GetParamInfoFromField(Member member)
        {
            if (member == null)
                return null;

            ParamInfo info = new ParamInfo();
            info.Link = true;
            info.OriginalName = member.Name; 
            info.ParameterName = member.Name;
            info.Type = member.MemberType;
            if (member.MemberTypeReference != null)
                info.MemberTypeReference = member.MemberTypeReference.Clone() as TypeReferenceExpression;
            Param param = new Param(member.MemberType, member.Name);
            if (info.MemberTypeReference != null)
                param.MemberTypeReference = info.MemberTypeReference;
            info.Param = param;
            return info;
        }

        /// <summary>
        /// A null list gives an empty result; null members are skipped and order is kept.
        /// </summary>
        private IEnumerable<ParamInfo> GetParamInfosFromFields(ArrayList fields)
        {
            List<ParamInfo> infos = new List<ParamInfo>();
            if (fields == null)
                return infos;

            for (int i = 0; i < fields.Count; i++)
            {
                ParamInfo info = GetParamInfoFromField(fields[i] as Member);
                if (info != null)
                    infos.Add(info);
            }

            return infos;
        }

        /// <summary>
        /// Adds field = parameter assignments to the body in field order.
        /// </summary>
        private void AddFieldsIntialization(Method method, ArrayList fields)
        {
            if (fields == null || method == null)
                return;

            ArrayList assignments = FieldsToAssignments(fields);
            AddCodeStatements(method, assignments);
        }

        /// <summary>
        /// Adds default-value assignments; withoutMarker suppresses the marker on the first one.
        /// </summary>
        private void AddFieldsDefaultIntialization(Method method, ArrayList fields, bool withoutMarker)
        {
            if (fields == null || method == null)
                return;

            ArrayList assignments = FieldsToDefaultAssignments(fields, withoutMarker);
            AddCodeStatements(method, assignments);
        }

        /// <summary>
        /// Appends the two parameters a serialization constructor takes, named info and context;
        /// GetInfoRightSideExpression refers to info by that name.
        /// </summary>
        private void AddSerializationParameters(Method method)
        {
            if (method == null)
                return;

            Param info = _Builder.BuildInParam("SerializationInfo", "info");
            Param context = _Builder.BuildInParam("StreamingContext", "context");

            method.Parameters.Add(info);
            method.Parameters.Add(context);
        }

        private void AddInfoStatementsFromFields(Method method, ArrayList fields)
        {
            if (fields == null || method == null)
                return;

            ArrayList assignments = FieldsToInfoAssignments(fields);
            AddCodeStatements(method, assignments);
        }

        /// <summary>
        /// Adds each LanguageElement entry as a child node in list order and skips anything else; a
        /// null or empty list does nothing.
        /// </summary>
        private void AddCodeStatements(Method method, ArrayList codeStatements)
        {
            if (method == null || codeStatements == null || codeStatements.Count == 0)
                return;

            for (int i = 0; i < codeStatements.Count; i++)
            {
                LanguageElement element = codeStatements[i] as LanguageElement;
                if (element != null)
                    method.AddNode(element);
            }
        }

        /// <summary>
        /// Callers invoke this last, so the bare InitializeComponent() call follows all
        /// assignments. Nothing is added when no such method was found.
        /// </summary>
        private void AddInitializeComponentCall(Method method)
        {
            if (_InitializeComponentMethod == null) 
                return;

            MethodCall call = new MethodCall();
            call.Qualifier = new MethodReferenceExpression(_InitializeComponentMethod.Name);
            method.AddNode(call);
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Creates a public constructor named after the active type, static when the type is
        /// static. Every generated constructor starts from this.
        /// </summary>
        private Method GetCodeConstructor()
        {

            string typeName = _ActiveTypeDeclaration.Name;

            Method method = _Builder.BuildConstructor(typeName);
            method.IsStatic = _ActiveTypeDeclaration.IsStatic;
            method.Visibility = MemberVisibility.Public;

            return method;
        }

        private Method GetDefaultConstructor()
        {
            return GetCodeConstructor();
        }

        /// <summary>
        /// Orders visibilities from least to most accessible for comparison: static-private forms
        /// 0, Private 1, Assembly and Internal 2, Protected 3, ProtectedAndAssembly 4, Public 5,
        /// ProtectedOrAssembly 6. Unspecified and unlisted values give -1.
        /// </summary>
        private int GetVisibilityWeight(MemberVisibility visibility)
        {
            switch (visibility)
            {
                case MemberVisibility.Unspecified:              // 0
                    return -1;

                case MemberVisibility.StaticPrivate:            // 1
                case MemberVisibility.StaticAssembly:           // 2
                    return 0;

                case MemberVisibility.Private:                  // 3
                    return 1;

                case MemberVisibility.Assembly:                 // 5
                case MemberVisibility.Internal:
                    return 2;

                case MemberVisibility.Protected:                // 4
                    return 3;

                case MemberVisibility.ProtectedAndAssembly:     // 6
                    return 4;

                case MemberVisibility.Public:                   // 7
                    return 5;

                case MemberVisibility.ProtectedOrAssembly:      // 8
                    return 6;                

            }
            return -1;
        }

        /// <summary>
        /// Three-way comparison of the weights. For example, Private against Public gives -1 and
        /// Public against Protected gives 1.
        /// </summary>
        private int CompareVisibilities(MemberVisibility first, MemberVisibility second)
        {
            int firstWeight = GetVisibilityWeight(first);
            int secondWeight = GetVisibilityWeight(second);

            if (firstWeight == secondWeight)
                return 0;

            if (firstWeight < secondWeight)
                return -1;

            return 1;
        }

        /// <summary>
        /// Lowers Public to the least visible resolved field type, skipping type parameters whose
        /// resolved parent is a GenericModifier, so the constructor is not more visible than its
        /// parameter types. If the enclosing type then ranks at or below that result, Public is
        /// returned. Example: a public class with a field of a private nested type gives Private,
        /// while an internal class with an internal field type gives Public. Without a resolve
        /// point or fields, the result is Public.
        /// </summary>
        private MemberVisibility GetMaxVisibilityFromFields(ArrayList fields)
        {
            MemberVisibility maxVisibility = MemberVisibility.Public;
            if (_ResolvePoint == null || fields == null || fields.Count == 0)
                return maxVisibility;

            int fieldsCount = fields.Count;
            for (int i = 0; i < fieldsCount; i++)
            {
                Member member = fields[i] as Member;
                if (member != null && member.MemberTypeReference != null)
                {
                    TypeReferenceExpression typeReference = member.MemberTypeReference;
                    SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                    SourceTreeResolver resolver = new SourceTreeResolver(options);
                    ITypeElement typeElement = resolver.ResolveType(_ResolvePoint, typeReference.Name) as ITypeElement;
                    if (typeElement != null && !(typeElement.Parent is GenericModifier) &&
                        CompareVisibilities(typeElement.Visibility, maxVisibility) < 0)
                        maxVisibility = typeElement.Visibility;
                }
            }

            if (CompareVisibilities(_TypeVisibility, maxVisibility) <= 0)
                return MemberVisibility.Public;
            
            return maxVisibility;
        }

        /// <summary>
        /// Picks the base class's instance constructor with the fewest parameters. Base
        /// constructors with 2, 0 and 3 parameters give the parameterless one, which GetConstructor
        /// treats as if there were none. Returns null when there is no class base or it declares no
        /// instance constructors. Among ties, whichever List.Sort leaves first wins; that sort is
        /// not stable.
        /// </summary>
        private IMethodElement FindBaseConstructor()
        {
            ITypeElement baseType = GetBaseClassType(_TypeElement);
            if (baseType == null)
                return null;

            IMemberElementCollection baseMembers = baseType.Members;

            List<IElement> baseConstructors = baseMembers.GetEnumerable()
                .Where(symbol =>
                {
                    IMethodElement method = symbol as IMethodElement;
                    return method != null && method.IsConstructor && !method.IsStatic;
                })
                .ToList<IElement>();

            // Non-method entries would sort first, though the Where filter above has already
            // removed them.
            baseConstructors.Sort((first, second) =>
            {
                IMethodElement firstMethod = first as IMethodElement;
                IMethodElement secondMethod = second as IMethodElement;

                if (firstMethod == null && secondMethod == null)
                    return 0;
                if (firstMethod == null)
                    return -1;
                if (secondMethod == null)
                    return 1;

                int firstParNum = firstMethod.Parameters.Count;
                int secondParNum = secondMethod.Parameters.Count;

                return firstParNum.CompareTo(secondParNum);
            });

            IMethodElement constructor = (IMethodElement)baseConstructors.FirstOrDefault();
            return constructor;
        }

        private bool IsDefaultConstructor(IMethodElement constructor)
        {
            if (constructor == null)
                return false;

            return constructor.Parameters.Count == 0;
        }

        /// <summary>
        /// A base(...) call is generated only when the cheapest base constructor needs arguments.
        /// </summary>
        private Method GetConstructor()
        {
            IMethodElement baseConstructor = FindBaseConstructor();
            if (baseConstructor == null || IsDefaultConstructor(baseConstructor))
                return GetSimpleInstanceConstructorDeclaration();

            return GetBasedInstanceConstructorDeclaration(baseConstructor);
        }

        private Method GetSimpleInstanceConstructorDeclaration()
        {
            Method constructor = GetCodeConstructor();

            // With neither checked nor unchecked fields, the empty body gets the FinalTarget
            // snippet.
            if (_CheckedFields == null || _CheckedFields.Count == 0)
            {
                if (_UncheckedFields == null || _UncheckedFields.Count == 0)
                    AddFinalTarget(constructor);
            }

            // A struct with no chosen fields gets a static constructor only, and nothing else is
            // added.
            if (_ActiveTypeDeclaration is Struct && _CheckedFields.Count == 0)
            {
                constructor.IsStatic = true;
                return constructor;
            }

            // Static types get no parameters; checked fields get their type's default value.
            // Unchecked fields do too when the option is on, carrying the marker only if no
            // checked field took it.
            if (_ActiveTypeDeclaration.IsStatic)
            {
                AddFieldsDefaultIntialization(constructor, _CheckedFields, false);
                if (_InitializeUnselected)
                {
                    AddFieldsDefaultIntialization(constructor, _UncheckedFields, _CheckedFields.Count > 0);
                }
                    

            }
            else
            {
                // Instance constructors are built in this order: visibility, one parameter per
                // checked field, assignments, default values for unchecked fields, then the
                // InitializeComponent call.
                constructor.Visibility = GetMaxVisibilityFromFields(_CheckedFields);

                AddParametersFromFields(constructor, _CheckedFields);

                AddFieldsIntialization(constructor, _CheckedFields);

                if (_InitializeUnselected)
                {
                    AddFieldsDefaultIntialization(constructor, _UncheckedFields, _CheckedFields.Count > 0);
                }

                AddInitializeComponentCall(constructor);
            }

            return constructor;
        }

        /// <summary>
        /// Same shape as the simple path plus a base(...) initializer. The base constructor's
        /// parameters come first, then the field parameters, renamed where names clash.
        /// </summary>
        private Method GetBasedInstanceConstructorDeclaration(IMethodElement baseConstructor)
        {
            Method constructor = GetCodeConstructor();

            if (_ActiveTypeDeclaration is Struct && _CheckedFields.Count == 0)
            {
                constructor.IsStatic = true;
                return constructor;
            }

            if (_ActiveTypeDeclaration.IsStatic)
            {
                // The FinalTarget check applies here only to static types.
                if (_CheckedFields == null || _CheckedFields.Count == 0)
                {
                    if (_UncheckedFields == null || _UncheckedFields.Count == 0)
                        AddFinalTarget(constructor);
                }

                AddFieldsDefaultIntialization(constructor, _CheckedFields, false);
                if (_InitializeUnselected)
                {
                    AddFieldsDefaultIntialization(constructor, _UncheckedFields, _CheckedFields.Count > 0);
                }
            }
            else
            {
                constructor.Visibility = GetMaxVisibilityFromFields(_CheckedFields);

                // Base parameters are rebuilt from the symbol: type name, name, and any default
                // value as text.
                IEnumerable<Param> baseParameters = GetParametersFromParametersSymbols(baseConstructor.Parameters);
                IEnumerable<ParamInfo> paramInfoFromBaseParameters = GetParamInfosFromBaseParameters(baseParameters);
                IEnumerable<ParamInfo> paramInfoFromFields = GetParamInfosFromFields(_CheckedFields);
                
                IEnumerable<ParamInfo> allParametersList = paramInfoFromBaseParameters
                    .Concat<ParamInfo>(paramInfoFromFields)
                    .ToList();

                // Renaming runs before linking, because conflicts are found on raw field names and
                // ApplyLinks then replaces those names.
                RenameBaseConstructorParameters(allParametersList, paramInfoFromBaseParameters,
                    paramInfoFromFields);

                // Optional base parameters move after all mandatory ones so that the parameter
                // list stays legal.
                allParametersList = MoveOptionalParametersToEnd(allParametersList);
                LinkParamNames(allParametersList);

                IEnumerable<Param> parameterSyntaxList = GetParameterListSyntax(allParametersList);
                // Arguments use the possibly renamed base parameter names, so base(...) passes the
                // new constructor's own parameters through. The initializer must exist before the
                // parameters are added.
                var baseConstructorArguments = GetArguments(paramInfoFromBaseParameters);
                ConstructorInitializer constructorInitializer = _Builder.BuildConstructorInitializer(null, baseConstructorArguments);
                _Builder.AddConstructorInitializer(constructor, constructorInitializer);

                AddParameters(constructor, parameterSyntaxList);

                AddFieldsIntialization(constructor, _CheckedFields);

                if (_InitializeUnselected)
                {
                    AddFieldsDefaultIntialization(constructor, _UncheckedFields, _CheckedFields.Count > 0);
                }

                AddInitializeComponentCall(constructor);
            }

            return constructor;
        }

        private void LinkParamNames(IEnumerable<ParamInfo> parameterSyntaxInfos)
        {
            foreach (ParamInfo info in parameterSyntaxInfos)
            {
                info.ApplyLinks();
            }
        }

        /// <summary>
        /// Stable split that keeps relative order within each group: [a = 1, b, c = 2, d] becomes
        /// [b, d, a = 1, c = 2].
        /// </summary>
        private IEnumerable<ParamInfo> MoveOptionalParametersToEnd(IEnumerable<ParamInfo> parametersList)
        {
            List<ParamInfo> mandatoryParameters = parametersList.Where(p => p.Param.DefaultValue == null).ToList();
            List<ParamInfo> optionalParameters = parametersList.Where(p => p.Param.DefaultValue != null).ToList();

            return mandatoryParameters.Concat(optionalParameters);
        }

        /// <summary>
        /// Collects the Param node of each info in order, after renames and links have been
        /// applied.
        /// </summary>
        private IEnumerable<Param> GetParameterListSyntax(IEnumerable<ParamInfo> parameterSyntaxInfos)
        {
            List<Param> parameterList = new List<Param>();
            foreach (ParamInfo info in parameterSyntaxInfos)
            {
                parameterList.Add(info.Param);
            }
            return parameterList;
        }

        /// <summary>
        /// Resolves clashes between base parameter names and field names. A clashing base parameter
        /// name becomes name + "Base", and if that still clashes with any parameter, numeric
        /// suffixes are tried. Field parameters are never renamed.
        /// </summary>
        private void RenameBaseConstructorParameters(IEnumerable<ParamInfo> allParametersList,
            IEnumerable<ParamInfo> baseConstructorParameters, IEnumerable<ParamInfo> parametersFromFields)
        {
            List<ParamInfo> conflictedNamesList = new List<ParamInfo>();

            foreach (ParamInfo paramInfo in baseConstructorParameters)
            {
                if (HasNameConflict(paramInfo, parametersFromFields))
                {
                    // Example: base parameter "name" with a field "name" becomes "nameBase", and
                    // the rename is written into the Param. OriginalName then becomes "nameBase",
                    // so any suffix builds on it.
                    paramInfo.ParameterName = paramInfo.OriginalName + "Base";
                    
                    paramInfo.ApplyNameChange();
                    paramInfo.OriginalName = paramInfo.ParameterName;
                    conflictedNamesList.Add(paramInfo);
                }
            }

            // A renamed name may still clash with another entry in the full list; suffixes 1, 2, …
            // are tried until it does not, giving for example "nameBase1".
            foreach (ParamInfo syntaxInfo in conflictedNamesList)
            {
                RenameParameterSyntaxInfoIfNeeded(syntaxInfo, allParametersList);
            }

            // Writes numeric-suffix renames into each Param. Entries that were not renamed are
            // untouched, because their OriginalName still equals ParameterName.
            foreach (ParamInfo paramInfo in baseConstructorParameters)
            {
                paramInfo.ApplyNameChange();
            }
        }

        /// <summary>
        /// A conflict means another entry, compared by reference, has the same ParameterName,
        /// compared case-sensitively.
        /// </summary>
        private bool HasNameConflict(ParamInfo syntaxInfo, IEnumerable<ParamInfo> allParametersList)
        {
            foreach (ParamInfo parameterInList in allParametersList)
            {
                if (syntaxInfo != parameterInList && syntaxInfo.ParameterName == parameterInList.ParameterName)
                    return true;
            }

            return false;
        }

        private void RenameParameterSyntaxInfo(ParamInfo syntaxInfo, string suffix)
        {
            syntaxInfo.ParameterName = syntaxInfo.OriginalName + suffix;
        }

        /// <summary>
        /// Each try rebuilds the name from OriginalName, so suffixes replace rather than
        /// accumulate: nameBase1, then nameBase2, never nameBase12.
        /// </summary>
        private void RenameParameterSyntaxInfoIfNeeded(ParamInfo syntaxInfo, IEnumerable<ParamInfo> checkList)
        {
            int counter = 1;
            while (HasNameConflict(syntaxInfo, checkList))
            {
                RenameParameterSyntaxInfo(syntaxInfo, counter.ToString());
                counter++;
            }
        }

        /// <summary>
        /// Base parameters have Link false, so they keep their declared names unless renamed.
        /// </summary>
        private IEnumerable<ParamInfo> GetParamInfosFromBaseParameters(IEnumerable<Param> parameters)
        {
            List<ParamInfo> infos = new List<ParamInfo>();

            foreach (Param param in parameters)
            {
                ParamInfo info = new ParamInfo();
                info.OriginalName = param.Name;
                info.ParameterName = param.Name;
                info.Type = param.MemberType;
                info.MemberTypeReference = param.MemberTypeReference;
                info.Param = param;
                info.Link = false;
                infos.Add(info);
            }

            return infos;
        }

        /// <summary>
        /// Creates one plain reference per base parameter, in base-constructor order, for the
        /// base(...) argument list.
        /// </summary>
        private ExpressionCollection GetArguments(IEnumerable<ParamInfo> baseConstructorParameters)
        {
            ExpressionCollection arguments = new ExpressionCollection();

            foreach (ParamInfo info in baseConstructorParameters)
            {
                ElementReferenceExpression reference = _Builder.BuildElementReference(info.ParameterName);
                arguments.Add(reference);
            }

            return arguments;
        }

        /// <summary>
        /// Only optional parameters with a non-null default keep that default, rendered with
        /// ToString; no type reference node is set on the new Param.
        /// </summary>
        private IEnumerable<Param> GetParametersFromParametersSymbols(IParameterElementCollection parameters)
        {
            List<Param> paramCollection = new List<Param>();

            foreach (IParameterElement pe in parameters)
            {
                string type = pe.Type.Name;
                string name = pe.Name;

                Param param = new Param(type, name);

                if (pe.IsOptional && pe.DefaultValue != null)
                    param.DefaultValue = pe.DefaultValue.ToString();

                paramCollection.Add(param);
            }
            return paramCollection;
        }

        /// <summary>
        /// Adds the FinalTarget snippet followed by a line terminator as a body node.
        /// </summary>
        private void AddFinalTarget(Method lConstructor)
        {
            if (lConstructor == null)
                return;

            lConstructor.AddNode(new SnippetCodeElement(FinalTarget + STR_LineTerminator));
        }

        /// <summary>
        /// Builds a protected constructor, private for structs, with info and context parameters.
        /// It reads every field of _Fields that lacks NonSerialized, not only the checked ones, and
        /// then calls InitializeComponent.
        /// </summary>
        private Method GetSerializibleConstructor()
        {           

            Method constructor = GetCodeConstructor();
            MakeProtected(constructor);

            if (_ActiveTypeDeclaration is Struct)
                MakePrivate(constructor);

            ArrayList serializableFields = FilterSerializableFields(_Fields);

            AddSerializationParameters(constructor);
            AddInfoStatementsFromFields(constructor, serializableFields);

            AddInitializeComponentCall(constructor);

            return constructor;
        }
        #endregion
        #region Xml Comment

        /// <summary>
        /// Creates a summary element holding the given text unchanged.
        /// </summary>
        private XmlElement CreateSummaryElement(string description)
        {
            XmlText text = new XmlText();
            XmlElement element = new XmlElement("summary");

            text.Text = description;
            element.AddNode(text);

            return element;
        }

        /// <summary>
        /// Creates a param element that carries only the name attribute and no text.
        /// </summary>
        private XmlElement CreateParamElement(string name)
        {
            XmlElement element = new XmlElement("param");
            XmlAttribute attribute = new XmlAttribute("name");
            attribute.Value = name;
            element.AddDetailNode(attribute);

            return element;
        }

        /// <summary>
        /// Puts the summary between line terminators, then one param element per field. Each name
        /// is the linked parameter name without outer brackets. Base-constructor parameters get no
        /// param element.
        /// </summary>
        private XmlDocComment CreateXmlComment(ArrayList fields)
        {
            XmlDocComment xmlComment = new XmlDocComment();

            string summaryText = STR_LineTerminator + _DefaultSummaryText + STR_LineTerminator;
            XmlElement summary = CreateSummaryElement(summaryText);
            xmlComment.AddNode(summary);

            if (fields == null)
                return xmlComment;

            for (int i = 0; i < fields.Count; i++)
            {
                IMemberElement field = fields[i] as IMemberElement;
                if (field != null)
                {
                    string paramName = GetLinkedParamName(field.Name, true);
                    XmlElement paramX = CreateParamElement(paramName);
                    xmlComment.AddNode(paramX);
                }
            }

            return xmlComment;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Walks the type's source tree and returns the first visibility specifier whose name is
        /// "public" in any case, or null.
        /// </summary>
        private MemberVisibilitySpecifier GetPublicMemberVisibilitySpecifier()
        {
            if (_ActiveTypeDeclaration == null)
                return null;

            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(_ActiveTypeDeclaration);
            while (enumerator.MoveNext())
            {
                MemberVisibilitySpecifier specifier = enumerator.Current as MemberVisibilitySpecifier;
                if (specifier != null && specifier.Name.ToLower() == "public") // lame way for make public visibility specifier search
                {
                    return specifier;
                }
            }
            return null;
        }

        /// <summary>
        /// For C++, properties go right after the public specifier, or at the end of the class
        /// body's code range when there is none.
        /// </summary>
        private SourcePoint GetCPPPropertiesSourcePoint()
        {
            if (_ActiveTypeDeclaration == null)
                return SourcePoint.Empty;

            MemberVisibilitySpecifier publicSpecifier = GetPublicMemberVisibilitySpecifier();
            if (publicSpecifier != null)
            {
                return publicSpecifier.Range.End;
            }
            return _ActiveTypeDeclaration.BlockCodeRange.End;
        }

        /// <summary>
        /// Returns the start of the first public property so that new properties land before it.
        /// When no property is public, it returns the end of the last property; with no properties,
        /// it returns Empty.
        /// </summary>
        private SourcePoint GetPositionInProperties()
        {
            if (_ActiveTypeDeclaration == null)
                return SourcePoint.Empty;

            Property lastProperty = null;
            for (int i = 0; i < _ActiveTypeDeclaration.NodeCount; i++)
            {
                Property property = _ActiveTypeDeclaration.Nodes[i] as Property;
                if (property != null)
                {
                    if (property.Visibility == MemberVisibility.Public)
                    {
                        return property.Range.Start;
                    }
                    lastProperty = property;
                }
            }
            if (lastProperty != null)
                return lastProperty.Range.End;

            return SourcePoint.Empty;
        }

        /// <summary>
        /// Defaults to the start of the closing brace. Outside C++, a position found among existing
        /// properties replaces it, and the caret position replaces that when it lies later.
        /// _FormatClass records whether the result is still the closing brace, which makes
        /// FormatRange reformat the whole class.
        /// </summary>
        private SourcePoint GetPropertiesInsertionPoint()
        {
            if (_ActiveTypeDeclaration == null)
                return SourcePoint.Empty;

            SourcePoint result = _ActiveTypeDeclaration.BlockEnd.Start;

            if (CodeRush.Language.IsCPlusPlus)
            {
                result = GetCPPPropertiesSourcePoint();
            }
            else
            {
                SourcePoint pipPosition = GetPositionInProperties();
                if (!pipPosition.IsEmpty)
                    result = pipPosition;

                SourcePoint cPosition = _ActiveView.Caret.SourcePoint;

                if (!cPosition.IsEmpty && result < cPosition)
                    result = cPosition;
            }

            _FormatClass = (result == _ActiveTypeDeclaration.BlockEnd.Start);

            return result;

        }
        #endregion

        /// <summary>
        /// Returns the caret to the position captured at invocation; does nothing when no position
        /// was captured or there is no view.
        /// </summary>
        private void RestoreCaretPos()
        {
            if (_Caret.IsEmpty || _ActiveView == null)
                return;

            _ActiveView.Caret.MoveTo(_Caret);
        }

        private bool IsEmptyLine(int line)
        {
            return _ActiveView.TextDocument.GetText(line).Trim() == String.Empty;
        }
        #region Expansions

        /// <summary>
        /// Renders the public parameterless constructor and adds a trailing line terminator when
        /// the host says the caret position needs one.
        /// </summary>
        private string GetDefaultConstructorExpansion()
        {
            Method constructor = GetDefaultConstructor();

            string expansion = GetConstructorExpansion(constructor);

            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
                expansion += STR_LineTerminator;

            return expansion;
        }

        /// <summary>
        /// Always renders a new serialization constructor; the caller decides whether it is wanted.
        /// </summary>
        private string GetSerializibleConstructorExpansion()
        {
            Method serializationConstructor = GetSerializibleConstructor();

            return GetConstructorExpansion(serializationConstructor);            
        }

        /// <summary>
        /// Generates source for the node in the active language and trims surrounding whitespace,
        /// so callers control the separators.
        /// </summary>
        private string GetConstructorExpansion(Method constructor)
        {
            if (constructor == null)
                return string.Empty;

            return CodeRush.Language.GenerateElement(constructor).Trim();
        }

        private string GetPropertyExpansion(Property property)
        {
            if (property == null)
                return string.Empty;

            return CodeRush.Language.GenerateElement(property).Trim();
        }

        /// <summary>
        /// Renders properties for the checked fields in field order, dropping empty renderings; the
        /// result is empty when no field qualifies.
        /// </summary>
        private StringCollection GetPropertiesExpansions(ArrayList fields)
        {
            StringCollection properties = new StringCollection();
            
            ArrayList propertiesFromFields = FieldsToProperties(fields);

            if (propertiesFromFields == null || propertiesFromFields.Count == 0)
                return properties;

            for (int i = 0; i < propertiesFromFields.Count; i++)
            {
                Property property = propertiesFromFields[i] as Property;
                if (property != null)
                {
                    string propertyExpansion = GetPropertyExpansion(property);
                    if (propertyExpansion != null && propertyExpansion.Length > 0)
                        properties.Add(propertyExpansion);
                }
            }
            return properties;
        }

        private string GetXmlCommentExpansion(ArrayList fields)
        {
            XmlDocComment xmlComment = CreateXmlComment(fields);

            if (xmlComment == null)
                return string.Empty;

            return CodeRush.Language.GenerateXmlCode(xmlComment);
        }
        #endregion
        #region Enexpansion        

        /// <summary>
        /// Uses the host's helper to look for an existing constructor with the serialization
        /// signature; a null type or constructor list gives false.
        /// </summary>
        private bool HasSerializationContructor(ITypeElement type)
        {
            if (type == null)
                return false;

            IElementCollection constructors = SourceModelUtils.GetConstructors(type, false);
            if (constructors == null)
                return false;

            foreach (IElement constructor in constructors)
            {
                if (SourceModelUtils.IsSerializationConstructor(constructor as IMethodElement))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// wasAdded reports that the type is serializable even when an existing serialization
        /// constructor means no text is added. The caller then still declares
        /// System.Runtime.Serialization.
        /// </summary>
        private void AddSerializableConstructorExpansion(StringCollection collection, out bool wasAdded)
        {
            wasAdded = false;

            if (!_UseSerialization || _ActiveTypeDeclaration == null)
                return;

            if ((HasAttribute(_TypeAttributes, "Serializable")) ||
                (Implements(_ActiveTypeDeclaration as Class, "ISerializable")))
            {
                wasAdded = true;

                if (!_HasSerializationConstructor)
                    collection.Add(GetSerializibleConstructorExpansion());

                if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
                    collection.Add(STR_LineTerminator);
            }

        }

        /// <summary>
        /// Adds the XML comment and smart constructor text, then marks the insertion for range
        /// formatting.
        /// </summary>
        private void AddSmartConstructorExpansion(StringCollection collection)
        {
            Method method = GetConstructor();
            string constructorExpansion = GetConstructorExpansion(method);

            // With no checked fields the constructor has no parameters, so the cursor-and-field
            // command text goes right after the first "(". A "(" at position 0 is not used.
            if (_CheckedFields == null || _CheckedFields.Count == 0)
            {
                int openPos = constructorExpansion.IndexOf("(");
                if (openPos > 0)
                    constructorExpansion = constructorExpansion.Insert(openPos + 1, CursorWithField);
            }


            string xmlCommentExpansion = string.Empty;
            // Static types get no XML comment; other types get one only when the option is on.
            if (_GenerateXmlComments && !_ActiveTypeDeclaration.IsStatic)
                xmlCommentExpansion = GetXmlCommentExpansion(_CheckedFields);

            if (!string.IsNullOrEmpty(xmlCommentExpansion))
                xmlCommentExpansion = CodeRush.StrUtil.AddLineTerminatorIfNecessery(xmlCommentExpansion);

            string contructorCode = xmlCommentExpansion + constructorExpansion;
            
            // Adds a separator only if the previous piece, such as the serialization constructor,
            // did not end with one.
            if (collection.Count > 0 && collection[collection.Count - 1] != STR_LineTerminator)
                collection.Add(STR_LineTerminator);

            collection.Add(contructorCode);

            if (CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, _Caret))
                collection.Add(STR_LineTerminator);

            _FormatActiveRange = true;
        }

        /// <summary>
        /// Properties belong elsewhere in the class. The insertion point is stored under the name
        /// "properties", and the GotoInsertionPoint command text is appended to move the rest of
        /// the expansion there. Properties are separated by line terminators, with one after the
        /// last only when the host says the insertion point needs it.
        /// </summary>
        private void AddPropertiesExpansion(StringCollection collection)
        {
            if (!_GenerateProperties || _ActiveTypeDeclaration == null || collection == null)
                return;

            SourcePoint propertiesInsertionPoint = GetPropertiesInsertionPoint();

            StringCollection propertiesExpansions = GetPropertiesExpansions(_CheckedFields);

            if (propertiesInsertionPoint.IsEmpty || propertiesExpansions == null || propertiesExpansions.Count == 0)
                return;

            _ActiveDocument.StoreInsertionPoint("properties", propertiesInsertionPoint, DevExpress.CodeRush.Core.InsertionPointOptions.MultipleExpansion);
            collection.Add(GotoInsertionPoint);
            collection.Add(STR_LineTerminator);

            int count = propertiesExpansions.Count;
            for (int i = 0; i < count; i++)
            {                
                string expansion = propertiesExpansions[i];
                collection.Add(expansion);
                if (i < count - 1 || CodeRush.StrUtil.IsEndLineTerminatorNeeded(_ActiveDocument, propertiesInsertionPoint))
                    collection.Add(STR_LineTerminator);
            }
        }

        /// <summary>
        /// Static types and structs without chosen fields get only the constructor, which is then
        /// static. Other types get, in order, the optional serialization constructor, the smart
        /// constructor and the optional properties. namespaceReferences is set on every path,
        /// possibly to an empty array.
        /// </summary>
        private StringCollection GetConstructorExpansions(out string[] namespaceReferences)
        {
            ArrayList namespaceReferencesArray = new ArrayList();
            StringCollection expansions = new StringCollection();
            if (_ActiveTypeDeclaration.IsStatic || (_ActiveTypeDeclaration is Struct && _CheckedFields.Count == 0))
            {
                AddSmartConstructorExpansion(expansions);
            }
            else
            {
                bool serializable;
                AddSerializableConstructorExpansion(expansions, out serializable);
                if (serializable)
                    namespaceReferencesArray.Add("System.Runtime.Serialization");

                AddSmartConstructorExpansion(expansions);
                AddPropertiesExpansion(expansions);
            }

            namespaceReferences = (string[])namespaceReferencesArray.ToArray(typeof(string));

            return expansions;
        }
        
        /// <summary>
        /// Prefers the project symbol found by the declaration's full name. It falls back to the
        /// declaration itself when there is no project or no match.
        /// </summary>
        private ITypeElement GetActiveTypeElement(TypeDeclaration type)
        {
            if (type == null)
                return null;

            IProjectElement projectElement = type.Project;
            if (projectElement == null)
                return type;

            ITypeElement activeTypeElement = projectElement.FindElementByFullName(type.FullName) as ITypeElement;
            if (activeTypeElement != null)
                return activeTypeElement;

            return type;
        }

        /// <summary>
        /// Identifies the same declaration across parses by name range and by file name ignoring
        /// case; a missing file node counts as different.
        /// </summary>
        private bool NodesAreEqual(LanguageElement first, LanguageElement second)
        {
            if (first == null || second == null)
                return false;

            if (first.NameRange != second.NameRange)
                return false;

            if (first.FileNode == null || second.FileNode == null 
                || string.Compare(first.FileNode.Name, second.FileNode.Name, true) != 0)
                return false;

            return true;
        }     

        /// <summary>
        /// Considers only the first base type, and only if it is a class. Otherwise it returns
        /// null, which means no base fields and no base(...) call.
        /// </summary>
        private ITypeElement GetBaseClassType(ITypeElement type)
        {
            if (type == null)
                return null;

            ITypeElement[] baseTypes = CodeRush.Source.GetBaseTypes(type);

            if (baseTypes == null || baseTypes.Length == 0)
                return null;

            ITypeElement baseType = baseTypes[0];
            if (!(baseType is IClassElement))
                return null;

            return baseType;
        }

        /// <summary>
        /// Returns the base class's declarations as language elements, or null when
        /// GetBaseClassType finds no class.
        /// </summary>
        private LanguageElementCollection GetBaseTypes(ITypeElement type)
        {
            ITypeElement baseType = GetBaseClassType(type);

            if (baseType == null)
                return null;

            return LanguageElementRestorer.ConvertToLanguageElements(baseType);
        }


        private bool InitializeTypes()
        {
            TypeDeclaration activeTypeDeclaration = CodeRush.Source.ActiveClassInterfaceStructOrModule;
            if (activeTypeDeclaration == null)
            {
                Log.SendMsg("Can't get active type!");
                return false;
            }

            if (activeTypeDeclaration.Attributes != null)
                _TypeAttributes = activeTypeDeclaration.Attributes.DeepClone();

            _TypeElement = GetActiveTypeElement(activeTypeDeclaration);
            // Symbol-level facts are computed before the declarations are cloned, since they come
            // from _TypeElement rather than from the parse tree.
            _HasSerializationConstructor = HasSerializationContructor(_TypeElement);
            _TypeDeclarations = LanguageElementRestorer.ConvertToLanguageElements(_TypeElement);
            _BaseTypes = GetBaseTypes(_TypeElement);

            _TypeVisibility = MemberVisibility.Public;
            if (_TypeElement != null)
                _TypeVisibility = _TypeElement.Visibility;


            // Fewer than two declarations means the type is not split, so only a clone of the
            // active declaration is used.
            if (_TypeDeclarations == null || _TypeDeclarations.Count < 2)
            {
                _TypeDeclarations = new LanguageElementCollection();
                _ActiveTypeDeclaration = activeTypeDeclaration.Clone() as TypeDeclaration;
                _ActiveTypeDeclaration.SetParent(activeTypeDeclaration.Parent);
                _TypeDeclarations.Add(_ActiveTypeDeclaration);
            }
            else
            {
                // For a split type, every declaration is cloned in its original order. The one
                // matching the caret's declaration is replaced by a clone of that declaration and
                // becomes _ActiveTypeDeclaration. Each clone is given the original's parent
                // through SetParent.
                LanguageElementCollection sortedDeclarations = new LanguageElementCollection();

                for (int i = 0; i < _TypeDeclarations.Count; i++)
                {
                    if (NodesAreEqual(_TypeDeclarations[i], activeTypeDeclaration))
                    {
                        _ActiveTypeDeclaration = activeTypeDeclaration.Clone() as TypeDeclaration;
                        _ActiveTypeDeclaration.SetParent(activeTypeDeclaration.Parent);
                        sortedDeclarations.Add(_ActiveTypeDeclaration);

                    }
                    else
                    {
                        TypeDeclaration cursor = _TypeDeclarations[i].Clone() as TypeDeclaration;
                        cursor.SetParent(_TypeDeclarations[i].Parent);
                        sortedDeclarations.Add(cursor);
                    }

                }

                _TypeDeclarations.Clear();
                _TypeDeclarations = sortedDeclarations;
            }

            if (_ActiveTypeDeclaration == null)
                Log.SendMsg("_ActiveTypeDeclaration is null");

            // Fails when no declaration matched the active one, which aborts the command.
            return _ActiveTypeDeclaration != null;
        }

        /// <summary>
        /// The order matters: state is cleared, editor objects and the caret are captured, types
        /// are resolved, and InitializeComponent is found before fields are filtered by it.
        /// _CheckedFields starts as every candidate field.
        /// </summary>
        private bool InitializeVariables()
        {
            Log.IncreaseLevel("InitializeVariables");
            try
            {
                ClearFields();

                _Builder = CodeRush.Language.GetActiveElementBuilder();
                _ActiveView = CodeRush.Documents.ActiveTextView;
                _ActiveDocument = CodeRush.Documents.ActiveTextDocument;
                _Caret = _ActiveView.Caret.SourcePoint;

                if (!InitializeTypes())
                {
                    Log.SendMsg("InitializeTypes returned false");
                    return false;
                }

                _InitializeComponentMethod = GetInitializeComponentMethod(_TypeElement);
                _Fields = GetTypesFields(_TypeDeclarations, _BaseTypes);
                _Fields = FilterNotInitializedFields(_Fields);
                _CheckedFields = CopyFields(_Fields);
                _ClassProperties = GetClassProperties();

                Log.SendMsg("InitializeTypes returned true");
                return true;
            }
            finally
            {
                Log.DecreaseLevel();
            }
        }



        /// <summary>
        /// Used when the picker is accepted. It re-reads the active view and document, returns the
        /// caret to the saved position and records that position again, so the code is inserted
        /// where the command was invoked.
        /// </summary>
        private void RestoreVariables()
        {
            _ActiveView = CodeRush.Documents.ActiveTextView;
            _ActiveDocument = CodeRush.Documents.ActiveTextDocument;
            RestoreCaretPos();
            _Caret = _ActiveView.Caret.SourcePoint;
        }

        /// <summary>
        /// Resets per-invocation state. _FieldsDialog, _HasSerializationConstructor, the format
        /// flags and the option fields are left as they are.
        /// </summary>
        private void ClearFields()
        {
            _Builder = null;
            _ActiveView = null;
            _ActiveDocument = null;
            _ActiveTypeDeclaration = null;
            _TypeAttributes = null;
            _TypeDeclarations = null;
            _TypeElement = null;
            _BaseTypes = null;
            _InitializeComponentMethod = null;
            _Fields = null;
            _CheckedFields = null;
            _UncheckedFields = null;
            _ClassProperties = null;
        }

        /// <summary>
        /// Returns the Method at a point, or the Method that an XML doc comment at that point
        /// documents; null otherwise.
        /// </summary>
        private Method GetActiveMethod(SourcePoint point)
        {
            if (point.IsEmpty)
                return null;

            LanguageElement element = CodeRush.Source.GetNodeAt(point);
            if (element is Method)
                return element as Method;

            if (element is XmlDocComment)
                return ((element as XmlDocComment).TargetNode as Method);

            return null;
        }

        /// <summary>
        /// Returns the start of the first parameter, or the end of the opening parenthesis for a
        /// parameterless method; Empty if neither is known.
        /// </summary>
        private SourcePoint GetMethodCaretLocation(Method method)
        {
            if (method == null)
                return SourcePoint.Empty;

            if (method.ParameterCount > 0)
                return method.Parameters[0].Range.Start;

            SourceRange paramsRange = method.ParamOpenRange;
            if (!paramsRange.End.IsEmpty)
                return method.ParamOpenRange.End;

            return SourcePoint.Empty;
        }

        /// <summary>
        /// When the inserted text starts with a method or its XML comment, the caret moves into
        /// that method's parameter list; otherwise it goes to the start of the range.
        /// </summary>
        private void PlaceCaret(SourceRange range)
        {
            SourcePoint sp = range.Start;

            TextView lView = CodeRush.Documents.ActiveTextView;

            if (lView == null && sp.IsEmpty)
                return;

            Method method = GetActiveMethod(sp);
            if (method != null)
                sp = GetMethodCaretLocation(method);

            if (!sp.IsEmpty)
                lView.Caret.MoveTo(sp);
        }

        /// <summary>
        /// Reparses first so that the inserted code exists as nodes for caret placement and for the
        /// class lookup. It then formats either the whole class (_FormatClass) or only the inserted
        /// range (_FormatActiveRange).
        /// </summary>
        private void FormatRange(SourceRange range)
        {
            CodeRush.Source.ParseIfTextChanged(_ActiveDocument);
            LanguageElement activeClass = CodeRush.Source.ActiveClassInterfaceStructOrModule;

            PlaceCaret(range);

            if (_FormatClass)
            {
                if (activeClass != null)
                    _ActiveDocument.Format(activeClass.Range);
            }
            else if (_FormatActiveRange)
            {
                if (!range.IsEmpty)     
                 _ActiveDocument.Format(range);
            }
            
        }        
        #endregion

        #endregion
        #endregion
        #region Event handlers

        #region Texts
        #endregion

        #region Texts events
        /// <summary>
        /// Declares each namespace in turn; called after formatting, inside the compound action.
        /// </summary>
        private void AddNamespaceReferences(string[] references)
        {
            if (references == null || references.Length == 0)
                return;

            int count = references.Length;
            for (int i = 0; i < count; i++)
            {
                CodeRush.Source.DeclareNamespaceReference(references[i]);
            }
        }

        private void ApplySmartConstructor()
        {
            // Used while visibilities are resolved in GetMaxVisibilityFromFields and
            // FieldToProperty, and cleared in finally.
            _ResolvePoint = CodeRush.Source.Active;

            // All edits below form one compound action named "Smart Constructor", closed on every
            // path including the early return.
            ICompoundAction compAction = CodeRush.Documents.ActiveTextDocument.NewCompoundAction("Smart Constructor", true);
            try
            {
                string[] namespaceReferences;

                StringCollection expansions = GetConstructorExpansions(out namespaceReferences);
                if (expansions == null || expansions.Count == 0)
                    return;

                // The pieces are joined into one expansion, so every embedded text command is
                // processed by a single insertion.
                string expansion = CodeRush.StrUtil.JoinLines(expansions);

                SourceRange insertionRange = CodeRush.TextExpansions.Insert(expansion, false);
                
                FormatRange(insertionRange);

                AddNamespaceReferences(namespaceReferences);
            }
            finally
            {
                _ResolvePoint = null;
                compAction.Close();
            }
        }

        /// <summary>
        /// Both commands require a source service, editor focus, an active document and a type at
        /// the caret.
        /// </summary>
        private bool IsAvailable()
        {
            if (CodeRush.Source == null)
                return false;

            if (!CodeRush.Editor.HasFocus)
                return false;

            if (CodeRush.Documents.ActiveTextDocument == null)
                return false;

            if (CodeRush.Source.ActiveClassInterfaceStructOrModule == null)
                return false;

            return true;
        }

        #endregion
        #region Dialogs

        /// <summary>
        /// Takes the picker's lists as the selection and builds in the editor state that
        /// RestoreVariables re-establishes, then clears the run's state.
        /// </summary>
        private void _FieldsDialog_Accepted(object sender, CheckFieldsArgs ea)
        {
            Log.IncreaseLevel("FieldsDialog Accepted");
            try
            {
                RestoreVariables();

                _CheckedFields = ea.CheckedFields;
                _UncheckedFields = ea.UncheckedFields;

                ApplySmartConstructor();
                ClearFields();

            }
            finally
            {
                Log.DecreaseLevel();
            }
        }

        /// <summary>
        /// Drops the picker so that later template expansions do not show it again, then returns
        /// focus to the editor window and the caret to the saved position.
        /// </summary>
        private void _FieldsDialog_Closed(object sender, EventArgs e)
        {
            _FieldsDialog = null;
            CodeRush.Windows.Active.Activate();
            RestoreCaretPos();
        }
        #endregion

        private void txtSmartConstructor_Execute(ExecuteTextCommandEventArgs ea)
        {
            if (!IsAvailable())
                return;

            Log.IncreaseLevel("Smart Constructor");
            try
            {
                // Options are reloaded on each run.
                LoadOptions();

                if (!InitializeVariables())
                {
                    Log.SendMsg("InitializeVariables returned false");
                    ClearFields();
                    return;
                }

                Log.SendMsg("InitializeVariables returned true");

                try
                {
                    Log.SendMsg("Fields: {0}", _Fields.Count);
                    Log.SendMsg("NeverSelect: {0}", _NeverSelect);
                    Log.SendMsg("MaxFieldsCount: {0}", _MaxFieldsCount);
                    Log.SendMsg("SelectWhenGreater: {0}", _SelectWhenGrater);
                    // Builds at once when there are no fields, when NeverSelect is on, or when
                    // SelectWhenGrater is on and the count is within the threshold. With a
                    // threshold of 3, two fields build directly and four open the picker; with
                    // neither flag set, any non-empty list opens the picker.
                    if (_Fields.Count == 0 || _NeverSelect || (_SelectWhenGrater && _Fields.Count <= _MaxFieldsCount))
                    {
                        Log.SendMsg("Before ApplySmartConstructor");
                        ApplySmartConstructor();
                        ClearFields();
                    }
                    else
                    {
                        Log.SendMsg("Creating Fields Dialog");
                        // The picker is only created here; ehAfterTemplateExpand shows it once
                        // expansion finishes. State is kept for the Accepted handler, so
                        // ClearFields is not called on this path.
                        CreateFieldsDialog(_Fields);
                    }
                }
                finally
                {
                    // Feature usage is reported whether the code was built or the picker was
                    // created.
                    EventNexus.OnFeatureInvoked("Code Creation", "Smart Constructor");
                }
            }
            catch (Exception x)
            {
                // Exceptions are logged and not rethrown.
                Log.SendExceptionSync(x);
            }
            finally
            {
                Log.DecreaseLevel();
            }
        }

        private void txtSmartConstructor_AfterExpand(AfterTextExpansionEventArgs ea)
        {

        }        
                

        #endregion

        #region Events

        /// <summary>
        /// Runs for every template expansion and does nothing unless a picker is pending.
        /// </summary>
        private void ehAfterTemplateExpand(AfterTemplateExpandEventArgs ea)
        {
            // FieldPicker will be activated only after the templete expansion
            if (_FieldsDialog != null)            
                ShowFieldsDialog();            
        }

        /// <summary>
        /// Needs no options and no field selection, only the builder and active type from
        /// InitializeVariables. It clears state on every path after the availability check.
        /// </summary>
        private void txtDefaultConstructor_Execute(ExecuteTextCommandEventArgs ea)
        {
            if (!IsAvailable())
                return;

            try
            {
                if (!InitializeVariables())
                    return;

                CodeRush.TextExpansions.Insert(GetDefaultConstructorExpansion());
            }
            finally
            {
                ClearFields();
            }
        }

        #endregion

        /// <summary>
        /// Tracks one parameter through the based-constructor path. OriginalName is the base for
        /// renames, ParameterName is the current candidate, Param is the node the name is written
        /// to, and Link says whether the final name is wrapped in the Link command.
        /// </summary>
        private class ParamInfo
        {
            /// <summary>
            /// Writes ParameterName into the Param only when it differs from OriginalName.
            /// </summary>
            public void ApplyNameChange()
            {
                if (OriginalName == ParameterName)
                    return;

                Param.Name = ParameterName;
            }

            /// <summary>
            /// Field parameters (Link true) get their current name wrapped in the Link command;
            /// base parameters keep theirs.
            /// </summary>
            public void ApplyLinks()
            {
                if (Link)
                    Param.Name = SmartConstructorPlugIn.GetLinkedParamName(Param.Name);
            }

            public string ParameterName { get; set; }

            public string OriginalName { get; set; }

            public Param Param { get; set; }

            public string Type { get; set; }

            public TypeReferenceExpression MemberTypeReference { get; set; }

            public bool Link { get; set; }
        }

        #region Property constants

        /// <summary>
        /// Text command strings embedded in expansions, each produced by the host's formatter when
        /// read.
        /// </summary>
        private string Cursor { get { return CodeRush.TextCommands.Format("Cursor"); } }
        private string CursorWithField { get { return Cursor + CodeRush.TextCommands.Format("Field"); } }
        private string FinalTarget { get { return "«FinalTarget»"; } }
        private string Marker { get { return CodeRush.TextCommands.Format("Marker"); } }
        private string BlockAnchor { get { return CodeRush.TextCommands.Format("BlockAnchor"); } }
        private string BeginFormat { get { return CodeRush.TextCommands.Format("BeginFormat"); } }
        private string EndFormat { get { return CodeRush.TextCommands.Format("EndFormat"); } }
        /// <summary>
        /// Must use the same name, "properties", that AddPropertiesExpansion passes to
        /// StoreInsertionPoint.
        /// </summary>
        private string GotoInsertionPoint { get { return CodeRush.TextCommands.Format("GotoInsertionPoint", new string[] { "properties" }); } }

        #endregion

    }
}
