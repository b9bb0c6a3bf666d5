/*
 * Wraps one resolved XAML entity (a markup extension expression, an object creation, a reference
 * or a type declaration) together with its resolved type, any candidate constructors and the
 * declarations of the properties it can initialize. Entity holds the parsed node, and
 * ControlCreation and MarkupExpression are typed casts of it. The lookup methods branch on which
 * cast succeeds, then fall back to assignments inside the type's InitializeComponent method. The
 * Is* predicates match both the written entity name and the resolved type's full name, and the
 * Extract* helpers check them before reading a named initializer or, failing that, a positional
 * argument. A derived result for object creations resolves its type and property declarations
 * lazily through a SourceTreeResolver, and a small holder class collects an alias, a type name and
 * property names with their source ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser {
    public class XamlEntityResolvigResult {
        /// <summary>
        /// Markup-extension form; this is the only constructor that sets Constructors, so the other
        /// forms leave it null.
        /// </summary>
        public XamlEntityResolvigResult(IMarkupExtensionExpression expression, ITypeElement extension, IEnumerable<IMethodElement> constructors, IEnumerable<IElement> initializerDeclarations) {
            Entity = expression;
            EntityType = extension;
            Constructors = constructors;
            InitializerDeclarations = initializerDeclarations;            
        }
        public XamlEntityResolvigResult(IObjectCreationExpression controlCreation, ITypeElement controlType, IEnumerable<IElement> initializerDeclarations) {
            Entity = controlCreation;
            EntityType = controlType;
            InitializerDeclarations = initializerDeclarations;            
        }
        //Extension/control reference;
        public XamlEntityResolvigResult(IReferenceExpression reference, ITypeElement type, IEnumerable<IElement> initializerDeclarations) {
            // For a plain reference node both ControlCreation and MarkupExpression cast to null,
            // so the initializer lookups go straight to the InitializeComponent search.
            Entity = reference;
            EntityType = type;
            InitializerDeclarations = initializerDeclarations;
        }
        /// <summary>
        /// Type-declaration form: the type is both the entity and its type, which is the shape
        /// IsResourceDictionaryRootType needs when it casts Entity to ITypeElement.
        /// </summary>
        public XamlEntityResolvigResult(ITypeElement type, IEnumerable<IElement> initializerDeclarations) {
            Entity = type;
            EntityType = type;            
            InitializerDeclarations = initializerDeclarations;
        }
        /// <summary>
        /// Walks the sequence to a zero-based position, so the cost is linear and a negative or
        /// too-large index gives null. For the object-creation subclass each call re-runs the lazy
        /// resolution. Example: index 2 over [A, B, C, D] returns C.
        /// </summary>
        public IElement GetInitializerDeclaration(int index) {            
            int i = 0;
            foreach(IElement initDecl in InitializerDeclarations) {
                // The post-increment compares before it advances, so the first element matches
                // index 0.
                if(index == i++)
                    return initDecl;
            }
            return null;            
        }
        /// <summary>
        /// Dependency properties match only by their exact registered name and never by suffix.
        /// Other declarations match when FullName ends with the text, so "Width" also matches a
        /// name ending in "MinWidth". The first hit in enumeration order wins.
        /// </summary>
        public IElement GetInitializerDeclaration(string name) {
            foreach(IElement initDecl in InitializerDeclarations) {                
                IDependencyMember depMember = initDecl as IDependencyMember;
                if(depMember != null) {
                    if(depMember.RegisteredName != name)
                        continue;
                    return initDecl;
                }
                if(initDecl.FullName.EndsWith(name))
                    return initDecl;                                
            }
            return null;
        }
        /// <summary>
        /// Object creations search only their object initializer and return null with no fallback.
        /// Markup extensions search their attribute initializers and, when none match, fall through
        /// to the InitializeComponent search, as do entities of every other kind.
        /// </summary>
        public IElement GetInitializer(string name) {
            if(ControlCreation != null) {
                IObjectInitializerExpression initializer = ControlCreation.ObjectInitializer;
                if(initializer == null || initializer.Initializers == null)
                    return null;
                foreach(IElement element in initializer.Initializers) {
                    IAssignmentExpression assignment = element as IAssignmentExpression;
                    IReferenceExpression reference = assignment != null ? assignment.LeftSide as IReferenceExpression : null;
                    if(reference != null) {
                        // A qualified left side, one with a Source, can also match by its full
                        // signature, so a caller may pass either the short name or the qualified
                        // form.
                        if(reference.Name == name || (reference.Source != null && reference.FullSignature == name)) {
                            return assignment;
                        }
                    }
                }
                return null;
            } else if(MarkupExpression != null && MarkupExpression.Initializers != null) {
                foreach(IElement element in MarkupExpression.Initializers) {
                    IAttributeVariableInitializer assignment = element as IAttributeVariableInitializer;
                    if(assignment != null && assignment.LeftSide != null && assignment.LeftSide.Name == name) {
                        return assignment;
                    }
                }
            }
            // Fallback: a member named InitializeComponent on the resolved type. Only its direct
            // children are checked, not nested statements.
            IMethodElement initComponent = (EntityType != null ? EntityType.FindMember("InitializeComponent") : null) as IMethodElement;
            if(initComponent != null) {
                foreach(IElement element in initComponent.Children) {
                    IAssignmentStatement assignment = element as IAssignmentStatement;
                    if(assignment != null && assignment.LeftSide != null && assignment.LeftSide.Name == name) {
                        return assignment;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the same search order and fallthrough as GetInitializer, but picks the initializer
        /// that is, or contains, activeElement, such as a node inside a property value.
        /// activeElement is dereferenced, so it must not be null.
        /// </summary>
        public IElement GetActiveInitializer(IElement activeElement) {
            if(ControlCreation != null) {
                IObjectInitializerExpression initializer = ControlCreation.ObjectInitializer;
                if(initializer == null || initializer.Initializers == null)
                    return null;
                foreach(IElement element in initializer.Initializers) {
                    IAssignmentExpression assignment = element as IAssignmentExpression;
                    if(assignment != null) {
                        if(ReferenceEquals(assignment, activeElement) || activeElement.IsParentedBy(assignment)) {
                            return assignment;
                        }
                    }
                }
                return null;
            } else if(MarkupExpression != null && MarkupExpression.Initializers != null) {
                foreach(IElement element in MarkupExpression.Initializers) {
                    IAttributeVariableInitializer assignment = element as IAttributeVariableInitializer;
                    if(assignment != null) {
                        if(ReferenceEquals(assignment, activeElement) || activeElement.IsParentedBy(assignment)) {
                            return assignment;
                        }
                    }
                }
            }
            IMethodElement initComponent = (EntityType != null ? EntityType.FindMember("InitializeComponent") : null) as IMethodElement;
            if(initComponent != null) {
                foreach(IElement element in initComponent.Children) {
                    IAssignmentStatement assignment = element as IAssignmentStatement;
                    if(ReferenceEquals(assignment, activeElement) || activeElement.IsParentedBy(assignment)) {
                        return assignment;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Null when no initializer matches, because the right-side helper returns null for null
        /// input.
        /// </summary>
        public IElement GetInitializerValue(string initializerName) {
            IElement initializer = GetInitializer(initializerName);
            IElement rightSideValue = XamlResolvingHelper.GetXamlPropertyInitializerRightSide(initializer);
            return rightSideValue;
        }
        /// <summary>
        /// Prefers a named initializer and otherwise returns the positional argument at argIndex.
        /// Example: {StaticResource MyKey} has no ResourceKey= initializer, so argument 0 (MyKey)
        /// is returned.
        /// </summary>
        public IElement ExtractValue(string initializerName, int argIndex = 0) {
            IElement value = GetInitializerValue(initializerName);
            if(value != null)
                return value;
            IMarkupExtensionExpression markupExtension = MarkupExpression;
            if(markupExtension != null && markupExtension.Args != null && markupExtension.Args.Count > 0 && argIndex < markupExtension.Args.Count)
                return markupExtension.Args[argIndex];
            return null;           
        }
        /// <summary>
        /// Only static and dynamic resources have a key; it comes from ResourceKey= or from the
        /// first argument.
        /// </summary>
        public IElement ExtractResourceKey() {
            if(!IsStaticResource() && !IsDynamicResource())
                return null;
            return ExtractValue(STR_ResourceKey, 0);
        }

        public IReferenceExpression ExtractXStaticMemberRef() {            
            if(!IsXStatic())
                return null;
            return ExtractValue(STR_Member, 0) as IReferenceExpression;
        }
        /// <summary>
        /// Maps the Mode value's name, case-sensitively, to the enum. An unrecognised name, a
        /// missing mode or a non-RelativeSource entity all give Unknown.
        /// </summary>
        internal RelativeSourceMode ExtractRelativeSourceMode() {
            if(!IsRelativeSource()) 
                return RelativeSourceMode.Unknown;
            
            IElement modeNode = ExtractValue(STR_Mode, 0);
            if(modeNode != null) {
                switch(modeNode.Name) {
                    case "PreviousData":
                        return RelativeSourceMode.PreviousData;
                    case "TemplatedParent":
                        return RelativeSourceMode.TemplatedParent;
                    case "Self":
                        return RelativeSourceMode.Self;
                    case "FindAncestor":
                        return RelativeSourceMode.FindAncestor;
                }
            }
            return RelativeSourceMode.Unknown;
        }
        /// <summary>
        /// ExtractValue already falls back to argument 0, so the TypeName lookup runs only when
        /// there is no named Type initializer and no positional argument either.
        /// </summary>
        public IReferenceExpression ExtractXTypeRef() {
            if(!IsXType())
                return null;
            IElement typeRef = ExtractValue(STR_Type, 0);
            if(typeRef == null)
                typeRef = ExtractValue(STR_TypeName, 0);
            // A value that is not a reference expression, such as a literal, becomes null through
            // the as-cast.
            return typeRef as IReferenceExpression;            
        }
        public IReferenceExpression ExtractXReferenceRef() {
            if(!IsXReference())
                return null;
            IElement refName = ExtractValue(STR_Name, 0);
            return refName as IReferenceExpression;
        }
        /// <summary>
        /// Cached on first read. An empty name is cached too, since only null triggers a recompute.
        /// </summary>
        string _EntityName;
        public string EntityName {
            get { return _EntityName ?? (_EntityName = GetEntityName()); }
        }
        /// <summary>
        /// Object creations use the created type's written name and markup extensions their source
        /// name. Anything else, including type-declaration entities, yields an empty string, so
        /// every predicate that compares EntityName is false for it.
        /// </summary>
        string GetEntityName() {
            if(ControlCreation != null && ControlCreation.ObjectType != null)
                return ControlCreation.ObjectType.Name;
            if(MarkupExpression != null && MarkupExpression.Source != null)
                return MarkupExpression.Source.Name;
            return string.Empty;
        }        
        /// <summary>
        /// Virtual so that a subclass can resolve the type on demand instead of storing it at
        /// construction.
        /// </summary>
        protected virtual ITypeElement GetEntityType() {
            return _EntityType;
        }
        protected virtual IEnumerable<IElement> GetInitializerDeclarations() {
            return _InitializerDeclarations;
        }
        public IObjectCreationExpression ControlCreation {
            get { return Entity as IObjectCreationExpression; }
        }
        public IMarkupExtensionExpression MarkupExpression {
            get { return Entity as IMarkupExtensionExpression; }
        }
        public IElement Entity { get; protected set; }
        protected ITypeElement _EntityType;

        /// <summary>
        /// Reads go through the virtual getter and writes through the protected setter into
        /// _EntityType, so the subclass cache and this setter share one field.
        /// </summary>
        public ITypeElement EntityType {
            get { return GetEntityType(); }
            protected set { _EntityType = value; }
        }
        public IEnumerable<IMethodElement> Constructors { get; protected set; }
        protected IEnumerable<IElement> _InitializerDeclarations;
        /// <summary>
        /// Reads go through the virtual getter, so a subclass can compute the sequence instead of
        /// returning the stored _InitializerDeclarations.
        /// </summary>
        public IEnumerable<IElement> InitializerDeclarations {
            get { return GetInitializerDeclarations(); }
            protected set { _InitializerDeclarations = value; }
        }
        public bool IsMarkupExtension { get { return MarkupExpression != null; } }
        public bool IsControlCreation { get { return ControlCreation != null; } }
        /// <summary>
        /// Each Is* predicate needs both the written name and the resolved full type name, so an
        /// unresolved type (null EntityType) never matches even when the name does.
        /// </summary>
        public bool IsBinding() {
            return EntityName == "Binding" &&
                EntityType != null && EntityType.FullName == "System.Windows.Data.Binding";
        }
        public bool IsSetter() {
            return EntityName == "Setter" && 
                EntityType != null && EntityType.FullName == "System.Windows.Setter";
        }
        public bool IsTrigger() {
            return EntityName == "Trigger" && 
                EntityType != null && EntityType.FullName == "System.Windows.Trigger";
        }
        public bool IsEventTrigger() {
            return EntityName == "EventTrigger" && 
                EntityType != null && EntityType.FullName == "System.Windows.EventTrigger";
        }
        public bool IsEventSetter() {
            return EntityName == "EventSetter" && 
                EntityType != null && EntityType.FullName == "System.Windows.EventSetter";
        }
        /// <summary>
        /// Markup extensions may be written with or without the Extension suffix, so both names are
        /// accepted.
        /// </summary>
        public bool IsStaticResource() {
            return (EntityName == "StaticResource" || EntityName == "StaticResourceExtension") &&
                EntityType != null && EntityType.FullName == "System.Windows.StaticResourceExtension";
        }
        public bool IsDynamicResource() {            
            return (EntityName == "DynamicResource" || EntityName == "DynamicResourceExtension") &&
                EntityType != null && EntityType.FullName == "System.Windows.DynamicResourceExtension";
        }
        public bool IsXStatic() {
            return (EntityName == "Static" || EntityName == "StaticExtension") &&
                EntityType != null && EntityType.FullName == "System.Windows.Markup.StaticExtension";
        }
        public bool IsXReference() {
            return (EntityName == "Reference" || EntityName == "Reference") &&
                EntityType != null && EntityType.FullName == "System.Windows.Markup.Reference";
        }
        public bool IsTemplateBinding() {
            return EntityName == "TemplateBinding" && EntityType != null && EntityType.FullName == "System.Windows.TemplateBindingExtension";
        }
        public bool IsRelativeSource() {
            return EntityName == "RelativeSource" && EntityType != null && EntityType.FullName == "System.Windows.Data.RelativeSource";
        }
        public bool IsXType() {
            // STR_Type holds "Type", the short written form of this extension.
            return (EntityName == STR_Type || EntityName == "TypeExtension") &&
                EntityType != null && EntityType.FullName == "System.Windows.Markup.TypeExtension";
        }
        public bool IsControlTemplate() {            
            return EntityName == "ControlTemplate" && EntityType != null && EntityType.FullName == "System.Windows.Controls.ControlTemplate";
        }
        public bool IsStyle() {
            return EntityName == "Style" && EntityType != null && EntityType.FullName == "System.Windows.Style";
        }
        public bool IsDataTemplate() {
            return EntityName == "DataTemplate" && EntityType != null && EntityType.FullName == "System.Windows.DataTemplate";
        }
        
        /// <summary>
        /// True only for a type-declaration entity that has a secondary ancestor named
        /// ResourceDictionary and whose base type resolves to System.Windows.ResourceDictionary.
        /// The cheap name test runs before the base type is resolved.
        /// </summary>
        public bool IsResourceDictionaryRootType() {
            ITypeElement typeDeclaration = Entity as ITypeElement;                
            if(typeDeclaration == null) return false;
            bool hasResorceDictionaryAncestor = false;
            foreach(ITypeReferenceExpression secondaryReference in typeDeclaration.SecondaryAncestors) {
                if(secondaryReference.Name == "ResourceDictionary") {
                    hasResorceDictionaryAncestor = true;
                    break;
                }
            }
            if(!hasResorceDictionaryAncestor)
                return false;
            ITypeElement baseType = typeDeclaration.GetBaseType();
            return baseType.FullName == "System.Windows.ResourceDictionary";
        }

        /// <summary>
        /// Property names that the Extract* helpers look up as named initializers.
        /// </summary>
        const string STR_ResourceKey = "ResourceKey";
        const string STR_Member = "Member";
        const string STR_Mode = "Mode";
        const string STR_Type = "Type";
        const string STR_TypeName = "TypeName";
        const string STR_Name = "Name";
    }    
    /// <summary>
    /// Built with only the creation expression; it looks up the control type and the property
    /// declarations through the resolver when they are first requested.
    /// </summary>
    internal class XamlObjectCreationResolvigResult : XamlEntityResolvigResult {
        SourceTreeResolver _Resolver;
        public XamlObjectCreationResolvigResult(IObjectCreationExpression controlCreation, SourceTreeResolver resolver)
            : base(controlCreation, null, null) {
            _Resolver = resolver;
        }
        /// <summary>
        /// Yields the resolved declaration of each simple property assignment in the initializer.
        /// Assignments whose left side has a Source, and names the resolver cannot find, are
        /// skipped, so positions in this sequence need not match positions in the initializer list.
        /// </summary>
        IEnumerable<IElement> GetObjectCreationInitializers(IObjectCreationExpression objectCreation,  ITypeElement objectDeclaration) {
            IObjectInitializerExpression initializer = objectCreation.ObjectInitializer;
            if(initializer == null || initializer.Initializers == null)
                yield break;
            foreach(IElement element in initializer.Initializers) {
                IAssignmentExpression assignment = element as IAssignmentExpression;
                if(assignment == null)
                    continue;
                IReferenceExpression reference = assignment.LeftSide as IReferenceExpression;
                if(reference == null || reference.Source != null)
                    continue;
                IElement initDeclaration = _Resolver.SearchXamlProperty(objectDeclaration, reference.Name);
                if(initDeclaration == null)
                    continue;
                yield return initDeclaration;
            }
        }
        /// <summary>
        /// Only a successful lookup is cached; a null result is retried on every access.
        /// </summary>
        protected override ITypeElement GetEntityType() {
            if(_EntityType != null)
                return _EntityType;
            _EntityType = _Resolver.FindXamlControlDeclaration(ControlCreation.ObjectType) as ITypeElement;
            return _EntityType;
        }
        /// <summary>
        /// Returns a fresh iterator on each call, so every enumeration walks the initializer again
        /// and repeats the resolver searches.
        /// </summary>
        protected override IEnumerable<IElement> GetInitializerDeclarations() {
            return GetObjectCreationInitializers(ControlCreation, EntityType);
        }
    }
    /// <summary>
    /// Holds an alias, a type name and a list of property names, each with a source range. The
    /// constructors keep PropertyNames and PropertyNameRanges the same length.
    /// </summary>
    internal class PrepareXamlNameArgs {
        public PrepareXamlNameArgs() {
            PropertyNames = new List<string>();
            PropertyNameRanges = new List<SourceRange>();
        }
        /// <summary>
        /// Adds an empty range alongside the name so the two lists stay aligned by index.
        /// </summary>
        public PrepareXamlNameArgs(string propertyName) : this() {
            PropertyNames.Add(propertyName);
            PropertyNameRanges.Add(SourceRange.Empty);
        }
        public string Alias { get; set; }
        public string TypeName { get; set; }
        public List<string> PropertyNames { get; protected set; }
        public SourceRange AliasRange { get; set; }
        public SourceRange TypeNameRange { get; set; }
        public List<SourceRange> PropertyNameRanges { get; protected set; }
        /// <summary>
        /// False for an empty list rather than throwing.
        /// </summary>
        public bool FirstPropertyNameIs(string name) {
            return PropertyNames.Count > 0 && PropertyNames[0] == name;
        }
    }
}
