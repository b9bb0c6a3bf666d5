/*
 * Builds syntax trees for new types, such as classes, structs, interfaces, enums, delegates,
 * attributes, descendants and implementers, and renders them to text with the active language's
 * element builder. It also computes where in the active document a new type, local or field
 * declaration should go. GetTypeDeclarationCode is the main entry point: it picks a branch per
 * DeclareObject, then adds a constructor, properties, ancestors, generic parameters and member
 * stubs before rendering. GetInsertionPoint runs separately and takes the declaration text by ref,
 * so it can add or remove leading and trailing line breaks to suit the point it chooses. Caret,
 * block anchor, link and final-target text commands are embedded in names and snippets, so the
 * inserted code behaves as an editable template. The only shared state is the lazily loaded
 * TypeDeclarationOptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

// CodeRush
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.Helpers;
using DevExpress.ZenmeRix.Constants;

namespace Code_Declare
{
    /// <summary>
    /// Helper class with some static methods for generating code from structural nodes.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal sealed partial class CodeHelper
    {
        /// <summary>
        /// These names are written literally into generated code. STR_SystemEventArgs is stripped
        /// of its namespace before use, STR_Value names a setter parameter, and
        /// STR_TypeArgumentDefaultName is the base for generated type parameters such as T, T1 and
        /// T2.
        /// </summary>
        const string STR_SystemObject = "System.Object";
        const string STR_SystemEventArgs = "System.EventArgs";
        const string STR_TEventArgs = "TEventArgs";
        const string STR_Value = "value";
        const string STR_TypeArgumentDefaultName = "T";
        const string STR_InitializeComponent = "InitializeComponent";

        /// <summary>
        /// Backing field for TypeDeclarationOptions. It stays null until the property getter first
        /// loads options from storage, or until a caller assigns a value through the setter. Being
        /// static, it is shared by every caller.
        /// </summary>
        private static TypeDeclarationOptions _TypeDeclarationOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeHelper"/> class.
        /// </summary>
        private CodeHelper() { }

        /// <summary>
        /// Places a caret text command inside the new element, so that after insertion the editor
        /// cursor lands in its body. A null parent is ignored.
        /// </summary>
        private static void AddCaretNodeInside(LanguageElement parent)
        {
            if (parent == null)
                return;
            parent.AddNode(new SnippetCodeElement(TextCommands.Caret));
        }

        /// <summary>
        /// Adds a first enum member named after the qualified expression that used the enum,
        /// meaning the part after its qualifier, with a caret placed in front of it. Null arguments
        /// add nothing.
        /// </summary>
        private static void AddEnumElementNode(LanguageElement parent, LanguageElement node)
        {
            if (parent == null || node == null)
                return;

            parent.AddNode(new SnippetCodeElement(TextCommands.Caret + node.Name));
        }

        private static void AddMemberVisibilitySpecifier(LanguageElement type)
        {
            // This adds 'public' in class: public class.
            if (!CodeRush.Language.IsCPlusPlus)
                return;
            // The specifier node carries both the enum visibility and the literal keyword text,
            // and it is appended after whatever the type already holds.
            MemberVisibilitySpecifier specifier = new MemberVisibilitySpecifier();
            specifier.MemberVisibility = MemberVisibility.Public;
            specifier.Name = "public";
            type.AddNode(specifier);
        }

        /// <summary>
        /// Each member assignment in the object initializer found at the reference, as in new X { A
        /// = 1 }, becomes one public auto-implemented property on the new type, in initializer
        /// order. Entries that are not member assignments are skipped, and nothing is added when no
        /// initializer is found.
        /// </summary>
        private static void AddObjectInitializerProperties(LanguageElement type, LanguageElement activeRef)
        {
            ObjectInitializerExpression initializer = GetObjectInitializerFromRefernce(activeRef);
            if (initializer == null)
                return;
            foreach (Expression expression in initializer.Initializers)
            {
                if (expression is MemberInitializerExpression)
                {
                    MemberInitializerExpression memberInitializer = (MemberInitializerExpression)expression;
                    AddTypePropertyFromObjectInitializer(type, memberInitializer);
                }
            }
        }

        /// <summary>
        /// Adds the assignment statements (for each arg?) before the closing bracket of the method node.
        /// </summary>
        /// <param name="method">Method where the properties has been generated.</param>
        /// <param name="properties">List of properties that has been generated.</param>
        /// <param name="arguments">Argument collection that was in the creation expression.</param>
        private static void AddPropertiesInitialization(Method method, LanguageElementCollection properties, ExpressionCollection arguments)
        {
            // Validity check
            if (method == null || properties == null || arguments == null)
                return;
            // The loop pairs parameter i with property i and argument i by position, so all three
            // counts must agree. Any mismatch leaves the constructor body without assignments.
            int paramCount = method.ParameterCount;
            int propCount = properties.Count;
            int argCount = arguments.Count;
            if (paramCount != propCount || paramCount != argCount)
                return;

            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();

            for (int i = 0; i < paramCount; i++)
            {
                // The cast yields null for a parameter node that is not a Param, so the parameter
                // list is expected to hold only Param nodes here.
                Param param = method.Parameters[i] as Param;
                LanguageElement prop = properties[i];

                // Named attribute arguments (Name = value) keep their own parameter name.
                // Positional arguments get a parameter name built as a link from the property
                // name, so the parameter declaration and its use in the assignment stay tied
                // together.
                bool isAttr = arguments[i] is AttributeVariableInitializer;

                // Parameter name.
                string paramClearName = param.Name;
                string propClearName = prop.Name;
                string paramName = isAttr ? paramClearName : FormatParamName(propClearName);

                // Rewrites the visible name inside the parameter's text-command markup to the
                // formatted parameter link; see InjectLinkTextCommand. Attribute named arguments
                // keep their declaration as it is.
                if (!isAttr)
                {
                    // Make linked field names in the clonned method.
                    method.Parameters[i].Name = InjectLinkTextCommand(paramClearName, propClearName);
                }

                // Property name.
                string identNameWoTags = GetClearName(paramClearName);
                // The property is renamed to its PropertyNameFromParam link. properties[i] is the
                // element the caller later adds to the type through AddTypeProperties, so the new
                // name appears in the property declaration as well.
                string propName = FormatPropertyName(propClearName);
                properties[i].Name = propName;
                // Avoid to make this.<prop> = <prop>;
                object leftOperand;
                if (identNameWoTags == propClearName)
                {
                    leftOperand = new QualifiedElementReference(new ThisReferenceExpression(), propName, SourceRange.Empty);
                }
                else
                {
                    leftOperand = propName;
                }

                // Make the assignment 'prop = param'.
                Assignment a = elementBuilder.BuildAssignment(leftOperand, paramName);
                // One assignment is appended per parameter, in parameter order, after whatever the
                // constructor body already holds.
                method.AddNode(a);
            }
        }

        /// <summary>
        /// A stub gets a throwing body when the source type is an interface, or when it is a class
        /// and the member being implemented is abstract. Any other member keeps the body it already
        /// has.
        /// </summary>
        private static void AddThrowStatementNodeIfNeeded(IElement type, IMemberElement member, Member newMember, bool hasCaretAndAnchorCommands)
        {
            if (type is IInterfaceElement)
            {
                AddThrowStatementNode(newMember, hasCaretAndAnchorCommands);
            }
            else if (type is IClassElement)
            {
                if (member.IsAbstract)
                {
                    AddThrowStatementNode(newMember, hasCaretAndAnchorCommands);
                }
            }
        }

        /// <summary>
        /// A method loses all its child nodes and gets only the throw snippet. A property or event
        /// has its first two child nodes cleared and filled with the snippet. A property with no
        /// child nodes gets a set accessor with a value parameter, unless it is read-only, followed
        /// by a get accessor, each holding the snippet.
        /// </summary>
        private static void AddThrowStatementNode(LanguageElement element, bool hasCaretAndAnchorCommands)
        {
            LanguageElement throwStatement = GetThrowStatement(hasCaretAndAnchorCommands);
            if (element is Method)
            {
                ClearNodes(element);
                element.AddNode(throwStatement);
            }
            else if (element is Property || element is Event)
            {
                // Nodes[0] and Nodes[1] are treated as the accessors. A missing node, or one that
                // is not a LanguageElement, counts as absent.
                LanguageElement node1 = (element.NodeCount > 0) ? element.Nodes[0] as LanguageElement : null;
                LanguageElement node2 = (element.NodeCount > 1) ? element.Nodes[1] as LanguageElement : null;

                if (node1 != null)
                {
                    ClearNodes(node1);
                    node1.AddNode(throwStatement);
                }
                if (node2 != null)
                {
                    ClearNodes(node2);
                    node2.AddNode(throwStatement);
                }
                if (node1 == null && node2 == null && element is Property)
                {
                    Property property = (Property)element;

                    // For a read-only property only the getter is created, so the generated
                    // property has no set accessor.
                    if (!property.IsReadOnly)
                    {
                        Set set = new Set();
                        set.AddParameter(new Param(property.MemberType, STR_Value));
                        set.AddNode(throwStatement);
                        element.AddNode(set);
                    }

                    Get get = new Get();
                    get.AddNode(throwStatement);
                    element.AddNode(get);
                }
            }
        }

        /// <summary>
        /// Adds the constructor for type with parameters initialized in the ObjectCreationExpression
        /// of the active element.
        /// </summary>
        /// <param name="type">Type where the constructor should be.</param>
        /// <param name="active">Current element to declare.</param>
        /// <param name="declareObject">Specifies what need to be generated.</param>
        private static void AddTypeConstructor(LanguageElement type, LanguageElement active, DeclareObject declareObject)
        {
            // A null type leaves nothing to add a constructor to, so the method returns before
            // building anything.
            if (type == null)
                return;

            // Constructor name
            string methodName;
            // A constructor must carry the type's name. With an active element, the name of that
            // reference is used. Without one, the type's own name is used after removing the caret
            // and block-anchor commands that descendant declarations embed in it.
            if (active != null)
            {
                methodName = active.Name;
            }
            else
            {
                methodName = type.Name;
                methodName = methodName.Replace(TextCommands.Caret, string.Empty);
                methodName = methodName.Replace(TextCommands.BlockAnchor, string.Empty);
            }

            // Adds constructor and parameters in the constructor.
            Method constructor = new Method(methodName);
            constructor.MethodType = MethodTypeEnum.Constructor;
            constructor.Visibility = MemberVisibility.Public;

            bool hasCaretAndAnchorCommands = false;

            // EventArgs descendants get a caret inside the parameter list, so the user starts by
            // typing constructor parameters. The flag stops a second caret from being added to the
            // body below.
            if (declareObject == DeclareObject.EventArgsDescendant)
            {
                constructor.Parameters.Add(new SnippetCodeElement(TextCommands.Caret));
                hasCaretAndAnchorCommands = true;
            }

            // hack for C#
            // add constructor
            if (type is Struct && !CodeRush.Language.IsCPlusPlus)
            {
                // A parameterless struct constructor outside C++ is emitted as static. It becomes
                // an instance constructor further down only when creation arguments give it
                // parameters.
                constructor.IsStatic = true;
            }

            // Parameters come from the attribute's arguments when the active element is an
            // attribute usage, or from the arguments of the object creation found around the
            // active element. IsSuitableObjectCreationExpression rejects cases with no arguments
            // and cases where the active element lies inside one of those arguments.
            bool hasConstructorParams = false;
            bool isAttribute = active is DevExpress.CodeRush.StructuralParser.Attribute;
            ExpressionCollection arguments = new ExpressionCollection();
            ObjectCreationExpression expression = GetObjectCreationExpression(active);
            if ((expression != null || isAttribute) && IsSuitableObjectCreationExpression(expression, active, isAttribute))
            {
                // we should generate constructor only if Expression exists
                arguments = isAttribute ? GetArgumentsCollection(active) : GetArgumentsCollection(expression);
                if (arguments != null && arguments.Count > 0)
                {
                    if (type is Struct)
                    {
                        constructor.IsStatic = false;
                    }
                    hasConstructorParams = true;
                    SourceFile activeFile = CodeRush.Source.ActiveSourceFile;
                    // AddMethodParameters adds a parameter to the constructor for each argument of
                    // the attribute or creation expression, working from the active source file.
                    CodeRush.CodeMod.AddMethodParameters(activeFile, constructor, (isAttribute ? active : expression), true);
                }
            }

            // if it's ClassWithProperties we need generate backing store, and after it ref these
            // store properties into constructor, else add node command
            LanguageElementCollection properties = null;
            // Properties are generated only when the kind is ClassWithProperties and the
            // constructor really has parameters. GeneratePropertiesForArguments returns an empty
            // collection when auto-properties are unsupported, which leads to the
            // plain-constructor path below.
            if (declareObject == DeclareObject.ClassWithProperties & hasConstructorParams)
            {
                properties = GeneratePropertiesForArguments(constructor);
            }
            // With properties present, the body becomes one assignment per parameter and no extra
            // text command is added.
            if (properties != null && properties.Count > 0)
            {
                AddPropertiesInitialization(constructor, properties, arguments);
            }
            else
            {
                // if no parameter has been generated add the finaltarget text command.
                if (hasConstructorParams)
                {
                    // Parameters exist but no properties were made, either because the kind is not
                    // ClassWithProperties or because auto-properties are unavailable. The body
                    // then holds only a final-target marker followed by a line break.
                    constructor.AddNode(new SnippetCodeElement(TextCommands.FinalTarget + "\r\n"));
                }
                else
                {
                    // With no parameters, the body is empty in C# and a single line break
                    // elsewhere. A caret is added unless one was already placed, either in the
                    // parameter list or in the type's name, so a second caret is avoided.
                    string addNode = CodeRush.Language.Active == "CSharp" ? string.Empty : "\r\n";
                    if (!hasCaretAndAnchorCommands && !type.Name.Contains(TextCommands.Caret))
                    {
                        addNode = TextCommands.Caret + "\r\n";
                    }
                    constructor.AddNode(new SnippetCodeElement(addNode));
                }
            }

            // The constructor is added before any properties, so it comes first in the generated
            // type.
            type.AddNode(constructor);

            // properties can be null here, for example when there were no constructor parameters,
            // and AddTypeProperties then adds nothing.
            if (declareObject == DeclareObject.ClassWithProperties)
            {
                AddTypeProperties(type, properties);
            }
        }

        private static bool IsSuitableObjectCreationExpression(ObjectCreationExpression expression, LanguageElement active, bool isAttribute)
        {
            // Example: declaring x in new Foo(x) finds Foo's creation as an enclosing expression.
            // Because x lies within one of its arguments, Foo's arguments are not used as
            // constructor parameters for x's type.
            if (expression == null && active == null)
                return false;
            ExpressionCollection arguments = isAttribute ? GetArgumentsCollection(active) : GetArgumentsCollection(expression);
            if (arguments == null || arguments.Count <= 0)
                return false;
            foreach (LanguageElement item in arguments)
            {
                // hack to fit usability of instance creation
                if (item.Range.Contains(active.Range))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Removes 'out' and 'in' directions from the type parameters.
        /// </summary>
        /// <param name="genericModifier">The generic modifier.</param>
        private static void RemoveTypeParameterDirections(GenericModifier genericModifier)
        {
            if (genericModifier == null)
                return;
            TypeParameterCollection typeParameters = genericModifier.TypeParameters;
            if (typeParameters == null)
                return;

            // Variance directions (in/out) are allowed only on interface and delegate type
            // parameters, so AddTypeGenericArguments clears them when it copies an interface's
            // generic modifier onto a class. Nodes that are not TypeParameter are left alone.
            foreach (LanguageElement node in typeParameters)
            {
                TypeParameter typeParameter = node as TypeParameter;
                if (typeParameter != null)
                    typeParameter.Direction = TypeParameterDirection.None;
            }
        }

        /// <summary>
        /// Adds the type parameters to the type from the active reference function return type.
        /// </summary>
        /// <param name="targetType">The new declared type.</param>
        /// <param name="active">The active language element.</param>
        private static void AddTypeGenericArguments(LanguageElement targetType, LanguageElement active)
        {
            TypeDeclaration typeDeclaration = targetType as TypeDeclaration;
            if (typeDeclaration == null)
                return;
            TypeReferenceExpression typeReference = active as TypeReferenceExpression;
            // There are two sources. A type reference yields newly named type parameters, while an
            // active type declaration has its generic modifier cloned. A target that is not a
            // TypeDeclaration is left unchanged.
            if (typeReference != null)
            {
                TypeParameterCollection typeParameters = new TypeParameterCollection();
                if (typeReference.TypeArguments.Count > 0)
                {
                    int counter = 1;
                    // The flag is true when there is exactly one argument, and then no number is
                    // appended. IRepository<Customer> gives T, and Pair<int, string> gives T1 and
                    // T2. An argument that resolves to a type parameter keeps its name, and the
                    // counter advances only for generated names, so Map<TKey, int> gives TKey and
                    // T1.
                    bool suffixRequired = typeReference.TypeArguments.Count == 1;
                    foreach (TypeReferenceExpression item in typeReference.TypeArguments)
                    {
                        if (item.GetDeclaration(false) is ITypeParameter)
                        {
                            // the type part of generics
                            typeParameters.Add(new TypeParameter(item.Name));
                        }
                        else
                        {
                            string arg = STR_TypeArgumentDefaultName + (suffixRequired ? string.Empty : counter++.ToString());
                            typeParameters.Add(new TypeParameter(arg));
                        }
                    }
                }
                // if no class reference, but some type arguments declared
                else if (typeReference.TypeArity > 0)
                {
                    bool suffixRequired = typeReference.TypeArity == 1;
                    for (int i = 0; i < typeReference.TypeArity; i++)
                    {
                        string arg = STR_TypeArgumentDefaultName + (suffixRequired ? string.Empty : (i + 1).ToString());
                        typeParameters.Add(new TypeParameter(arg));
                    }
                }
                if (typeParameters.Count > 0)
                {
                    GenericModifier genericModifier = new GenericModifier(typeParameters);
                    typeDeclaration.SetGenericModifier(genericModifier);
                }
            }
            else
            {
                TypeDeclaration active2 = active as TypeDeclaration;
                if (active2 != null && active2.GenericModifier != null)
                {
                    // Cloning leaves the active type's own modifier untouched while directions are
                    // removed from the copy.
                    GenericModifier genericModifier = (active2.GenericModifier.Clone()) as GenericModifier;
                    if (!(typeDeclaration is IInterfaceElement))
                    {
                        RemoveTypeParameterDirections(genericModifier);
                    }
                    typeDeclaration.SetGenericModifier(genericModifier);
                }
            }
        }

        private static void AddTypeMemberImplementations(LanguageElement newTypeElement, ITypeElement activeType, DeclareObject declareObject,
          string realTypeName, List<string> nsReferences)
        {
            // Validity check
            if (!(newTypeElement is TypeDeclaration))
                return;
            if (activeType == null)
                return;

            // Step 1. Collect members
            IElementCollection membersToImplement = new IElementCollection();
            bool isInterfaceType = activeType is IInterfaceElement;
            bool includeVirtualMembers = declareObject == DeclareObject.DescendantVirtual;
            bool isExplicitImplementation = declareObject == DeclareObject.ImplementorExplicit;

            CollectMembersToImplement(membersToImplement, activeType, includeVirtualMembers, isExplicitImplementation);

            // If ActiveType is Interface - collect members from all base interfaces
            if (isInterfaceType)
            {
                // ResolveAllBaseTypes yields the whole set of ancestors. Only the interfaces among
                // them are scanned, because implementing an interface also requires implementing
                // its base interfaces' members.
                ITypeElement[] types = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(activeType);
                if (types != null)
                {
                    foreach (ITypeElement typeElement in types)
                    {
                        if (typeElement is IInterfaceElement)
                        {
                            CollectMembersToImplement(membersToImplement, typeElement, includeVirtualMembers, isExplicitImplementation);
                        }
                    }
                }
            }

            // Step 2. Declare members
            if (membersToImplement.Count > 0)
            {
                // When the new type's name already holds both a caret and a block anchor, the
                // throw stubs add neither of their own, so the template does not get competing
                // carets.
                bool hasCaretAndAnchorCommands = newTypeElement.Name.Contains(TextCommands.Caret) && newTypeElement.Name.Contains(TextCommands.BlockAnchor);
                // The active type is converted to a language element for the member implementer.
                // The cast yields null when the restored element is not a TypeDeclaration.
                TypeDeclaration accEltype = (DevExpress.CodeRush.StructuralParser.LanguageElementRestorer.ConvertToLanguageElement(activeType)) as TypeDeclaration;
                // CreateDestructor turns Object.Finalize into a destructor named after the new
                // type. Every other member goes through ImplementMember, and members for which
                // neither produces an element are skipped.
                foreach (IMemberElement member in membersToImplement)
                {
                    // Check for destructor
                    Member newMember = CreateDestructor(member, realTypeName);
                    // If no newMember - implement usual member
                    if (newMember == null)
                        newMember = ImplementMember(accEltype, member, isInterfaceType, isExplicitImplementation);
                    if (newMember != null)
                    {
                        // For implementors with auto-property support, qualifying properties
                        // become auto-properties. Any other stub goes through
                        // AddThrowStatementNodeIfNeeded.
                        if (NeedSetAutoImplementedProperties(declareObject, activeType, member, newMember))
                        {
                            (newMember as Property).IsAutoImplemented = true;
                        }
                        else
                        {
                            AddThrowStatementNodeIfNeeded(activeType, member, newMember, hasCaretAndAnchorCommands);
                        }
                        // A member's doc comment is added as a separate XML snippet, in the active
                        // language's form, directly before the member.
                        if (newMember.DocComment != null)
                            newTypeElement.AddNode(new SnippetCodeElement(CodeRush.Language.GenerateXmlCode(newMember.DocComment)));
                        // Next lines are string for make working newMember.GenerateCode()
                        newMember.SetParent(newTypeElement);
                        if (newMember is Method)
                        {
                            (newMember as Method).GenerateCodeBlock = true;
                        }

                        // Type names in the stub are shortened for the current namespace, and any
                        // namespaces that had to be cut are collected in nsReferences for the
                        // caller.
                        CorrectMemberTypes(member.ToLanguageElement() as Member, newMember, nsReferences);

                        newTypeElement.AddNode(newMember);
                    }
                }
            }
        }

        private static bool NeedSetAutoImplementedProperties(DeclareObject declareObject, ITypeElement type, IMemberElement member, Member newMember)
        {
            // Returns true only for a non-indexed property created while declaring an implementor,
            // when the language supports auto-properties, and when the source is an interface or
            // the member is abstract in a class.
            if (declareObject != DeclareObject.Implementor && declareObject != DeclareObject.ImplementorExplicit)
                return false;

            var property = newMember as Property;

            // An indexer has no auto-implemented form.
            if (property == null || property.IsIndexed)
                return false;

            // IEnumerator.Current is matched by simple names and excluded, so it stays a throwing
            // stub.
            if (property.Name == "Current" && type.Name == "IEnumerator")
                return false;

            if (!CanUseAutoProperties)
                return false;

            bool isInterface = type is IInterfaceElement;
            bool isClassMethod = type is IClassElement && member.IsAbstract;
            if (!isInterface && !isClassMethod)
                return false;

            return true;
        }

        private static void CorrectMemberTypes(Member activeMember, Member member, List<string> nsReferences)
        {
            if (activeMember == null || member == null)
                return;

            // These steps need a current namespace with a non-empty full name and an active source
            // file. Without any of them, the generated types are left exactly as the implementer
            // produced them.
            var currentNamespace = CodeRush.Source.ActiveNamespace;
            if (currentNamespace == null)
                return;
            var currentNsName = CodeRush.Language.GetElementFullName(currentNamespace);
            if (string.IsNullOrEmpty(currentNsName))
                return;

            var sourceFile = CodeRush.Source.ActiveFileNode as SourceFile;
            if (sourceFile == null)
                return;

            TypeReferenceExpression typeRef = null;

            // The return type is replaced only when GetCorrectType returns a different reference.
            // A null result, for example when the generated type text differs from the source
            // member's type text, keeps the current type.
            if (activeMember.MemberTypeReference != null && member.MemberTypeReference != null)
            {
                typeRef = GetCorrectType(member.MemberTypeReference, activeMember.MemberTypeReference, sourceFile, currentNsName, nsReferences);
                if (typeRef != null && typeRef != member.MemberTypeReference)
                {
                    member.SetMemberTypeReference(typeRef);
                }
            }
            IWithParameters memberWithPars = member as IWithParameters;
            IWithParameters activeMemberWithPars = activeMember as IWithParameters;
            if (memberWithPars != null && activeMemberWithPars != null)
            {
                // Parameters are paired by position up to the shorter list. Pairs where either
                // side is not a Param or has no type reference are skipped.
                int paramCount = Math.Min(memberWithPars.Parameters.Count, activeMemberWithPars.Parameters.Count);

                for (int i = 0; i < paramCount; i++)
                {
                    var parameter = memberWithPars.Parameters[i] as Param;
                    if (parameter == null || parameter.MemberTypeReference == null)
                        continue;

                    var activeParam = activeMemberWithPars.Parameters[i] as Param;
                    if (activeParam == null || activeParam.MemberTypeReference == null)
                        continue;

                    if ((typeRef = GetCorrectType(parameter.MemberTypeReference, activeParam.MemberTypeReference, sourceFile, currentNsName, nsReferences)) != null)
                    {
                        if (typeRef != parameter.MemberTypeReference)
                        {
                            parameter.SetMemberTypeReference(typeRef);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the correct type of the source type of the named part (e.g. in "A.B.C" the "B.C" part) for the current namespace.
        /// </summary>
        /// <param name="typeRef">The type ref.</param>
        /// <param name="activeTypeRef">The active type ref.</param>
        /// <param name="activeFile">Active file.</param>
        /// <param name="parentNamespaceFullName">The full name of the current namespace.</param>
        /// <param name="nsReferences">The full name of namespaces referenced, which types are used in complex type.</param>
        /// <returns>Returns the simplified type if possible or null if not.</returns>
        private static TypeReferenceExpression GetCorrectType(TypeReferenceExpression typeRef, TypeReferenceExpression activeTypeRef, SourceFile activeFile, string parentNamespaceFullName, List<string> nsReferences)
        {
            // This works recursively over type arguments and returns a new reference whose outer
            // name and arguments are each simplified for the current namespace.
            if (activeTypeRef == null)
                return null;
            // It acts only when the generated type prints exactly like the source type. A null
            // typeRef, used for type arguments with no counterpart, skips this comparison.
            if (typeRef != null && ParserServices.LanguageService.GenerateExpressionCode(typeRef) != ParserServices.LanguageService.GenerateExpressionCode(activeTypeRef))
                return null;

            // When the reference itself does not resolve, arrays and nullables fall back to their
            // base type, so Customer[] or Customer? is resolved through Customer.
            var bt = ParserServices.SourceTreeResolver.Resolve(activeTypeRef) as ITypeElement;
            if (bt == null)
            {
                if (activeTypeRef.IsArrayType || activeTypeRef.IsNullable)
                {
                    bt = ParserServices.SourceTreeResolver.Resolve(activeTypeRef.BaseType) as ITypeElement;
                }
            }
            if (bt == null || bt.ParentNamespace == null || string.IsNullOrEmpty(bt.ParentNamespace.FullName))
                return null;
            TypeReferenceExpression newTypeRef;
            var btParentNsFullName = bt.ParentNamespace.FullName;
            var btName = activeTypeRef.Name;
            // Built-in type names are first replaced by the language's simple type name before the
            // namespace prefix test.
            if (CodeRush.Language.IsBuiltInType(btName))
            {
                btName = CodeRush.Language.GetSimpleTypeName(btName);
            }
            // Example: with the name Shop.Model.Customer and the resolved namespace Shop.Model,
            // the name becomes Customer, and Shop.Model is added to nsReferences if it is not
            // already there.
            if (btName.StartsWith(btParentNsFullName + '.'))
            {
                btName = btName.Substring(btParentNsFullName.Length + 1);
                if (!nsReferences.Contains(btParentNsFullName))
                {
                    nsReferences.Add(btParentNsFullName);
                }
            }
            // An empty name falls back to the original active reference.
            newTypeRef = string.IsNullOrEmpty(btName) ? activeTypeRef : new TypeReferenceExpression(btName);

            newTypeRef = SourceModelUtils.SimplifyTypeReference(activeFile, newTypeRef);
            var newTypeRefName = CodeRush.Language.GenerateExpressionCode(newTypeRef);
            // After simplification, a leading part matching the current namespace is cut. The test
            // is a plain string prefix check on the generated text.
            if (newTypeRefName.StartsWith(parentNamespaceFullName))
            {
                newTypeRefName = CodeRush.Source.CutNamespaceFromFullTypeName(newTypeRefName, parentNamespaceFullName);
            }
            // A reference built from the name text has no type arguments, so they are re-added one
            // by one. Each is corrected recursively against its counterpart, and an argument that
            // cannot be corrected is cloned from the source unchanged.
            var newTypeRef2 = new TypeReferenceExpression(newTypeRefName);
            for (int i = 0; i < activeTypeRef.TypeArguments.Count; i++)
            {
                var activeArgRef = activeTypeRef.TypeArguments[i];
                TypeReferenceExpression argRef = null;
                if (typeRef != null && typeRef.TypeArguments.Count > i)
                {
                    argRef = typeRef.TypeArguments[i];
                }
                var typeArg = GetCorrectType(argRef, activeArgRef, activeFile, parentNamespaceFullName, nsReferences);
                if (typeArg != null)
                {
                    newTypeRef2.AddTypeArgument(typeArg.Clone() as TypeReferenceExpression);
                }
                else
                {
                    newTypeRef2.AddTypeArgument(activeTypeRef.TypeArguments[i].Clone() as TypeReferenceExpression);
                }
            }
            return newTypeRef2;
        }

        private static Member CreateDestructor(IMemberElement memberToImplement, string activeTypeName)
        {
            // Returns null unless the member is Finalize declared on System.Object. In that case
            // the active language's builder creates a destructor named after the new type.
            if (memberToImplement == null || memberToImplement.ParentType == null || string.IsNullOrEmpty(activeTypeName))
                return null;

            if (memberToImplement.Name == "Finalize" && memberToImplement.ParentType.FullName == STR_SystemObject)
                return CodeRush.Language.GetActiveElementBuilder().BuildDestructor(activeTypeName);

            return null;
        }

        /// <summary>
        /// Collects the members to implement.
        /// </summary>
        /// <param name="membersToImplement">List of members to implement.</param>
        /// <param name="typeElement">The element to search for the members.</param>
        /// <param name="includeVirtualMembers">If true virtual member will be added.</param>
        /// <param name="isExplicitImplementation"></param>
        /// <param name="breakOnFirstFound">Utility field for breaking search after first match is found.</param>
        public static void CollectMembersToImplement(IElementCollection membersToImplement, ITypeElement typeElement, bool includeVirtualMembers, bool isExplicitImplementation, bool breakOnFirstFound)
        {
            // Members are appended in the order the type lists them. Because the collection is
            // passed in, several calls accumulate members from several types. breakOnFirstFound is
            // accepted but does not change the loop.
            foreach (IMemberElement member in typeElement.Members)
            {

                // If can implement member - add it to collection
                if (CanImplementMember(member, typeElement, includeVirtualMembers))
                {
                    // do not test for existence of member in list for explicit member implementation
                    if (isExplicitImplementation || !HasTheSameMember(membersToImplement, member))
                    {
                        membersToImplement.Add(member);
                    }
                }
            }
        }
        public static void CollectMembersToImplement(IElementCollection membersToImplement, ITypeElement typeElement, bool includeVirtualMembers, bool isExplicitImplementation)
        {
            // This overload passes false for breakOnFirstFound.
            CollectMembersToImplement(membersToImplement, typeElement, includeVirtualMembers, isExplicitImplementation, false);
        }

        private static bool HasTheSameMember(IElementCollection membersToImplement, IMemberElement member)
        {
            // Only members already collected and flagged IsNew are compared. The comparison is a
            // case-sensitive match of the signatures from SignatureBuilder, so a member is
            // reported as present only when a new-hiding member with the same signature is already
            // in the list.
            foreach (IMemberElement currentMember in membersToImplement)
            {
                if (currentMember.IsNew)
                {
                    string currentMemberSignature = SignatureBuilder.GetSignature(currentMember);
                    string memberSignature = SignatureBuilder.GetSignature(member);
                    if (String.Compare(currentMemberSignature, memberSignature, false) == 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds primary ancestor type to the class declaration based on the active language element.
        /// </summary>
        /// <param name="targetType">The new created type where the primary ancestor should be.</param>
        /// <param name="activeTypeElement">The object where the interface is detected.</param>
        private static void AddTypePrimaryAncestor(TypeDeclaration targetType, ITypeElement activeTypeElement)
        {
            // Validity check
            if (targetType == null)
                return;
            if (activeTypeElement == null)
                return;

            TypeReferenceExpression ancestorReference;
            // C++ needs an ancestor reference that carries an access level, which is set to
            // public. Other languages use a plain type reference.
            if (CodeRush.Language.IsCPlusPlus)
            {
                ancestorReference = new AncestorTypeReference(activeTypeElement.Name);
                // SetVisibility should be after "new" operator to set correctly visibility field
                (ancestorReference as AncestorTypeReference).AncestorVisibility = AncestorVisibilityType.Public;
            }
            else
            {
                ancestorReference = new TypeReferenceExpression(activeTypeElement.Name);
            }

            // add ancestor's type parameters
            ITypeParameterCollection typeParameters;
            // The ancestor's type arguments are copied as names, from the active type's generic
            // template when it has one and otherwise from the new type's generic modifier.
            // GetTypeDeclarationCode therefore calls AddTypeGenericArguments first; for example,
            // an implementer of an IList<T> reference becomes a class with <T> that inherits from
            // IList<T>.
            IGenericElement genTemplate = activeTypeElement.GenericTemplate;
            if (genTemplate != null)
            {
                typeParameters = genTemplate.TypeParameters;
                CopyTypeParameters(ancestorReference, typeParameters);
            }
            else
            {
                GenericModifier genericModifier = targetType.GenericModifier;
                if (genericModifier != null)
                {
                    typeParameters = genericModifier.TypeParameters;
                    CopyTypeParameters(ancestorReference, typeParameters);
                }
            }

            // In Visual Basic an interface is added as a secondary ancestor. In every other case,
            // and for classes in Visual Basic, it is assigned as the primary ancestor, replacing
            // any earlier one.
            if (CodeRush.Language.IsBasic && activeTypeElement is IInterfaceElement)
            {
                // In VB.NET the interface should follow the "Implements" keyword
                // in order to implement it
                targetType.SecondaryAncestorTypes.Add(ancestorReference);
            }
            else
                targetType.PrimaryAncestorType = ancestorReference;
        }

        /// <summary>
        /// Copies the referring type parameters to the target type parameter collection.
        /// </summary>
        /// <param name="targetReference">Referring type</param>
        /// <param name="typeParameters">Referring type parameters.</param>
        private static void CopyTypeParameters(TypeReferenceExpression targetReference, ITypeParameterCollection typeParameters)
        {
            // validation check
            if (targetReference == null)
                return;
            if (typeParameters == null)
                return;

            // Each type parameter name becomes a type argument reference appended after any
            // existing arguments. For example, parameters K and V turn Base into Base<K, V>.
            foreach (ITypeParameter tp in typeParameters)
            {
                targetReference.TypeArguments.Add(new TypeReferenceExpression(tp.Name));
            }
        }

        /// <summary>
        /// Adds the properties declared in the collection to the type.
        /// </summary>
        /// <param name="type">The type where the properties should be.</param>
        /// <param name="properties">The property collection should be added.</param>
        private static void AddTypeProperties(LanguageElement type, LanguageElementCollection properties)
        {
            if (type == null || properties == null)
                return;
            // Nodes are added in collection order, so properties keep the order of the constructor
            // parameters they were made from.
            foreach (LanguageElement node in properties)
            {
                type.AddNode(node);
            }
        }

        /// <summary>
        /// Adds the property to the type generated from the member initializer.
        /// </summary>
        /// <param name="type">The type where initializer properties should be.</param>
        /// <param name="memberInitializer">The member initializer is the base for the new property.</param>
        private static void AddTypePropertyFromObjectInitializer(LanguageElement type, MemberInitializerExpression memberInitializer)
        {
            // Validity check
            if (type == null || memberInitializer == null)
                return;

            // The property type is inferred from the member initializer, its namespace is
            // stripped, and a built-in type is replaced by its simple name.
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            // Get element type.
            string elementType = CodeRush.CodeMod.GetElementType(memberInitializer);
            elementType = CodeRush.Source.StripNamespace(elementType);
            if (CodeRush.Language.IsBuiltInType(elementType))
            {
                elementType = CodeRush.Language.GetSimpleTypeName(elementType);
            }

            // Property with getter and setter.
            Property prop = builder.BuildProperty(elementType, memberInitializer.Name, new Get(), new Set());

            // The property is built with a get and a set accessor and then marked
            // auto-implemented, so it has no backing field.
            prop.IsAutoImplemented = true;

            prop.Visibility = MemberVisibility.Public;
            type.AddNode(prop);
        }

        /// <summary>
        /// Determines if it's possible to implement the member when declaring a new type.
        /// </summary>
        /// <param name="member">Current member.</param>
        /// <param name="typeElement">Current type for member.</param>
        /// <param name="includeVirtualMembers">If true virtual members will be implemented.</param>
        /// <returns>True if member could be implemented, otherwise false.</returns>
        private static bool CanImplementMember(IMemberElement member, ITypeElement typeElement, bool includeVirtualMembers)
        {
            // Add for IMetaData fixin bug.
            if (member == null || typeElement == null)
                return false;
            // Every interface member qualifies. On metadata types, protected internal members are
            // excluded. Otherwise abstract members qualify, and virtual non-sealed members qualify
            // only when includeVirtualMembers is set, which AddTypeMemberImplementations does for
            // DescendantVirtual.
            if (typeElement is IInterfaceElement)
                return true;
            if (typeElement is IMetaDataElement)
            {
                if (member.Visibility == MemberVisibility.ProtectedInternal)
                    return false;
            }
            if (member.IsAbstract)
                return true;
            if (member.IsVirtual && includeVirtualMembers && !member.IsSealed)
                return true;
            return false;
        }

        /// <summary>
        /// Clears all node children.
        /// </summary>
        /// <param name="element">Container that's children should be removed.</param>
        private static void ClearNodes(LanguageElement element)
        {
            if (element != null)
                element.Nodes.Clear();
        }

        private static bool CanUseAutoProperties
        {
            get
            {
                // Auto-properties are used only for C# when the environment reports at least the
                // VS2010 version, or for Visual Basic at least VS2012. Every other language gets
                // explicit accessors.
                if (CodeRush.Language.IsCSharp && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
                    return true;
                if (CodeRush.Language.IsBasic && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012))
                    return true;

                return false;
            }
        }

        private static LanguageElementCollection GeneratePropertiesForArguments(Method method)
        {
            // The result is an empty collection, never null, on null input or without
            // auto-property support. AddTypeConstructor treats an empty result as "no properties".
            LanguageElementCollection lec = new LanguageElementCollection();
            if (method == null)
                return lec;

            if (!CanUseAutoProperties)
                return lec;

            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();

            // One public auto-property is built per parameter, in parameter order, which
            // AddPropertiesInitialization relies on for pairing. Each is named by the
            // PropertyNameFromParam provider from the parameter's clear name.
            foreach (Param param in method.Parameters)
            {
                string clearName = GetClearName(param.Name);
                string propertyName = CodeRush.Strings.Get("PropertyNameFromParam", clearName);
                Property prop = elementBuilder.BuildProperty(param.MemberType, propertyName, new Get(), new Set());
                prop.IsAutoImplemented = true;

                prop.Visibility = MemberVisibility.Public;
                // The parameter's type reference is cloned, so the property gets its own node
                // instead of sharing the parameter's.
                prop.MemberTypeReference = param.MemberTypeReference.Clone() as TypeReferenceExpression;
                lec.Add(prop);
            }

            return lec;
        }

        private static string GetClearName(string name)
        {
            // Null or empty input yields an empty string.
            string clearName = string.Empty;
            if (string.IsNullOrEmpty(name))
                return clearName;
            clearName = name;
            // remove link tags
            CodeRush.StrUtil.RemoveTagsForPreview(ref clearName);
            // After preview tags are removed, everything up to and including the first command-end
            // marker is dropped, then everything from the next command-begin marker on. For text
            // shaped like <begin>cmd<end>value<begin>cmd<end>, only value remains, and a plain
            // name passes through unchanged.
            int endCommandIndex = clearName.IndexOf(CodeRush.Constants.TextCommandEnd);
            // find the link command tag
            if (endCommandIndex >= 0)
            {
                clearName = clearName.Substring(endCommandIndex + 1);
            }
            // remove the "format provider function" tag
            int beginCommandIndex = clearName.IndexOf(CodeRush.Constants.TextCommandBegin);
            if (beginCommandIndex >= 0)
            {
                clearName = clearName.Remove(beginCommandIndex);
            }
            return clearName;
        }

        private static TypeReferenceExpression GetDelegateDefinitionType(LanguageElement active)
        {
            if (active == null)
                return null;
            // The delegate's return type is inferred from the anonymous method assigned to the
            // variable declared with it. A reference directly under an event gives the language's
            // simple name for System.Void.
            InitializedVariable initializedVar = active.Parent as InitializedVariable;
            if (initializedVar == null)
            {
                if (active.Parent is Event)
                {
                    return new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName("System.Void"));
                }
                return null;
            }
            AnonymousMethodExpression anonymousMethodExpression = initializedVar.Expression as AnonymousMethodExpression;
            if (anonymousMethodExpression == null)
                return null;
            // An empty anonymous method body gives null, so the builder's default return type is
            // kept.
            int nodeCount = anonymousMethodExpression.NodeCount;
            if (nodeCount == 0)
                return null;
            Expression returnExpression = null;
            // The last node of the body is typed: the expression of a final return, or the node
            // itself when it is an expression. A final node of any other kind gives null.
            LanguageElement lastStatement = anonymousMethodExpression.Nodes[nodeCount - 1] as LanguageElement;
            if (lastStatement is Return)
            {
                returnExpression = (lastStatement as Return).Expression;
            }
            else
            {
                returnExpression = lastStatement as Expression;
            }
            if (returnExpression == null)
            {
                return null;
            }
            return GetExpressionTypeAsTypeReference(active.FileNode, returnExpression);
        }

        private static TypeReferenceExpression GetExpressionTypeAsTypeReference(SourceFile sourceFile, Expression exp)
        {
            // A missing file or expression gives the object type. An expression whose type cannot
            // be determined gives null.
            if (sourceFile == null || exp == null)
                return CodeRush.Language.GetObjectTypeReferenceExpression();

            var returnType = CodeRush.Refactoring.GetExpressionType(exp);
            if (returnType == null)
                return null;

            // The resolved type is turned into a reference and simplified against the file, so it
            // prints in the short form that the file's usings allow.
            TypeReferenceExpression newRef = SourceModelUtils.CreateTypeReferenceExpression(returnType);
            return SourceModelUtils.SimplifyTypeReference(sourceFile, newRef);
        }

        private static TypeReferenceExpression GetLambdaImplicitParamType(SourceFile fileNode, Param param)
        {
            // Object is the fallback type when there is no file, no parameter or no reference to
            // the parameter.
            TypeReferenceExpression retVal = CodeRush.Language.GetObjectTypeReferenceExpression();
            if (fileNode == null || param == null)
                return retVal;

            IElementCollection list = param.FindAllReferences();

            if (list == null || list.Count == 0)
                return retVal;

            // Only the first reference that has a parent is used: the parameter takes the type
            // reported for that parent expression.
            foreach (IElement item in list)
            {
                IElement parent = item.Parent;
                if (parent == null)
                    continue;

                Expression exp = parent.ToLanguageElement() as Expression;
                return GetExpressionTypeAsTypeReference(fileNode, exp);
            }

            return retVal;
        }

        private static LanguageElementCollection GetDelegateParameters(LanguageElement active, out bool standartParams)
        {
            // standartParams reports whether the standard sender/e pair was produced.
            // GetTypeDeclarationCode uses it to decide where the caret goes.
            standartParams = false;
            LanguageElementCollection list = new LanguageElementCollection();
            if (active == null)
                return list;
            // The search goes up through all ancestors to the nearest initialized variable, unlike
            // GetDelegateDefinitionType, which checks only the direct parent.
            InitializedVariable initializedVar = active.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
            if (initializedVar == null)
            {
                // A reference used for an event, with no initialized variable around it, gets
                // (object sender, EventArgs e). e is typed TEventArgs when the reference has
                // exactly one type argument. The caret sits before e's type, so the user can
                // change it.
                if (active.Parent is Event)
                {
                    list.Add(new Param(CodeRush.Language.GetSimpleTypeName(STR_SystemObject), "sender"));
                    if (HasSingleGenericArgument(active))
                    {
                        list.Add(new Param(TextCommands.Caret + STR_TEventArgs, "e"));
                    }
                    else
                    {
                        list.Add(new Param(TextCommands.Caret + CodeRush.Source.StripNamespace(STR_SystemEventArgs), "e"));
                    }
                    standartParams = true;
                }
                return list;
            }
            AnonymousMethodExpression anonymousMethodExpression = initializedVar.Expression as AnonymousMethodExpression;

            if (anonymousMethodExpression == null)
                return list;

            // Lambda parameters are cloned. Implicitly typed ones are rebuilt as typed parameters,
            // using a type name inferred from how the parameter is used.
            if (anonymousMethodExpression is LambdaExpression)
            {
                foreach (Param item in anonymousMethodExpression.Parameters)
                {
                    Param p = item.Clone() as Param;
                    if (item is LambdaImplicitlyTypedParam)
                    {
                        TypeReferenceExpression typeRef = GetLambdaImplicitParamType(active.FileNode, item);
                        p = new Param(CodeRush.Language.GenerateExpressionCode((Expression)typeRef), item.Name);
                    }
                    list.Add(p);
                }
                return list;
            }

            // For an anonymous method that is not a lambda, its own parameter collection is
            // returned directly instead of a copied list.
            return anonymousMethodExpression.Parameters;
        }

        /// <summary>
        /// Gets the type name of the declared type from the type which is under the cursor.
        /// </summary>
        /// <param name="activeTypeElement">The active type element.</param>
        /// <param name="typeName">The active type name reference element.</param>
        /// <param name="declareObject">The declare object.</param>
        /// <returns>The new type's name.</returns>
        private static string GetDescendantTypeName(ITypeElement activeTypeElement, string typeName, DeclareObject declareObject)
        {
            if (typeName == null)
                return string.Empty;

            string realTypeName = string.Empty;
            string identifier = typeName;
            // Only characters valid inside an identifier are kept, so a name such as Foo<T>
            // becomes FooT.
            for (int i = 0; i < identifier.Length; i++)
            {
                char c = identifier[i];
                if (CodeRush.Language.IsTrailingIdentifierChar(c))
                    realTypeName += c.ToString();
            }

            // The real interface name is IImplementer, so we need to remove prefix I
            // if there is at least one upper char after the I
            if (declareObject == DeclareObject.Implementor || declareObject == DeclareObject.ImplementorExplicit)
            {
                if (realTypeName.StartsWith("I") && realTypeName.Length > 1 && char.IsUpper(realTypeName[1]))
                    return realTypeName.Substring(1);
            }

            // Otherwise a suffix is appended: Base for BaseClass, Implementer when the active type
            // is an interface, and Descendant for anything else, so Shape becomes ShapeDescendant.
            if (declareObject == DeclareObject.BaseClass)
                realTypeName += "Base";
            else if (activeTypeElement is IInterfaceElement)
                realTypeName += "Implementer";
            else
                // Simple descendant
                realTypeName += "Descendant";
            return realTypeName;
        }

        private static ObjectCreationExpression GetObjectCreationExpression(LanguageElement active)
        {
            // The search goes outward in a fixed order: the element itself, then the creation
            // whose type it names, then the expression of an enclosing initialized variable, then
            // any enclosing creation.
            if (active == null)
                return null;
            if (active is ObjectCreationExpression)
                return active as ObjectCreationExpression;
            if (active is TypeReferenceExpression && active.Parent is ObjectCreationExpression)
                return active.Parent as ObjectCreationExpression;
            // Once an initialized variable is found, the search stops there. A variable
            // initialized by something other than a creation gives null, even if a creation lies
            // further out.
            InitializedVariable initializedVar = active.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
            if (initializedVar != null)
                return initializedVar.Expression as ObjectCreationExpression;
            return active.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
        }

        private static ObjectInitializerExpression GetObjectInitializerFromRefernce(LanguageElement activeRef)
        {
            // Only the direct parent is checked: either a creation expression, or an initialized
            // variable whose value is a creation. Deeper nesting returns null.
            if (activeRef == null)
                return null;
            LanguageElement declNode = activeRef.Parent;
            if (declNode == null)
                return null;
            if (declNode is ObjectCreationExpression)
            {
                return (declNode as ObjectCreationExpression).ObjectInitializer;
            }
            if (declNode is InitializedVariable)
            {
                InitializedVariable initVar = (InitializedVariable)declNode;
                if (initVar.Expression is ObjectCreationExpression)
                {
                    return ((ObjectCreationExpression)initVar.Expression).ObjectInitializer;
                }
            }
            return null;
        }

        private static bool HasLeadingText(int insertionLine, int insertionOffset)
        {
            if (insertionLine == 0 || insertionOffset == 0)
                return false;
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null)
                return false;
            SourcePoint end = new SourcePoint(insertionLine, insertionOffset);
            string text = doc.GetText(new SourcePoint(insertionLine, 1), end);
            return text.Trim().Length > 0;
        }

        private static bool HasSingleGenericArgument(LanguageElement active)
        {
            TypeReferenceExpression typeReference = active as TypeReferenceExpression;
            if (typeReference == null)
                return false;
            return typeReference.TypeArguments.Count == 1;
        }

        private static Member ImplementMember(TypeDeclaration activeType, IMemberElement member, bool isInterfaceMember, bool isExplicitImplementation)
        {
            // The default-implementation flag follows the explicit flag, except in Visual Basic,
            // where explicit implementation is forced and the default flag is cleared.
            bool isDefaultImplementation = isExplicitImplementation;
            // VB.NET always do explicit implementation.
            if (CodeRush.Language.IsBasic)
            {
                isExplicitImplementation = true;
                isDefaultImplementation = false;
            }
            return SourceModelUtils.ImplementMember(new MemberImplementationArgs(activeType, member, isInterfaceMember, isExplicitImplementation, isDefaultImplementation));
        }

        /// <summary>
        /// Formats the name for a new property.
        /// </summary>
        /// <param name="name">The clear name of element name.</param>
        /// <returns>The formatted identifier name.</returns>
        private static string FormatPropertyName(string name)
        {
            return FormatIdentifierName(name, "PropertyNameFromParam");
        }

        /// <summary>
        /// Formats the name for a new parameter.
        /// </summary>
        /// <param name="name">The formatted name of element name.</param>
        /// <returns>The formatted identifier name.</returns>
        private static string FormatParamName(string name)
        {
            return FormatIdentifierName(name, "FormatParamName");
        }

        private static string FormatIdentifierName(string identifierName, string formatProviderName)
        {
            // Example: count with the provider FormatParamName gives
            // «Link(count,FormatParamName,FormatParamName)», with the provider name written twice.
            return string.Format("«Link({0},{1},{1})»", identifierName, formatProviderName);
        }

        private static string InjectLinkTextCommand(string name, string propName)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            // Step 1. Remove link tags.
            string identNameWoTags = GetClearName(name);

            // The visible name is the text between a command-end marker and the next command-begin
            // marker. Only a span that matches the cleared name exactly is replaced by the
            // formatted link for the property name.
            string source = CodeRush.Constants.TextCommandEnd + identNameWoTags + CodeRush.Constants.TextCommandBegin;
            string target = CodeRush.Constants.TextCommandEnd + FormatParamName(propName) + CodeRush.Constants.TextCommandBegin;

            // A name without such a span comes back unchanged, and a null or empty name gives an
            // empty string.
            return name.Replace(source, target);
        }

        public static LanguageElementCollection FindAllElementReferencesByName(LanguageElement element)
        {
            LanguageElementCollection lec = new LanguageElementCollection();
            if (element == null)
                return lec;

            // The search is limited to the method or accessor enclosing the element. Matches
            // compare names exactly with ==, in the order FindAllLanguageElements returns them.
            // GetInsertionPoint and OtherInstancesExist count and walk this list.
            LanguageElement parent = element.GetParentMethodOrAccessor();
            LanguageElementCollection partRefs = CodeRush.Refactoring.FindAllLanguageElements(parent, LanguageElementType.ElementReferenceExpression);
            if (partRefs == null)
                return lec;
            string elementName = element.Name;
            foreach (LanguageElement item in partRefs)
            {
                if (item.Name == elementName)
                {
                    lec.Add(item);
                }
            }
            return lec;
        }

        /// <summary>
        /// Generates the code from language element.
        /// </summary>
        /// <param name="element">Element that should be generated.</param>
        /// <returns>Generated code.</returns>
        public static string GenerateCode(LanguageElement element)
        {
            return GenerateCode(element, true);
        }

        public static string GenerateCode(LanguageElement element, bool removeLineTerminator)
        {
            if (element == null)
                return string.Empty;
            string generatedCode = CodeRush.Language.GenerateElement(element);
            // When removeLineTerminator is set, the final line terminator of the rendered element
            // is stripped. Otherwise the code is kept with a trailing break, adding one only when
            // it is missing.
            if (removeLineTerminator)
                generatedCode = CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
            // Kept, the code ends with a line break, which the C# generator doesn't write.
            else if (!CodeRush.StrUtil.EndsWithLineTerminator(generatedCode))
                generatedCode += "\r\n";
            return generatedCode;
        }

        /// <summary>
        /// Gets the arguments if creation expression only based on language element.
        /// </summary>
        /// <param name="element">Language element where the arguments should be taken.</param>
        /// <returns>Argument expression collection.</returns>
        public static ExpressionCollection GetArgumentsCollection(LanguageElement element)
        {
            if (element == null)
                return null;
            // Attributes are checked before IHasArguments. Null, or an element without arguments,
            // gives null, which callers treat like having no arguments.
            if (element is DevExpress.CodeRush.StructuralParser.Attribute)
                return (element as DevExpress.CodeRush.StructuralParser.Attribute).Arguments;
            if (!(element is IHasArguments))
                return null;
            return ((IHasArguments)element).Arguments;
        }

        /// <summary>
        /// Gets the declaration of type by base element.
        /// </summary>
        /// <param name="element">Base element from where the declaration of type should be found.</param>
        /// <returns>The language element (type if found).</returns>
        public static LanguageElement GetDeclaration(LanguageElement element)
        {
            if (element == null)
                return null;
            // GetDeclaration is called with false, and an unresolved declaration gives null
            // instead of an exception.
            IElement decl = element.GetDeclaration(false);
            if (decl == null)
                return null;
            return decl.ToLanguageElement();
        }

        /// <summary>
        /// Gets the insertion point of the declared while standing in of the base element.
        /// </summary>
        /// <param name="element">The base element.</param>
        /// <param name="declareObject">The declare object enum.</param>
        /// <returns>The point where the code is to be inserted.</returns>
        public static SourcePoint GetInsertionPoint(LanguageElement element, DeclareObject declareObject)
        {
            string declarationCode = string.Empty;
            // An empty declaration text is passed in, and the line-break adjustments
            // GetInsertionPoint makes to it are discarded.
            return GetInsertionPoint(element, declareObject, ref declarationCode);
        }

        private static SourcePoint GetInsertionPointAboveOrBelowElement(LanguageElement element, ref string declarationCode)
        {
            if (element == null)
                return SourcePoint.Empty;

            // For "above", the point is the start of the element's full block range, so any
            // leading comments stay below the new code. For "below", the point is the end of that
            // range. Any other position gives an empty point.
            switch (GetNewTypePosition(element))
            {
                case NewTypePosition.CurrentFileAbove:
                    return element.GetFullBlockRange().Start;
                case NewTypePosition.CurrentFileBelow:
                    // When inserting below, the text gains a leading line break and loses a
                    // trailing one, so it starts on its own line right after the element's last
                    // character.
                    declarationCode = "\r\n" + declarationCode;

                    if (CodeRush.StrUtil.EndsWithLineTerminator(declarationCode))
                        declarationCode = CodeRush.StrUtil.RemoveLastLineTerminator(declarationCode);
                    return element.GetFullBlockRange().End;
            }

            return SourcePoint.Empty;
        }

        public static NewTypePosition GetNewTypePosition(LanguageElement element)
        {
            // Nested types always put the new type below them. Everything else follows the stored
            // NewTypePosition option.
            ITypeElement typeEl = element as ITypeElement;
            if (typeEl != null && typeEl.IsNestedType)
                return NewTypePosition.CurrentFileBelow;

            return TypeDeclarationOptions.NewTypePosition;
        }
        /// <summary>
        /// Gets the insertion point of the declared while standing in of the base element.
        /// </summary>
        /// <param name="element">The base element.</param>
        /// <param name="declareObject">The declare object enum.</param>
        /// <param name="declarationCode">The code to insert. Used to decide where to put declaration (not for type declaration).</param>
        /// <returns>The point where the code is to be inserted.</returns>
        public static SourcePoint GetInsertionPoint(LanguageElement element, DeclareObject declareObject, ref string declarationCode)
        {
            // Validity check
            if (element == null)
                return SourcePoint.Empty;
            switch (declareObject)
            {
                // ---- Types: above type declaration ----
                case DeclareObject.Delegate:
                case DeclareObject.Class:
                case DeclareObject.ClassWithProperties:
                case DeclareObject.Struct:
                case DeclareObject.StructWithProperties:
                case DeclareObject.Interface:
                case DeclareObject.Enum:
                case DeclareObject.Attribute:
                case DeclareObject.EventArgsDescendant:
                case DeclareObject.Type:
                    {
                        // New types go next to the enclosing type. Without one, they go next to
                        // the element if it is itself a type, then next to the enclosing member,
                        // then at the start of the enclosing namespace's code block, and finally
                        // next to the enclosing code element.
                        LanguageElement typeDeclaration = element.GetParentTypeDeclaration();
                        if (typeDeclaration == null)
                        {
                            typeDeclaration = element as TypeDeclaration;
                        }
                        if (typeDeclaration == null)
                        {
                            LanguageElement method = element.GetParentMethodOrPropertyOrEvent();
                            if (method == null)
                            {

                                // Point before Namespace.
                                SourcePoint insertionPoint = SourcePoint.Empty;
                                Namespace ns = element.GetParentNamespace();
                                if (ns != null)
                                {
                                    // GetCodeBlockStart fills insertionPoint by ref with the start
                                    // of the namespace body.
                                    CodeRush.Language.GetCodeBlockStart(ns, ref insertionPoint);
                                    return insertionPoint;
                                }
                                else
                                {
                                    return GetInsertionPointAboveOrBelowElement(element.GetParent(LanguageElementType.CodeElement), ref declarationCode);
                                }
                            }
                            else
                            {
                                return GetInsertionPointAboveOrBelowElement(method, ref declarationCode);
                            }
                        }
                        else
                        {
                            return GetInsertionPointAboveOrBelowElement(typeDeclaration, ref declarationCode);
                        }
                    }
                // descendant types
                case DeclareObject.Descendant:
                case DeclareObject.DescendantVirtual:
                case DeclareObject.Implementor:
                case DeclareObject.ImplementorExplicit:
                case DeclareObject.BaseClass:
                    {
                        // if C++ - insert inside class/struct declaration
                        LanguageElement typeDecl = element as TypeDeclaration;
                        // Falls back from the element itself to its enclosing type, and then to
                        // the element itself when it is inside no type.
                        if (typeDecl == null)
                        {
                            typeDecl = element.GetParentTypeDeclaration() as TypeDeclaration;
                        }
                        if (typeDecl == null)
                        {
                            typeDecl = element;
                        }

                        // In C++, descendants and implementors are inserted at the end of the
                        // type's full block. BaseClass follows the normal above/below rule.
                        if (CodeRush.Language.IsCPlusPlus && declareObject != DeclareObject.BaseClass)
                        {
                            return typeDecl.GetFullBlockRange().End;
                        }
                        return GetInsertionPointAboveOrBelowElement(typeDecl, ref declarationCode);
                    }
                // ---- Code: local declaration before last usage ----
                case DeclareObject.Local:
                case DeclareObject.LocalImplicit:
                    {
                        // With two or more uses, the common parents of consecutive uses are folded
                        // into one. A later common parent replaces the current one only when it
                        // encloses it, so the result covers every use. Uses in both branches of an
                        // if, for example, give the if statement.
                        LanguageElementCollection partRefs = FindAllElementReferencesByName(element);
                        if (partRefs.Count > 1)
                        {
                            LanguageElement commonParent = null;
                            for (int loop = 1; loop < partRefs.Count; loop++)
                            {
                                LanguageElement reference = partRefs[loop - 1];
                                LanguageElement nextRef = partRefs[loop];
                                LanguageElement aCommonParent = CodeRush.Source.GetCommonParent(reference, nextRef);
                                if (commonParent == null)
                                {
                                    commonParent = aCommonParent;
                                }
                                else
                                {
                                    if (aCommonParent != commonParent)
                                    {
                                        // If one of two parents is parent for another
                                        if (aCommonParent.Parents(commonParent))
                                        {
                                            commonParent = aCommonParent;
                                        }
                                    }
                                }
                            }
                            if (commonParent != null)
                            {
                                // When the common parent is the member or accessor itself, the
                                // declaration goes before its first node, at the top of its body.
                                if ((commonParent is Member) || (commonParent is Accessor))
                                {
                                    return (commonParent.Nodes[0] as LanguageElement).Range.Start;
                                }
                                // When the common parent is a statement, the declaration goes
                                // before that statement. The exception is when every use lies
                                // inside its delimited block: then it goes before the block's
                                // first node.
                                if (commonParent is Statement)
                                {
                                    // Check if the first node is empty to use its position.
                                    // This occurs in languages where a visual indicator does not exist
                                    // such as in Visual Basic.NET ("If ... Then" does not have a matching "End If")
                                    DelimiterCapableBlock dlgBlock = commonParent as DelimiterCapableBlock;
                                    if (dlgBlock != null)
                                    {
                                        bool allInDelimitedBlock = true;
                                        for (int i = 0; i < partRefs.Count; i++)
                                        {
                                            SourceRange refRange = partRefs[i].Range;
                                            SourceRange blockRange = dlgBlock.BlockCodeRange;
                                            if (!blockRange.Contains(refRange))
                                            {
                                                allInDelimitedBlock = false;
                                                break;
                                            }
                                        }
                                        if (allInDelimitedBlock)
                                        {
                                            // The node is empty (like "TRY" has no "")
                                            return (commonParent.Nodes[0] as LanguageElement).Range.Start;
                                        }
                                    }
                                    return commonParent.Range.Start;
                                }
                                else
                                {
                                    // For any other common parent, the declaration goes before the
                                    // nearest enclosing statement or variable. If there is none,
                                    // the single-use logic below runs.
                                    commonParent = commonParent.GetParentStatementOrVariable();
                                    if (commonParent != null)
                                    {
                                        return commonParent.Range.Start;
                                    }
                                }
                            }
                        }
                        // Find starting point (1)
                        LanguageElement anElement = element.GetParentStatementOrVariable();
                        // Single use, or no usable common parent: the insertion point is found
                        // from the statement or variable containing the element.
                        if (anElement != null)
                        {
                            // Find starting point - turn back while chain of statemetns with childs, belonging
                            // to chain, start from.
                            LanguageElement parentStatement = anElement.Parent;

                            // Find starting point (2) - Turn back a little if this statement is on sub-level
                            //    (e. g. 'var = this.method(1);')
                            if (anElement.IsDetailNode)
                            {
                                return parentStatement.Range.Start;
                            }

                            if (parentStatement is If && parentStatement.StartLine == parentStatement.EndLine)
                            {
                                // Issue of points for one-line if statement
                                return parentStatement.Range.Start;
                            }

                            // Find starting point (3) - If statement above has code block or something else -
                            //    turn back while we can to have something like next:
                            // if(var == 1 || var == 3) { foo(); } else var = val; <-- usage start from here
                            // .............................................. ^
                            if (!(HasDelimitedBlock(parentStatement)) && !(parentStatement is Case))
                            {
                                // Break if next parent is not statement (avoid multiple words and Method as Parent issue)!
                                bool currentStatementCompletesPrevious = false;

                                LanguageElement insPoint = parentStatement;
                                // The walk goes outward through parents that lack a delimited
                                // block, and back through previous siblings when a statement
                                // completes the previous one, as else does after if. The last
                                // visited node is remembered, and the walk stops at a braced block
                                // or at the top.
                                while ((parentStatement != null) && (!HasDelimitedBlock(parentStatement) || parentStatement.CompletesPrevious))
                                {
                                    insPoint = parentStatement;
                                    currentStatementCompletesPrevious = parentStatement.CompletesPrevious;

                                    parentStatement = currentStatementCompletesPrevious ? parentStatement.PreviousCodeSibling : parentStatement.Parent;
                                }
                                // A stop reached through a completing statement means the chain
                                // started at the block found, so the declaration goes before it.
                                // Otherwise it goes before the outermost statement visited.
                                if (parentStatement != null && currentStatementCompletesPrevious)
                                {
                                    // Set Insertion Point for particular situation when if..else is 1st statement
                                    //    in method / etc:
                                    // (...)
                                    // if(var == 1 || var == 3)
                                    // {
                                    //   foo();
                                    // }
                                    // else    <-- This check has been added to find insertion of 'type var;' in this situation
                                    //   ab = cd;
                                    // void test() { /* insert 'type var;' here*/
                                    // ___________________________________________/^
                                    return parentStatement.Range.Start;
                                }
                                else
                                {
                                    // No if..else, else, etc
                                    return insPoint.Range.Start;
                                }
                            }
                            // Here the parent has a delimited block or is a case. The loop steps
                            // back over siblings that complete a previous statement, so the
                            // declaration lands before the whole if/else chain. Running out of
                            // siblings gives an empty point.
                            while (anElement != null)
                            {
                                if (!anElement.CompletesPrevious)
                                {
                                    break;
                                }
                                anElement = anElement.PreviousCodeSibling;
                            }
                            if (anElement == null)
                            {
                                return SourcePoint.Empty;
                            }
                            return anElement.Range.Start;
                        }
                        else
                        {
                            // If we could not find anElement (because of a Method Declaration
                            // or some other situation), set anElement to the Statement
                            // under which the cursor lies, if such an element exists.
                            LanguageElement anchorElement = element.GetParentParentingStatement();
                            // if we could, insert where cursor is, since the Type must be declared
                            // above the method where cursor is.

                            if (anchorElement != null)
                            {
                                // Code like:
                                // some statement ..
                                // if (something == something) <-- FND stops here since it thinks we are in a statement
                                // {                           <-- However, the user can continue typing variables
                                //                             <-- and expect the Type to go above the If!
                                //                             <-- So compensate by going to the start of If/Method/etc.
                                return anchorElement.Range.Start;
                            }
                            else
                            {
                                // If no statement existed under the cursor, set the start to where
                                // the cursor originally was.
                                return element.Range.Start;
                            }
                        }
                    }
                // ---- Code: field insertion above type declaration ----
                case DeclareObject.Field:
                case DeclareObject.FieldReadOnly:
                    {
                        // Without an enclosing type, a field goes before the enclosing member or
                        // the enclosing initialized variable.
                        TypeDeclaration typeDeclaration = element.GetParentTypeDeclaration() as TypeDeclaration;
                        if (typeDeclaration == null)
                        {
                            Member member = element.GetParentMethodOrPropertyOrEvent() as Member;
                            if (member != null)
                            {
                                return member.Range.Start;
                            }
                            else
                            {
                                BaseVariable var = element.GetParent(LanguageElementType.InitializedVariable) as BaseVariable;
                                if (var != null)
                                {
                                    return var.Range.Start;
                                }
                            }
                        }
                        // Alphabetical placement ignores case when the language is not
                        // case-sensitive.
                        bool isAlphabTmp = !CodeRush.Language.IsCaseSensitive;
                        LanguageElement fieldToCheck = null;
                        DeclareFieldPosition insertionPosition = DeclareLocalPlugIn.Options.InsertionPosition;
                        // AtTop inserts before the first field. Alphabetically inserts before the
                        // first field whose name sorts after the new one, so with fields apple and
                        // cherry, banana goes before cherry. If no field matches, the loop ends
                        // with fieldToCheck on the last field, and the code goes after it.
                        foreach (LanguageElement field in typeDeclaration.AllFields)
                        {
                            fieldToCheck = field;

                            if (insertionPosition == DeclareFieldPosition.AtTop)
                                return field.GetFullBlockRange().Start;

                            if (insertionPosition == DeclareFieldPosition.Alphabetically)
                                if (String.Compare(field.Name, element.Name, isAlphabTmp) > 0)
                                    return field.GetFullBlockRange().Start;
                        }

                        if (fieldToCheck != null)
                        {
                            // Used since node NextSibling property returns node that has no value in text view.
                            LanguageElement sibling = fieldToCheck.NextSibling;

                            // When the field is the type's last node, the code goes at the end of
                            // its block, forced to start with a line break and stripped of its
                            // trailing one.
                            bool isLastNode = (sibling == null);
                            var fieldToCheck_blockRange = fieldToCheck.GetFullBlockRange();
                            if (isLastNode)
                            {
                                if (!declarationCode.StartsWith("\r\n"))
                                {
                                    declarationCode = "\r\n" + CodeRush.StrUtil.RemoveTrailingLineTerminator(declarationCode);
                                }
                                return fieldToCheck_blockRange.End;
                            }
                            else
                            {
                                var nextNode_blockRange = sibling.GetFullBlockRange();

                                // The column to reuse is the smaller of the field's start column
                                // and the next node's start column. HasLeadingText then checks the
                                // line after the field for text before that column.
                                int lastNodeStart = nextNode_blockRange.Start.Offset;
                                int lastNodeEnd = fieldToCheck_blockRange.Start.Offset;

                                if (lastNodeEnd > lastNodeStart)
                                    lastNodeEnd = lastNodeStart;

                                int testLine = fieldToCheck_blockRange.End.Line + 1;
                                // If that line has text before the column, the code goes right
                                // after the field with a leading break. Otherwise it becomes a
                                // whole line at that column: the leading break is removed and a
                                // trailing break is ensured.
                                if (HasLeadingText(testLine, lastNodeEnd))
                                {
                                    if (!declarationCode.StartsWith("\r\n"))
                                    {
                                        declarationCode = "\r\n" + CodeRush.StrUtil.RemoveTrailingLineTerminator(declarationCode);
                                    }
                                    return fieldToCheck.Range.End;
                                }
                                else
                                {
                                    declarationCode = CodeRush.StrUtil.RemoveLeadingLineTerminator(declarationCode);
                                    if (!declarationCode.EndsWith("\r\n"))
                                    {
                                        declarationCode += "\r\n";
                                    }
                                    return new SourcePoint(testLine, lastNodeEnd);
                                }
                            }
                        }
                        else
                        {
                            // Without fields, leading comments and XML doc nodes are skipped. With
                            // nothing left, the code goes before the enclosing member. If the
                            // first real node is InitializeComponent, it goes at the type's code
                            // block start; otherwise it goes before the first node.
                            LanguageElement element1 = (LanguageElement)typeDeclaration.Nodes[0];
                            while ((element1 is DevExpress.CodeRush.StructuralParser.Comment) || (element1 is DevExpress.CodeRush.StructuralParser.XmlNode))
                                element1 = element1.NextNode;
                            if (element1 == null)
                            {
                                return element.GetParentMethodOrPropertyOrEvent().Range.Start;
                            }
                            else
                            {
                                if (element1.Name == STR_InitializeComponent)
                                {
                                    // Insert into VS.NET "special method"
                                    SourcePoint startOfInitCompML = element1.Range.Start;
                                    CodeRush.Language.GetCodeBlockStart(typeDeclaration, ref startOfInitCompML);
                                    return startOfInitCompML;
                                }
                                else
                                {
                                    // Return start of first node
                                    return element1.Range.Start;
                                }
                            }
                        }
                    }
                // Declare kinds not listed above, such as methods or events, have no insertion
                // point here.
                default:
                    return SourcePoint.Empty;
            }
        }

        public static LanguageElement GetThrowStatement()
        {
            // Neither text fields nor pre-placed caret commands are used, so the snippet gets its
            // own caret and block anchor.
            return GetThrowStatement(false, false);
        }

        public static LanguageElement GetThrowStatement(bool hasCaretAndAnchorCommands)
        {
            return GetThrowStatement(false, hasCaretAndAnchorCommands);
        }

        public static LanguageElement GetThrowStatement(bool useTextFields, bool hasCaretAndAnchorCommands)
        {
            // Native C++ gets an empty snippet, so its stubs have no body text.
            if (CodeRush.Language.IsNativeCPlusPlus)
                return new SnippetCodeElement("");
            Throw ret = new Throw();

            TypeReferenceExpression exTypeRef = new TypeReferenceExpression("NotImplementedException");

            // Managed C++ needs the managed form of object creation. Every other language builds a
            // regular creation of NotImplementedException.
            if (CodeRush.Language.IsCPlusPlus)
                ret.Expression = new ManagedObjectCreationExpression(exTypeRef);
            else
                ret.Expression = new ObjectCreationExpression(exTypeRef);

            // The throw is rendered to text first, so text commands can wrap it. With
            // useTextFields, final-target start and end markers surround it. Otherwise a caret and
            // block anchor select it, unless the caller has already placed them.
            string retCode = GenerateCode(ret);

            if (useTextFields)
                retCode = TextCommands.FinalTargetStart + retCode + TextCommands.FinalTargetEnd;
            else
                if (!hasCaretAndAnchorCommands)
                    retCode = TextCommands.Caret + retCode + TextCommands.BlockAnchor;

            // Languages other than C# get a trailing line break after the statement.
            if (!CodeRush.Language.IsCSharp)
                retCode += "\r\n";

            return new SnippetCodeElement(retCode);
        }

        /// <summary>
        /// Generates the declaration code of the type to declare.
        /// </summary>
        /// <param name="active">The active language element.</param>
        /// <param name="declareObject">The object to declare.</param>
        /// <returns>The code of the class declaration.</returns>
        public static string GetTypeDeclarationCode(LanguageElement active, DeclareObject declareObject)
        {
            LanguageElement resultType;
            List<string> nsReferences;
            // Delegates to the full overload and discards the resulting element and the namespace
            // list.
            return GetTypeDeclarationCode(active, declareObject, out resultType, out nsReferences);
        }

        private static MethodCall GenerateInitializeComponentMethodCall()
        {
            // For Windows Forms descendants: this call is passed to the constructor generator, and
            // the matching private void InitializeComponent method is added to the new type.
            return new MethodCall(new MethodReferenceExpression(STR_InitializeComponent));
        }

        private static Method GenerateInitializeComponentMethod()
        {
            Method initializeComponent = new Method(STR_InitializeComponent);
            initializeComponent.Visibility = MemberVisibility.Private;
            initializeComponent.MethodType = MethodTypeEnum.Void;
            return initializeComponent;
        }
        /// <summary>
        /// Generates the declaration code of the type to declare.
        /// </summary>
        /// <param name="activeElement">The active language element.</param>
        /// <param name="declareObject">The object to declare.</param>
        /// <param name="resultType">The declared type.</param>
        /// <param name="nsReferences">The namespaces referenced by the generated members.</param>
        /// <returns>The code of the class declaration.</returns>
        public static string GetTypeDeclarationCode(LanguageElement activeElement, DeclareObject declareObject, out LanguageElement resultType, out List<string> nsReferences)
        {
            resultType = null;
            nsReferences = new List<string>();

            LanguageElement languageElement = null;
            // Each branch adds one root element to this builder with a null parent, and the
            // builder's GenerateCode renders the result at the end. Without an active builder, an
            // empty string is returned.
            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
            if (elementBuilder == null)
                return string.Empty;
            bool isBodyAdded = false;

            string elementName = activeElement.Name;

            // Create code element.
            switch (declareObject)
            {
                case DeclareObject.Delegate:
                    {
                        bool standartParams;
                        // The delegate name is a link. With custom parameters it is also selected
                        // between a caret and a block anchor. With the standard sender/e pair, the
                        // caret already sits in e's type instead.
                        LanguageElementCollection list = GetDelegateParameters(activeElement, out standartParams);

                        // Delegate parameters should have link.
                        string activeTypeNameDelegate = TextCommands.Link(elementName);
                        activeTypeNameDelegate = standartParams ? activeTypeNameDelegate : TextCommands.Caret + activeTypeNameDelegate + TextCommands.BlockAnchor;
                        languageElement = elementBuilder.AddDelegateDefinition(null, activeTypeNameDelegate, list);

                        // The return type is taken from the anonymous method the delegate is
                        // assigned from, when one can be inferred.
                        TypeReferenceExpression tref = GetDelegateDefinitionType(activeElement);
                        if (tref != null)
                            (languageElement as DelegateDefinition).MemberTypeReference = tref;
                        // A single type argument on the reference makes the delegate generic over
                        // TEventArgs, matching the e parameter typed TEventArgs.
                        if (HasSingleGenericArgument(activeElement))
                        {
                            GenericModifier genericModifier = new GenericModifier(new TypeParameterCollection() { new TypeParameter(STR_TEventArgs) });
                            (languageElement as DelegateDefinition).SetGenericModifier(genericModifier);
                        }
                        break;
                    }

                case DeclareObject.Properties:
                case DeclareObject.Property:
                case DeclareObject.PropertyAutoImplemented:
                case DeclareObject.PropertyWithBackingStore:
                case DeclareObject.Setter:
                case DeclareObject.Getter:
                case DeclareObject.Class:
                case DeclareObject.StructWithProperties:
                case DeclareObject.EnumElement:
                case DeclareObject.EventArgsDescendant:
                default:
                    // Most kinds, including anything not listed elsewhere, build a class: a
                    // managed class in managed C++, otherwise a regular class. The visibility
                    // section, constructor, initializer properties and ancestor are then added in
                    // that order.
                    if (CodeRush.Language.IsCPlusPlus && !CodeRush.Language.IsNativeCPlusPlus)
                    {
                        ManagedClass mgdCls = new ManagedClass(elementName);
                        languageElement = elementBuilder.AddNode(null, mgdCls);
                    }
                    else
                        languageElement = elementBuilder.AddClass(null, elementName);
                    AddMemberVisibilitySpecifier(languageElement);
                    AddTypeConstructor(languageElement, activeElement, declareObject);
                    AddObjectInitializerProperties(languageElement, activeElement);
                    SetPrimaryAncestorType(languageElement, activeElement, declareObject);
                    break;
                // Same steps as the class branch. The ClassWithProperties kind makes
                // AddTypeConstructor also create auto-properties for the constructor parameters
                // and assign them.
                case DeclareObject.ClassWithProperties:
                    if (CodeRush.Language.IsCPlusPlus && !CodeRush.Language.IsNativeCPlusPlus)
                    {
                        ManagedClass mgdCls = new ManagedClass(elementName);
                        languageElement = elementBuilder.AddNode(null, mgdCls);
                    }
                    else
                        languageElement = elementBuilder.AddClass(null, elementName);
                    AddMemberVisibilitySpecifier(languageElement);
                    AddTypeConstructor(languageElement, activeElement, declareObject);
                    AddObjectInitializerProperties(languageElement, activeElement);
                    SetPrimaryAncestorType(languageElement, activeElement, declareObject);
                    break;
                // Struct uses the same steps with a struct node. AddTypeConstructor keeps a
                // parameterless struct constructor static outside C++.
                case DeclareObject.Struct:
                    if (CodeRush.Language.IsCPlusPlus && !CodeRush.Language.IsNativeCPlusPlus)
                    {
                        ManagedStruct mgdStruct = new ManagedStruct(elementName);
                        languageElement = elementBuilder.AddNode(null, mgdStruct);
                    }
                    else
                        languageElement = elementBuilder.AddStruct(null, elementName);
                    AddMemberVisibilitySpecifier(languageElement);
                    AddTypeConstructor(languageElement, activeElement, declareObject);
                    AddObjectInitializerProperties(languageElement, activeElement);
                    SetPrimaryAncestorType(languageElement, activeElement, declareObject);
                    break;
                case DeclareObject.Interface:
                    {
                        // An interface gets only a caret inside, with no constructor or ancestor.
                        Interface iface = new Interface(elementName);
                        AddCaretNodeInside(iface);
                        languageElement = elementBuilder.AddNode(null, iface);
                        break;
                    }
                case DeclareObject.Enum:
                    {
                        Enumeration element = new Enumeration(elementName);
                        if (activeElement is ElementReferenceExpression)
                        {
                            LanguageElement enumParent = activeElement.Parent;
                            // When the active reference is the qualifier of its parent, as the
                            // Color in Color.Red, the enum starts with Red as its first member.
                            // Otherwise it gets only a caret.
                            if (enumParent is IHasQualifier && ((IHasQualifier)enumParent).Qualifier == activeElement)
                            {
                                AddEnumElementNode(element, enumParent);
                            }
                            else
                            {
                                AddCaretNodeInside(element);
                            }
                        }
                        else
                        {
                            AddCaretNodeInside(element);
                        }
                        languageElement = elementBuilder.AddNode(null, element);
                        break;
                    }
                case DeclareObject.Attribute:
                    {
                        // When the active element is not an attribute usage, this branch adds
                        // nothing and languageElement stays null. Otherwise the class inherits
                        // from Attribute, its constructor takes the positional arguments, and
                        // named arguments become properties.
                        if (!(activeElement is DevExpress.CodeRush.StructuralParser.Attribute))
                            break;
                        if (CodeRush.Language.IsCPlusPlus && !CodeRush.Language.IsNativeCPlusPlus)
                        {
                            ManagedClass mgdCls = new ManagedClass(elementName);
                            languageElement = elementBuilder.AddNode(null, mgdCls);
                        }
                        else
                            languageElement = elementBuilder.AddClass(null, elementName);
                        ((Class)languageElement).PrimaryAncestorType = new TypeReferenceExpression("Attribute");
                        AddAttributeTargetsAttribute(languageElement, AttributeTargets.Class);
                        AddMemberVisibilitySpecifier(languageElement);
                        AddTypeConstructor(languageElement, activeElement, declareObject);
                        AddTypePropertiesFromNamedParameters(languageElement, activeElement);
                        break;
                    }
                case DeclareObject.Descendant:
                case DeclareObject.DescendantVirtual:
                case DeclareObject.Implementor:
                case DeclareObject.ImplementorExplicit:
                case DeclareObject.BaseClass:
                    {
                        // The base type is the active element itself or the declaration its
                        // reference resolves to. When neither is a type, null is returned instead
                        // of code.
                        ITypeElement activeTypeElement = activeElement as ITypeElement;
                        if (activeTypeElement == null)
                            activeTypeElement = activeElement.GetDeclaration(false) as ITypeElement;
                        if (activeTypeElement == null)
                            return null;

                        string realTypeName = GetDescendantTypeName(activeTypeElement, elementName, declareObject);
                        // The derived name is made unique within the active element's namespace.
                        // activeTypeName keeps the plain name for destructor naming, while the
                        // declared name is wrapped in a caret, a multi-link and a block anchor.
                        realTypeName = NameCollision.GetUniqueNameInsideScope(activeElement.GetParentNamespace(), realTypeName);
                        string activeTypeName = realTypeName;
                        realTypeName = TextCommands.Caret + TextCommands.MultiLink(realTypeName) + TextCommands.BlockAnchor;
                        if (CodeRush.Language.IsCPlusPlus && activeElement is ManagedClass)
                        {
                            ManagedClass mgdCls = new ManagedClass(realTypeName);
                            languageElement = elementBuilder.AddNode(null, mgdCls);
                        }
                        else
                            languageElement = elementBuilder.AddClass(null, realTypeName);
                        AddMemberVisibilitySpecifier(languageElement);
                        // Generic parameters are set before the ancestor is added, because
                        // AddTypePrimaryAncestor may copy them from the new type's generic
                        // modifier.
                        AddTypeGenericArguments(languageElement, activeElement);

                        // isBodyAdded stops the generic-arguments step after the switch from
                        // running a second time for this branch.
                        isBodyAdded = true;

                        // BaseClass gets no ancestor, no copied constructors and no member stubs.
                        // It only receives the placeholder constructor below.
                        if (declareObject != DeclareObject.BaseClass)
                            AddTypePrimaryAncestor(languageElement as TypeDeclaration, activeTypeElement);

                        // C++: make the class/struct visibility the same as base. Can be a interface or a class. If a class it could be
                        // private, protected or public - simple copy the visibility level
                        ((Class)languageElement).Visibility = activeTypeElement.Visibility;

                        // When the base has constructors, matching constructors are generated and
                        // stripped of caret, anchor and marker commands, so the template keeps
                        // only the type name's selection. Leading line breaks are trimmed. For
                        // Form descendants, each constructor calls InitializeComponent, and that
                        // method is added.
                        IElementCollection ctrCollection = SourceModelUtils.GetConstructors(activeTypeElement, false);
                        if (declareObject != DeclareObject.BaseClass && ctrCollection != null && ctrCollection.Count > 0)
                        {
                            bool isForm = activeTypeElement.Is("System.Windows.Forms.Form");
                            LanguageElementCollection callBefore = isForm ? new LanguageElementCollection { GenerateInitializeComponentMethodCall() } : null;

                            string cs = MissingConstructorsHelper.GetConstructorsCode(ctrCollection, languageElement as TypeDeclaration, callBefore);
                            cs = cs.Replace(TextCommands.Caret, string.Empty);
                            cs = cs.Replace(TextCommands.BlockAnchor, string.Empty);
                            cs = cs.Replace(TextCommands.Marker, string.Empty);

                            languageElement.AddNode(new SnippetCodeElement(cs.TrimStart('\r', '\n')));

                            if (isForm)
                                languageElement.AddNode(GenerateInitializeComponentMethod());
                        }
                        else
                        {
                            // Add constructor none the less to show caret
                            AddTypeConstructor(languageElement, null, declareObject);
                        }

                        // Add members as normal or explicit implementation
                        if (declareObject != DeclareObject.BaseClass)
                        {
                            // Members are stubbed with the plain type name, and namespaces cut
                            // from their types are collected into nsReferences.
                            AddTypeMemberImplementations(languageElement, activeTypeElement, declareObject, activeTypeName, nsReferences);
                        }
                        break;
                    }
            }
            // Add generic part.
            if (!isBodyAdded)
                AddTypeGenericArguments(languageElement, activeElement);

            // Make new type with visibility from the current active type.
            if ((languageElement is TypeDeclaration) && !(activeElement is TypeDeclaration))
            {
                (languageElement as TypeDeclaration).Visibility = CodeRush.CodeStyle.ScopeType;
            }
            else if (languageElement is DelegateDefinition)
            {
                (languageElement as DelegateDefinition).Visibility = CodeRush.CodeStyle.ScopeType;
            }

            // Before this point, a type not declared from an existing type declaration, and any
            // delegate, took the code style's scope visibility. resultType is null for branches
            // that built nothing.
            resultType = languageElement;
            string generatedCode = elementBuilder.GenerateCode();
            // C++ output gets a trailing line break when it lacks one.
            if (CodeRush.Language.IsCPlusPlus && !CodeRush.StrUtil.EndsWithLineTerminator(generatedCode))
                generatedCode = generatedCode + "\r\n";

            return generatedCode;
        }

        private static void AddAttributeTargetsAttribute(LanguageElement typeElement, AttributeTargets attributeTargets)
        {
            return;
        }

        public static bool IsParentedByInitializers(IElement element, IUsingStatement statement)
        {
            // True when the element lies within any of the using statement's initializers, that
            // is, in the resource part instead of the body.
            if (element == null || statement == null || statement.Initializers == null)
                return false;

            foreach (IElement item in statement.Initializers)
            {
                if (element.IsParentedBy(item))
                    return true;
            }

            return false;
        }

        private static void SetPrimaryAncestorType(LanguageElement type, LanguageElement activeRef, DeclareObject declareObject)
        {
            TypeDeclaration declaration = type as TypeDeclaration;
            if (declaration == null)
                return;

            // Cases are tried in priority order, and the first one that sets an ancestor returns:
            // EventArgs descendant, a reference inside a catch condition, an attribute-variable
            // initializer whose member type has one type argument, a type argument of a creation,
            // a using resource, and then the type expected at a creation.
            if (declareObject == DeclareObject.EventArgsDescendant)
            {
                declaration.PrimaryAncestorType = new TypeReferenceExpression(CodeRush.Source.StripNamespace(STR_SystemEventArgs));
                return;
            }

            #region Checks for exceptions

            // Exception
            if (activeRef.GetParent(LanguageElementType.CatchCondition) != null)
            {
                // A reference inside a catch condition makes the new type derive from Exception,
                // written without its namespace.
                declaration.PrimaryAncestorType = new TypeReferenceExpression(CodeRush.Source.StripNamespace("System.Exception"));
                return;
            }

            // in initialization
            if (activeRef.GetParent(LanguageElementType.AttributeVariableInitializer) != null)
            {
                // The enclosing method or property must have a generic type with exactly one
                // argument, which is cloned as the ancestor. A member returning IList<Animal>, for
                // example, makes the new type derive from Animal.
                Member member = activeRef.GetParentMethodOrProperty() as Member;
                if (member != null)
                {
                    TypeReferenceExpression typeRef = member.MemberTypeReference;
                    if (typeRef != null && typeRef.IsGeneric && typeRef.TypeArguments.Count == 1)
                    {
                        declaration.PrimaryAncestorType = typeRef.TypeArguments[0].Clone() as TypeReferenceExpression;
                        return;
                    }
                }
            }
            // as type arg in creation exp
            else if (activeRef.GetParent(LanguageElementType.TypeReferenceList) != null)
            {
                // The creation that owns the type reference list must have an object type with
                // exactly one type argument, and a clone of that argument becomes the ancestor.
                ObjectCreationExpression creationExp = activeRef.GetParent(LanguageElementType.TypeReferenceList).Parent as ObjectCreationExpression;
                if (creationExp != null)
                {
                    TypeReferenceExpression typeRef = creationExp.ObjectType;
                    if (typeRef != null && typeRef.TypeArguments != null
                        && typeRef.TypeArguments.Count == 1)
                    {
                        declaration.PrimaryAncestorType = typeRef.TypeArguments[0].Clone() as TypeReferenceExpression;
                        return;
                    }
                }
            }
            // using (var x = new Xyz())
            else
            {
                UsingStatement activeStatement = activeRef.GetParent(LanguageElementType.Statement) as UsingStatement;
                if (activeStatement != null && IsParentedByInitializers(activeRef, activeStatement))
                {
                    // A type created as a using resource implements IDisposable and gets a public
                    // Dispose method. Visual Basic spells its return type as Void.
                    declaration.PrimaryAncestorType = new TypeReferenceExpression(CodeRush.Source.StripNamespace("System.IDisposable"));

                    // add Dispose method
                    Method dispose = CodeRush.Language.GetActiveElementBuilder().BuildMethod((CodeRush.Language.IsBasic) ? "Void" : "void", "Dispose");
                    dispose.Visibility = MemberVisibility.Public;
                    ((LanguageElement)declaration).AddNode(dispose);
                    return;
                }
                else
                {
                    if (activeRef.GetParent(LanguageElementType.ObjectCreationExpression) != null)
                    {
                        // The type expected at the creation site is taken from
                        // CodeMod.GetElementType. It is ignored when empty, equal to the
                        // reference's own name, or object, object^ or void in any letter case.
                        string className = CodeRush.CodeMod.GetElementType(activeRef);
                        string lowerClassName = (className ?? string.Empty).ToLower();



                        if (!string.IsNullOrEmpty(className) && className != activeRef.Name
                          && lowerClassName != "object" && lowerClassName != "object^" && lowerClassName != "void")
                        {
                            ITypeElement classElement = CodeRush.Source.FindType(className);

                            // add interfaces
                            if (classElement is IInterfaceElement)
                            {
                                // An interface becomes a secondary ancestor, and each of its
                                // members is implemented in the new type. Visual Basic properties
                                // are implemented explicitly and without the default
                                // implementation.
                                declaration.AddSecondaryAncestorType(new TypeReferenceExpression(className));
                                foreach (IElement item in classElement.Members)
                                {
                                    IMemberElement interfaceMember = item as IMemberElement;
                                    if (interfaceMember != null)
                                    {
                                        // wrong for props
                                        bool isPropForVB = false;
                                        bool isDefFormPathImpliment = true;
                                        if ((interfaceMember is IPropertyElement) && CodeRush.Language.IsBasic)
                                        {
                                            isPropForVB = true;
                                            isDefFormPathImpliment = false;// defImplement for vb isn't not correct
                                        }
                                        Member classMember = SourceModelUtils.ImplementMember(new MemberImplementationArgs(declaration,
                                          interfaceMember, true, isPropForVB, isDefFormPathImpliment));
                                        if (classMember != null)
                                        {
                                            ((LanguageElement)declaration).AddNode(classMember);
                                        }
                                    }
                                }
                            }
                            else if (classElement != null)
                            {
                                // A class becomes the primary ancestor only when it is not sealed
                                // and not a primitive type.
                                if (!classElement.IsSealed)
                                {
                                    if (!PrimitiveTypeUtils.IsPrimitiveType(classElement.FullName))
                                        declaration.PrimaryAncestorType = new TypeReferenceExpression(className);
                                }
                            }

                        }
                    }
                }
                // If the declaration is from a generic type declared inside a method...
                SetAncestorTypesFromTypeArgumentConstraints(declaration, activeRef);
            }

            #endregion
        }

        /// <summary>
        /// Based on method declaration of generics find ancestors of the type to declare
        /// </summary>
        /// <param name="typeToDeclare">The type that should be declared</param>
        /// <param name="activeRef">The type declaration found under the caret.</param>
        private static bool SetAncestorTypesFromTypeArgumentConstraints(TypeDeclaration typeToDeclare, LanguageElement activeRef)
        {
            // Called last on the final path, so constraint-derived ancestors can replace a primary
            // ancestor set just before. For Foo in Repo<Foo>, Foo's position selects the matching
            // type parameter of Repo's declaration, and that parameter's named constraints become
            // ancestors.
            if (typeToDeclare == null)
                return false;

            // is type of param from generic method
            TypeReferenceExpression typeReference = activeRef as TypeReferenceExpression;
            if (typeReference == null || !typeReference.IsTypeArgument)
                return false;

            TypeReferenceExpression activeTypeReference = activeRef.Parent as TypeReferenceExpression;
            if (activeTypeReference == null || activeTypeReference.TypeArguments == null)
                return false;
            // The position is found by reference identity in the parent's argument list, and a
            // reference not found there gives false.
            int typeArgPos = activeTypeReference.TypeArguments.IndexOf(typeReference);
            if (typeArgPos < 0)
                return false;

            ITypeElement soureDeclType = activeRef.Parent.GetDeclaration() as ITypeElement;
            if (soureDeclType == null)
                return false;

            // A position beyond the declaration's type parameter count means the reference and the
            // declaration disagree, so nothing is set.
            if (soureDeclType.TypeParameters == null || typeArgPos >= soureDeclType.TypeParameters.Count)
                return false;

            ITypeParameter typeParam = soureDeclType.TypeParameters[typeArgPos];
            if (typeParam == null)
                return false;

            var typeConstrs = GetNamedTypeParameterConstraints(typeParam.Constraints);
            if (typeConstrs == null)
                return false;

            // The first constraint becomes the primary ancestor and the rest become secondary, in
            // order. A first constraint that cannot be converted still counts as used, so every
            // later one then becomes secondary.
            bool isFirst = true;
            foreach (var typeConstr in typeConstrs)
            {
                var typeRef = typeConstr.TypeReference;
                if (typeRef == null)
                {
                    isFirst = false;
                    continue;
                }

                TypeReferenceExpression langTypeRef = typeRef.ToLanguageElement() as TypeReferenceExpression;

                if (langTypeRef == null)
                {
                    isFirst = false;
                    continue;
                }

                if (isFirst)
                {
                    typeToDeclare.PrimaryAncestorType = langTypeRef;
                    isFirst = false;
                }
                else
                    typeToDeclare.AddSecondaryAncestorType(langTypeRef);
            }

            return true;
        }

        /// <summary>The constraints that name a type (where T : Base, IFace), in their order; null without constraints.</summary>
        private static List<INamedTypeParameterConstraint> GetNamedTypeParameterConstraints(ITypeParameterConstraintCollection constraints)
        {
            if (constraints == null)
                return null;
            List<INamedTypeParameterConstraint> result = new List<INamedTypeParameterConstraint>();
            // Only constraints that name a type are kept, in their original order.
            for (int i = 0; i < constraints.Count; i++)
            {
                INamedTypeParameterConstraint named = constraints[i] as INamedTypeParameterConstraint;
                if (named != null)
                    result.Add(named);
            }
            return result;
        }

        private static void AddTypePropertiesFromNamedParameters(LanguageElement type, LanguageElement active)
        {
            // Validity check
            if (!(active is DevExpress.CodeRush.StructuralParser.Attribute))
                return;
            // Each named argument, whether an assignment or an attribute variable initializer,
            // yields one public property. Positional arguments are skipped.
            bool setPropsAsAutoImplemented = CanUseAutoProperties;
            ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
            foreach (Expression arg in GetArgumentsCollection(active))
            {
                LanguageElement varInitializer = arg as AssignmentExpression;
                if (varInitializer == null)
                    varInitializer = arg as AttributeVariableInitializer;
                if (varInitializer != null)
                {
                    // The property type is inferred from the initializer, and its name is the
                    // initializer's name or the left side of the assignment.
                    string elementType = CodeRush.CodeMod.GetElementType(varInitializer);
                    string name = varInitializer is AttributeVariableInitializer ? varInitializer.Name :
                      ((AssignmentExpression)varInitializer).LeftSide.Name;
                    Property prop = elementBuilder.BuildProperty(elementType, name);
                    if (setPropsAsAutoImplemented)
                    {
                        prop.AddNode(new Get());
                        prop.AddNode(new Set());
                        prop.IsAutoImplemented = true;
                    }
                    else
                    {
                        // Without auto-properties, a private backing field named by the
                        // FormatFieldName provider and made unique within the type is added before
                        // the property. The getter returns that field and the setter assigns it.
                        string fieldNameInitial = CodeRush.Strings.Get("FormatFieldName", name);
                        string fieldName = NameCollision.GetUniqueNameInsideScope(type, fieldNameInitial);
                        Variable field = elementBuilder.BuildVariable(elementType, fieldName);
                        field.Visibility = MemberVisibility.Private;
                        type.AddNode(field);
                        Get get = new Get();
                        get.AddNode(new Return(new SnippetExpression(fieldName)));
                        Set set = new Set();
                        BaseVariable impvar = set.ImplicitVariable;
                        // The setter assigns from the set accessor's implicit variable name when
                        // there is one, otherwise from value.
                        set.AddNode(elementBuilder.BuildAssignment(fieldName, impvar != null ? impvar.Name : STR_Value));
                        prop.AddNode(get);
                        prop.AddNode(set);
                    }
                    prop.Visibility = MemberVisibility.Public;
                    type.AddNode(prop);
                }
            }
        }

        public static bool HasDeclaration(LanguageElement element)
        {
            if (element == null)
                return false;

            // A reference counts as declared when GetDeclaration(false) finds anything.
            return element.GetDeclaration(false) != null;
        }

        private static bool HasDelimitedBlock(LanguageElement element)
        {
            // Delimited means the block really has its delimiters, not just that it could have
            // them. For anonymous methods it means a block start exists. GetInsertionPoint uses
            // this to decide how far a local declaration moves up.
            if (element is DelimiterCapableBlock && (element as DelimiterCapableBlock).HasDelimitedBlock)
                return true;
            if (element is AnonymousMethodExpression)
                return !(element as AnonymousMethodExpression).BlockStart.IsEmpty;
            return false;
        }

        public static bool IsAspLanguage(string language)
        {
            // Exact, case-sensitive comparison against four markup language names.
            return language == "HTML"
                         ||
                       language == "HTML/XML"
                         ||
                       language == "XML"
                         ||
                        language == "XAML";
        }

        public static bool IsSingleLevelReference(LanguageElement element)
        {
            // Returns true when the element is a level-1 expression without a qualifier. Elements
            // that are not expressions give true.
            Expression expression = element as Expression;
            if (expression != null)
            {
                if (expression.Level != 1)
                    return false;
            }
            IHasQualifier hasQualifier = expression as IHasQualifier;
            return hasQualifier == null || hasQualifier.Qualifier == null;
        }

        public static bool OtherInstancesExist(LanguageElement element)
        {
            if (!(element is ElementReferenceExpression))
                return false;
            // A reference used as the qualifier of its parent, like the a in a.b, gives false.
            // Otherwise the result is true when the enclosing method or accessor has more than one
            // reference with the same name, counting this one.
            IHasQualifier wrapper = element.Parent as IHasQualifier;
            if (wrapper != null && wrapper.Qualifier == element)
                return false;
            return FindAllElementReferencesByName(element).Count > 1;
        }

        public static bool IsNamedParameterReference(LanguageElement reference)
        {
            if (reference == null)
                return false;

            // The reference must sit directly in an attribute variable initializer, that is, a
            // named argument.
            LanguageElement parent = reference.Parent;

            AttributeVariableInitializer attrInit = parent as AttributeVariableInitializer;
            if (attrInit == null)
                return false;

            // When the initializer has a right side that does not contain the reference, the
            // reference is the name part and the result is true. Otherwise it counts only when the
            // initializer is an argument of a method call.
            if (attrInit.RightSide != null)
            {
                if (!attrInit.RightSide.Range.Contains(reference.Range))
                    return true;
            }

            LanguageElement parentCall = parent.Parent;
            return (parentCall is MethodCall || parentCall is MethodCallExpression);
        }

        public static bool IsArgumentAfterNamedArgument(LanguageElement reference)
        {
            if (reference == null)
                return false;

            // The reference is located among its parent's arguments by identity. The method
            // reports whether a named argument comes before it; in M(a: 1, x), for example, x
            // follows a named argument.
            IWithArguments parentWithArgs = reference.Parent as IWithArguments;
            if (parentWithArgs == null)
                return false;

            IExpressionCollection expressions = parentWithArgs.Args;
            if (expressions == null || expressions.Count == 0)
                return false;

            int idx = -1;
            for (int i = 0; i < expressions.Count; i++)
            {
                if (expressions[i] == reference)
                {
                    idx = i;
                    break;
                }
            }

            if (idx < 0)
                return false;

            for (int i = 0; i < idx; i++)
            {
                if (expressions[i] is IAttributeVariableInitializer)
                    // another AttrVarInit before our reference!
                    return true;
            }

            return false;
        }

        private static string GetCriteriaParameter(DeclareObject declareObject)
        {
            // Declare kinds are grouped into usage counters. Kinds with no group return an empty
            // string, and FlagCriteria then records nothing.
            switch (declareObject)
            {
                case DeclareObject.Class:
                case DeclareObject.ClassWithProperties:
                case DeclareObject.Struct:
                case DeclareObject.StructWithProperties:
                case DeclareObject.Interface:
                case DeclareObject.Descendant:
                case DeclareObject.DescendantVirtual:
                case DeclareObject.BaseClass:
                case DeclareObject.Type:
                    return "Class";
                case DeclareObject.Field:
                case DeclareObject.FieldReadOnly:
                    return "Field";
                case DeclareObject.Local:
                case DeclareObject.LocalImplicit:
                    return "Local";
                case DeclareObject.Method:
                    return "Method";
                case DeclareObject.Properties:
                case DeclareObject.Property:
                case DeclareObject.PropertyAutoImplemented:
                case DeclareObject.PropertyWithBackingStore:
                    return "Property";
                case DeclareObject.Event:
                    return "Event";
                default:
                    return string.Empty;
            }
        }

        public static void FlagCriteria(DeclareObject declareObject)
        {
            string criteriaParameter = GetCriteriaParameter(declareObject);
            if (string.IsNullOrEmpty(criteriaParameter))
                return;
            CodeRush.Criteria.IncrementCriteriaValue("Declare", criteriaParameter);
        }

        public static bool InFieldInitializer(LanguageElement element)
        {
            if (element == null)
                return false;

            // True when the element is inside an initialized variable that is a field, not a
            // local.
            BaseVariable var = element.GetParent(LanguageElementType.InitializedVariable) as BaseVariable;
            if (var == null)
                return false;

            return var.IsField;
        }

        internal static TypeDeclarationOptions TypeDeclarationOptions
        {
            get
            {
                // Loaded from the declare-type storage on first read and cached in the static
                // field. The setter replaces the cached options, and assigning null makes the next
                // read load them again.
                if (_TypeDeclarationOptions == null)
                {
                    _TypeDeclarationOptions = new TypeDeclarationOptions();
                    _TypeDeclarationOptions.Load(OptDeclareType.Storage);
                }
                return _TypeDeclarationOptions;
            }
            set
            {
                _TypeDeclarationOptions = value;
            }
        }
    }
}
