/*
 * Generates the source text of a forwarding copy of a method or property that keeps the old name
 * and signature but delegates to a renamed member. GetSafeExpansion first loads the warning
 * message option into a static field. It then builds the copy through a language-specific
 * ElementBuilder: a method body that calls newName with the same parameters and type parameters,
 * or property accessors that read and assign newName. Obsolete and EditorBrowsable attributes are
 * added unless already present, the original attribute sections are copied with their argument
 * text read from the active document, and the member's doc comment text is put before the
 * generated code.
 */
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using OptSafeRename = Refactor_Renaming.Options.PluginOptions_SafeRename;

namespace Refactor_Renaming.Safe
{
    public class Renaming
    {
        /// <summary>
        /// Warning text for the Obsolete attribute, reloaded from options by LoadOptions on each
        /// GetSafeExpansion call; AddObsoleteAttribute calls Replace on it, so it must be loaded
        /// first.
        /// </summary>
        private static string _AttrWarningMessage;

        /// <summary>
        /// The private constructor keeps the class from being instantiated; every member is static.
        /// </summary>
        private Renaming()
        {
        }

        private static void TransferOptionsToFields(SafeRenameOptions options)
        {
            _AttrWarningMessage = options.AttrWarningMessage;
        }

        /// <summary>
        /// Reads the stored safe-rename options and copies the warning message into the static
        /// field.
        /// </summary>
        private static void LoadOptions()
        {
            TransferOptionsToFields(OptSafeRename.LoadOptions());
        }

        /// <summary>
        /// Builds the argument list that forwards each Param of source, in order, as a reference by
        /// name; parameters with a direction such as ref or out are wrapped in
        /// ArgumentDirectionExpression so the call passes them the same way. Elements that are not
        /// Param are skipped, and a null source gives an empty list.
        /// </summary>
        private static ExpressionCollection GetArgumentsFromParameters(Method source)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (source == null)
                return result;
            const string prefix = "p";
            int index = 0;
            for (int i = 0; i < source.ParameterCount; i++)
            {
                Param param = source.Parameters[i] as Param;
                if (param != null)
                {
                    string name = param.Name;
                    // Unnamed parameters are named p0, p1 and so on, and the name is written back
                    // to the parameter so the declaration and the call agree; index counts only
                    // unnamed ones, so (int a, int, int) becomes a, p0, p1.
                    if (CodeRush.StrUtil.IsNullOrEmpty(name))
                    {
                        name = prefix + index.ToString();
                        param.Name = name;
                        index++;
                    }
                    Expression expressionToAdd = new ElementReferenceExpression(name);
                    if (param.Direction == ArgumentDirection.Default)
                        result.Add(expressionToAdd);
                    else
                        result.Add(new ArgumentDirectionExpression(param.Direction, expressionToAdd));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for a type parameter without a name, and the caller drops it.
        /// </summary>
        private static TypeReferenceExpression GetTypeArgumentFromTypeParameter(TypeParameter param)
        {
            if (param == null || param.Name == null || param.Name.Length == 0)
                return null;
            return new TypeReferenceExpression(param.Name);
        }

        /// <summary>
        /// Turns each named type parameter of method into a type argument with the same name, so T
        /// Get&lt;T&gt;() forwards as Get&lt;T&gt;(); the result is an empty, non-null collection
        /// when the method is not generic.
        /// </summary>
        private static TypeReferenceExpressionCollection GetTypeArgumentsFromGenericModifier(Method method)
        {
            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            if (method == null || method.GenericModifier == null || method.GenericModifier.TypeParameters == null ||
                method.GenericModifier.TypeParameters.Count == 0)
                return arguments;
            for (int i = 0; i < method.GenericModifier.TypeParameters.Count; i++)
            {
                TypeReferenceExpression argument = GetTypeArgumentFromTypeParameter(method.GenericModifier.TypeParameters[i]);
                if (argument != null)
                    arguments.Add(argument);
            }
            return arguments;
        }

        /// <summary>
        /// Statement calls (MethodCall) and expression calls (MethodCallExpression) both keep the
        /// called name in Qualifier; any other element, or a qualifier that is not a
        /// MethodReferenceExpression, yields null.
        /// </summary>
        private static MethodReferenceExpression GetMethodReference(LanguageElement methodInvoke)
        {
            MethodReferenceExpression result = null;
            if (methodInvoke is MethodCall)
                result = ((MethodCall)methodInvoke).Qualifier as MethodReferenceExpression;
            else if (methodInvoke is MethodCallExpression)
                result = ((MethodCallExpression)methodInvoke).Qualifier as MethodReferenceExpression;
            return result;
        }

        /// <summary>
        /// The call is left unchanged when it has no method reference or sourceMethod has no type
        /// parameters.
        /// </summary>
        private static void AddTypeArgumentsToMethodInvoke(LanguageElement methodInvoke, Method sourceMethod)
        {
            if (methodInvoke == null)
                return;

            MethodReferenceExpression methodReference = GetMethodReference(methodInvoke);
            if (methodReference == null)
                return;

            TypeReferenceExpressionCollection arguments = GetTypeArgumentsFromGenericModifier(sourceMethod);
            if (arguments == null || arguments.Count == 0)
                return;

            methodReference.TypeArguments = arguments;
        }

        /// <summary>
        /// Appends the forwarding body to parent: return newName(args) for a Function, and a plain
        /// newName(args) statement otherwise. Arguments come from parent's parameters, whose
        /// unnamed ones get named at this point, while type arguments come from sourceMethod.
        /// </summary>
        private static void AddMehodStatements(Method parent, Method sourceMethod, string newName)
        {
            if (parent == null || sourceMethod == null)
                return;

            MethodReferenceExpression newMethodReference = new MethodReferenceExpression(newName, SourceRange.Empty);
            switch (sourceMethod.MethodType)
            {
                case MethodTypeEnum.Function:
                {
                    MethodCallExpression functionCall = new MethodCallExpression(newMethodReference);
                    functionCall.Arguments = GetArgumentsFromParameters(parent);

                    AddTypeArgumentsToMethodInvoke(functionCall, sourceMethod);

                    Return returnStatement = new Return();
                    returnStatement.Expression = functionCall;
                    parent.AddNode(returnStatement);
                    break;
                }
                default:
                {
                    MethodCall methodCall = new MethodCall();
                    methodCall.Qualifier = newMethodReference;
                    methodCall.Arguments = GetArgumentsFromParameters(parent);

                    AddTypeArgumentsToMethodInvoke(methodCall, sourceMethod);

                    parent.AddNode(methodCall);
                    break;
                }
            }
        }

        /// <summary>
        /// Clones the source getter without its child nodes, so its modifiers carry over but its
        /// body does not, or creates a new getter; it is then added to parent with a body that
        /// returns newName.
        /// </summary>
        private static void AddGetterToProperty(ElementBuilder builder, Property parent, Property sourceProperty, string newName)
        {
            if (parent == null || sourceProperty == null)
                return;

            Get getter;
            if (sourceProperty.Getter != null)
            {
                ElementCloneOptions cloneOptions = new ElementCloneOptions();
                cloneOptions.CloneNodes = false;
                getter = sourceProperty.Getter.Clone(cloneOptions) as Get;
            }
            else
            {
                getter = new Get();
            }
            builder.AddNode(parent, getter);
            builder.AddReturn(getter, newName);
        }

        private static void AddParameterToSetter(ElementBuilder builder, Set setter, string paramType, string paramName)
        {
            if (setter == null || string.IsNullOrEmpty(paramType) || string.IsNullOrEmpty(paramName))
                return;

            builder.AddInParam(setter, paramType, paramName);
        }

        /// <summary>
        /// Follows the getter's pattern, but the cloned setter's detail nodes and parameters are
        /// also cleared. An assignment of the value parameter to newName is then added, followed by
        /// an in parameter of the property's type named valueName.
        /// </summary>
        private static void AddSetterToProperty(ElementBuilder builder, Property parent, Property sourceProperty, string newName)
        {
            if (parent == null || sourceProperty == null)
                return;

            // The value parameter's name comes from the FormatParamName string format applied to
            // "value".
            string valueName = CodeRush.Strings.Format("FormatParamName", "value");
            Set setter;
            if (sourceProperty.Setter != null)
            {
                ElementCloneOptions cloneOptions = new ElementCloneOptions();
                cloneOptions.CloneNodes = false;
                setter = sourceProperty.Setter.Clone(cloneOptions) as Set;
            }
            else
            {
                setter = new Set();
            }
            setter.DetailNodes.Clear();
            if (setter.Parameters != null)
                setter.Parameters.Clear();
            builder.AddNode(parent, setter);
            builder.AddAssignment(setter, newName, valueName);
            AddParameterToSetter(builder, setter, parent.MemberType, valueName);
        }

        /// <summary>
        /// Returns each argument of attr as its exact source text, read from the active document by
        /// the argument's range, so the member is expected to come from that document. Arguments
        /// with empty ranges are skipped, and a null attribute or no active document gives an empty
        /// collection.
        /// </summary>
        private static StringCollection GetArgumentsFromAttribute(Attribute attr)
        {
            StringCollection result = new StringCollection();
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (attr == null)
                return result;
            if (document == null)
                return result;
            for (int i = 0; i < attr.ArgumentCount; i++)
            {
                SourceRange argRange = attr.Arguments[i].Range;
                if (!argRange.IsEmpty)
                {
                    string text = document.GetText(argRange);
                    result.Add(text);
                }
            }
            return result;
        }

        /// <summary>
        /// Puts the attribute in a new attribute section of its own on target.
        /// </summary>
        private static void AddAttribute(ElementBuilder builder, Member target, Expression attrQualifier, string attrName, StringCollection arguments, bool useArgsAsSnippetExpression)
        {
            if (target == null)
                return;

            AttributeSection attrSection = builder.AddAttributeSection(target);
            AddAttribute(builder, attrSection, attrQualifier, attrName, arguments, useArgsAsSnippetExpression);
        }

        /// <summary>
        /// Adds an attribute named attrName with a cloned qualifier, so no node is shared with the
        /// source tree, and one argument per string. As a snippet the string is inserted as raw
        /// code; otherwise it becomes a primitive literal such as a quoted string. arguments must
        /// not be null.
        /// </summary>
        private static void AddAttribute(ElementBuilder builder, AttributeSection target, Expression attrQualifier, string attrName, StringCollection arguments, bool useArgsAsSnippetExpression)
        {
            if (target == null)
                return;

            Expression qualifier = null;
            if (attrQualifier != null)
                qualifier = attrQualifier.Clone() as Expression;
            Attribute attr = builder.AddAttribute(target, qualifier, attrName);
            for (int i = 0; i < arguments.Count; i++)
            {
                Expression argument = null;
                if (useArgsAsSnippetExpression)
                    argument = builder.BuildSnippetExpression(arguments[i]);
                else
                    argument = builder.BuildPrimitiveFromObject(arguments[i]);
                builder.AddArgument(attr, argument);
            }
        }

        /// <summary>
        /// Builds an Obsolete attribute whose message is the option text with %NewName% replaced;
        /// the default "Use %NewName% instead." with newName Foo gives "Use Foo instead.". The
        /// message is passed as a primitive, so it is written as a string literal.
        /// </summary>
        private static void AddObsoleteAttribute(ElementBuilder builder, Member target, string newName)
        {
            StringCollection arguments = new StringCollection();
            string argument = _AttrWarningMessage.Replace("%NewName%", newName);
            arguments.Add(argument);

            TypeReferenceExpression namespaceReference = null;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            // When the active document has no System namespace reference, the attribute is
            // qualified as System.Obsolete so it still resolves.
            if (document != null)
                if (!document.NamespaceReferences.ContainsKey("System"))
                    namespaceReference = new TypeReferenceExpression("System");

            AddAttribute(builder, target, namespaceReference, "Obsolete", arguments, false);
        }

        /// <summary>
        /// Generates the code text EditorBrowsableState.Never in the active language and strips the
        /// trailing line break the builder appends, so the text can be used as a raw snippet
        /// argument.
        /// </summary>
        private static string GetEditorBrowsableState()
        {
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            builder.AddMemberAccessReference(null, "EditorBrowsableState", "Never", MemberAccesOperatorType.Dot);
            string result = builder.GenerateCode();
            result = result.TrimEnd('\r', '\n');
            return result;
        }

        /// <summary>
        /// The state text is passed as a snippet argument, so it is emitted as code rather than as
        /// a quoted string.
        /// </summary>
        private static void AddBrowseableAttribute(ElementBuilder builder, Member target)
        {
            StringCollection arguments = new StringCollection();
            string argument = GetEditorBrowsableState();
            arguments.Add(argument);
            AddAttribute(builder, target, null, "EditorBrowsable", arguments, true);
        }

        /// <summary>
        /// Copies each attribute of src into dest with its qualifier, its name and its original
        /// argument text.
        /// </summary>
        private static void AddAttributes(ElementBuilder builder, AttributeSection src, AttributeSection dest)
        {
            if (src == null || dest == null)
                return;
            for (int i = 0; i < src.AttributeCollection.Count; i++)
            {
                Attribute attr = src.AttributeCollection[i] as Attribute;
                if (attr != null)
                {
                    StringCollection argumentsCopy = GetArgumentsFromAttribute(attr);
                    AddAttribute(builder, dest, attr.Qualifier, attr.Name, argumentsCopy, true);
                }
            }
        }

        /// <summary>
        /// Keeps the grouping of the original member: one new section is created for each source
        /// section.
        /// </summary>
        private static void AddInitialAttributes(ElementBuilder builder, Member target, Member source)
        {
            if (target == null || source == null)
                return;

            for (int i = 0; i < source.AttributeSectionsCount; i++)
            {
                AttributeSection srcAttrSection = source.AttributeSections[i] as AttributeSection;
                AttributeSection destAttrSection = builder.AddAttributeSection(target);
                AddAttributes(builder, srcAttrSection, destAttrSection);
            }
        }

        /// <summary>
        /// True when source has an attribute whose name equals attrName; a null or empty name
        /// counts as present, so nothing is added for it. A null source gives false.
        /// </summary>
        private static bool HasAttribute(Member source, string attrName)
        {
            if (source == null)
                return false;

            if (attrName == null || attrName == string.Empty)
                return true;

            for (int i = 0; i < source.AttributeCount; i++)
            {
                DevExpress.CodeRush.StructuralParser.Attribute attr = source.Attributes[i] as DevExpress.CodeRush.StructuralParser.Attribute;
                if (attr != null)
                    if (attr.Name == attrName)
                        return true;
            }

            return false;
        }

        /// <summary>
        /// Puts a clone of the source's generic modifier, if it has one, onto target.
        /// </summary>
        private static void AddGenericToMember(Member target, Member source)
        {
            if (target == null || source == null)
                return;
            if (source.GenericModifier != null) 
                target.SetGenericModifier(source.GenericModifier.Clone() as GenericModifier);
        }

        /// <summary>
        /// Adds Obsolete and EditorBrowsable only when the source lacks them, then copies all the
        /// original attribute sections, so an existing Obsolete appears once, through the copy.
        /// </summary>
        private static void AddAttibutesToMember(ElementBuilder builder, Member target, Member source, string newName)
        {
            if (target == null)
                return;

            if (!HasAttribute(source, "Obsolete"))
                AddObsoleteAttribute(builder, target, newName);
            if (!HasAttribute(source, "EditorBrowsable"))
                AddBrowseableAttribute(builder, target);
            AddInitialAttributes(builder, target, source);
        }

        /// <summary>
        /// Copies the modifier flags one by one; visibility is not part of this copy.
        /// </summary>
        private static void CopyAccessModifiers(AccessSpecifiers src, AccessSpecifiers dest)
        {
            if (src == null || dest == null)
                return;

            dest.IsAbstract = src.IsAbstract;
            dest.IsDefault = src.IsDefault;
            dest.IsExtern = src.IsExtern;
            dest.IsNew = src.IsNew;
            dest.IsOverloads = src.IsOverloads;
            dest.IsOverride = src.IsOverride;
            dest.IsSealed = src.IsSealed;
            dest.IsStatic = src.IsStatic;
            dest.IsUnsafe = src.IsUnsafe;
            dest.IsVirtual = src.IsVirtual;
            dest.IsVolatile = src.IsVolatile;
        }

        /// <summary>
        /// Returns a new object, so the source member's specifiers are not changed; abstract
        /// becomes virtual because the generated member has a body, so abstract Foo() yields
        /// virtual Foo() with a forwarding body.
        /// </summary>
        private static AccessSpecifiers GetAccessSpecifiers(AccessSpecifiers accessSpecifiers)
        {
            if (accessSpecifiers == null)
                return null;
            AccessSpecifiers result = new AccessSpecifiers();
            CopyAccessModifiers(accessSpecifiers, result);
            if (accessSpecifiers.IsAbstract)
            {
                result.IsAbstract = false;
                result.IsVirtual = true;
            }
            return result;
        }

        /// <summary>
        /// Removes parameters that have no name and the type void; walking from the last index down
        /// keeps each removal from shifting indices still to be visited.
        /// </summary>
        private static void ProcessParameters(Method method)
        {
            if (method == null || method.ParameterCount == 0)
                return;

            for (int i = method.ParameterCount - 1; i >= 0; i--)
            {
                Param param = method.Parameters[i] as Param;
                if (param != null && CodeRush.StrUtil.IsNullOrEmpty(param.Name) && param.MemberType == "void")
                    method.RemoveDetailNode(param);
            }
        }

        /// <summary>
        /// Order matters here. Parameters are pruned on the created method before its body is
        /// cleared, and the forwarding call is added to the empty body. The method is added to the
        /// builder before attributes are attached and code is generated for languageID.
        /// </summary>
        private static string GetSafeExpansionForMethod(Method element, string newName, string languageID)
        {
            ElementBuilder builder = CodeRush.Language.GetElementBuilder(languageID);
            Method method = element.CreateMethod();

            ProcessParameters(method);

            method.RemoveAllNodes();

            method.AccessSpecifiers = GetAccessSpecifiers(element.AccessSpecifiers);

            AddMehodStatements(method, element, newName);

            builder.AddNode(null, method);
            AddAttibutesToMember(builder, method, element, newName);
            return builder.GenerateCode(languageID);
        }

        /// <summary>
        /// Rebuilds the property with the source's type, name, name qualifier, parentheses flag,
        /// visibility and specifiers before choosing which accessors to add.
        /// </summary>
        private static string GetSafeExpansionForProperty(Property element, string newName, string languageID)
        {
            ElementBuilder builder = CodeRush.Language.GetElementBuilder(languageID);
            Property property = builder.AddProperty(null, element.MemberType, element.Name);
            property.GenerateParens = element.GenerateParens;
            if (element.NameQualifier != null)
                property.NameQualifier = element.NameQualifier.Clone() as Expression;
            if (element.MemberTypeReference != null)
                property.MemberTypeReference = element.MemberTypeReference.Clone() as TypeReferenceExpression;
            property.Visibility = element.Visibility;
            property.AccessSpecifiers = GetAccessSpecifiers(element.AccessSpecifiers);

            // In Visual Basic, a property that is neither ReadOnly nor WriteOnly gets both a
            // getter and a setter. Otherwise an accessor is added when the source has it or has
            // the matching ReadOnly or WriteOnly flag.
            bool addGetForVB = (CodeRush.Language.Active == "Basic") && !element.IsReadOnly && !element.IsWriteOnly;
            bool hasGetter = (element.HasGetter || element.IsReadOnly) || addGetForVB;
            bool hasSetter = (element.HasSetter || element.IsWriteOnly) || addGetForVB;

            if (hasGetter)
                AddGetterToProperty(builder, property, element, newName);
            if (hasSetter)
                AddSetterToProperty(builder, property, element, newName);
            AddGenericToMember(property, element);
            AddAttibutesToMember(builder, property, element, newName);
            return builder.GenerateCode();
        }

        /// <summary>
        /// Returns the doc comment's source text followed by CRLF, so it sits on its own lines
        /// above the generated member; the result is empty when there is no doc comment, no active
        /// document or an empty range.
        /// </summary>
        private static string GetXmlExpansion(Member element)
        {
            if (element == null || element.DocComment == null)
                return string.Empty;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return string.Empty;
            SourceRange commentsRage = element.DocComment.Range;
            if (commentsRage.IsEmpty)
                return string.Empty;
            return document.GetText(commentsRage) + "\r\n";
        }

        /// <summary>
        /// Returns forwarding code for a Method or a Property, with its doc comment in front; a
        /// null member, any other kind of member or empty generated code yields an empty string.
        /// </summary>
        public static string GetSafeExpansion(Member member, string newName, string languageID)
        {
            if (member == null)
                return string.Empty;
            // Options are reloaded on every call, so the Obsolete message follows the current
            // settings.
            LoadOptions();

            string code = string.Empty;
            if (member is Method)
                code = GetSafeExpansionForMethod((Method)member, newName, languageID);
            else if (member is Property)
                code = GetSafeExpansionForProperty((Property)member, newName, languageID);
            if (CodeRush.StrUtil.IsNullOrEmpty(code))
                return string.Empty;

            return GetXmlExpansion(member) + code;
        }

    }
}
