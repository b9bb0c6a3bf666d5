/*
 * Gathers everything needed to turn a local variable, or a reference to one, into a query member,
 * and produces the generated source text for both that member and the code that calls it.
 * BuildRefactoringInfo fills one RefactoringInfo in a fixed order: parent code block, initializer,
 * dependencies, required parameters, references, query name, return type, and finally the
 * generated code. Each later step reads fields set by earlier ones, so the order cannot be changed
 * freely. The query becomes a private method when parameters or other conditions call for it, and
 * a read-only property otherwise. Both the declaration and the call site are emitted twice, once
 * plain and once with linked-name text commands.
 */
using System;
using System.Collections;
using DevExpress.ZenmeRix;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_Temps.ReplaceTempWithQuery
{
	internal class RefactoringInfoBuilder
	{
		/// <summary>
		/// Source text of the initializer is read from this document; when it is null the generated
		/// body returns an empty snippet.
		/// </summary>
		private TextDocument _Document;
		/// <summary>
		/// The variable declaration or reference the refactoring starts from; every parent lookup
		/// below is relative to it.
		/// </summary>
		private LanguageElement _Target;

		public RefactoringInfoBuilder(TextDocument document, LanguageElement target)
		{
			_Document = document;
			_Target = target;
		}

		/// <summary>
		/// Copies the initializer's text verbatim from the document over its source range, so the
		/// generated return statement keeps the original formatting instead of regenerating the
		/// expression.
		/// </summary>
		private string GetCodeBody(RefactoringInfo info)
		{
			string codeBody = string.Empty;
			if (_Document != null)
			{
				SourceRange range = info.Initializer.Range;
				codeBody = _Document.GetText(range);
			}
			return codeBody;
		}

		/// <summary>
		/// For a Variable or a Param it takes the declared type reference, and for any other
		/// element the literal "object". A declared reference is cloned and parented to the element
		/// so that simplification resolves names in the element's own file. When only a type string
		/// exists, a new unparented reference is built from it. Null is returned only when neither
		/// is available.
		/// </summary>
		private TypeReferenceExpression GetParamType(LanguageElement element)
		{
			string elementTypeString = null;
			TypeReferenceExpression elementTypeReferenceExpression = null;
			if (element is Variable)
			{
				Variable variable = (Variable)element;
				elementTypeString = variable.MemberType;
				elementTypeReferenceExpression = variable.MemberTypeReference;
			}
			else if (element is Param)
			{
				Param param = (Param)element;
				elementTypeString = param.ParamType;
				elementTypeReferenceExpression = param.MemberTypeReference;
			}
			else
				elementTypeString = "object";

			if (elementTypeReferenceExpression == null && elementTypeString == null)
				return null;

			if (elementTypeReferenceExpression == null)
				return new TypeReferenceExpression(elementTypeString, SourceRange.Empty);

			TypeReferenceExpression typeReferenceExpression = elementTypeReferenceExpression.Clone() as TypeReferenceExpression;
			typeReferenceExpression.SetParent(element);
			return SourceModelUtils.SimplifyTypeReference(element.FileNode, typeReferenceExpression);
		}

		/// <summary>
		/// Adds one Param per non-null entry of info.Parameters to the method declaration. With
		/// addTextCommands the names are wrapped for linked editing; BuildMethod always passes
		/// false here.
		/// </summary>
		private void BuildParameters(Method method, RefactoringInfo info, bool addTextCommands)
		{
			if (method == null || info == null)
				return;
			LanguageElementCollection elements = info.Parameters;
			for (int i = 0, count = elements.Count; i < count; i++)
			{
				LanguageElement element = elements[i];
				if (element != null)
				{
					Param newParameter = new Param();
					newParameter.MemberTypeReference = GetParamType(element);
					if (addTextCommands)
						newParameter.Name = Constants.TextCommands.MultiLink(element.Name);
					else
						newParameter.Name = element.Name;
					method.Parameters.Add(newParameter);
				}
			}
		}

		/// <summary>
		/// Builds the call's argument list as plain name references, in the same order as
		/// info.Parameters, so each argument matches the parameter that BuildParameters declares
		/// under the same name. Entries that are not BaseVariable are skipped.
		/// </summary>
		private void BuildInvokeParameters(MethodCallExpression invoke, RefactoringInfo info)
		{
			if (invoke == null || info == null)
				return;
			LanguageElementCollection elements = info.Parameters;
			for (int i = 0, count = elements.Count; i < count; i++)
			{
				BaseVariable element = elements[i] as BaseVariable;
				if (element != null)
				{
					ElementReferenceExpression newArgument = new ElementReferenceExpression(element.Name, SourceRange.Empty);
					invoke.Arguments.Add(newArgument);
				}
			}
		}

		/// <summary>
		/// Produces "return &lt;initializer text&gt;". If the statement or variable holding the
		/// initializer sits directly inside an unchecked block, the return is wrapped in a new
		/// unchecked block so the moved arithmetic keeps its overflow behaviour.
		/// </summary>
		private LanguageElement BuildCodeBody(RefactoringInfo info)
		{
			SnippetExpression snippetExpression = new SnippetExpression(GetCodeBody(info));
			Return returnNode = new Return();
			returnNode.Expression = snippetExpression;
			LanguageElement operation = info.Initializer;
			if (operation != null)
			{
				LanguageElement parentStatementOrVariable = operation.GetParentStatementOrVariable();
				if ((parentStatementOrVariable != null) && ((parentStatementOrVariable.Parent is Unchecked)))
				{
					Unchecked uchecked = new Unchecked();
					uchecked.AddNode(returnNode);
					return uchecked;
				}
			}
			return returnNode;
		}

		private Expression BuildMethodInvoke(RefactoringInfo info)
		{
			return BuildMethodInvoke(info, false);
		}

		/// <summary>
		/// Type arguments are copied from info.Method, so BuildQueryCode must run before this to
		/// set it. With link true the name is wrapped for linked editing.
		/// </summary>
		private Expression BuildMethodInvoke(RefactoringInfo info, bool link)
		{
			string name = info.QueryName;
			if (link)
				name = Constants.TextCommands.MultiLink(name);
			MethodReferenceExpression methodExpression = new MethodReferenceExpression(name, SourceRange.Empty);
			ExpressionHelper.AddTypeArguments(methodExpression, info.Method);
			MethodCallExpression methodCallExpression = new MethodCallExpression(methodExpression);
			BuildInvokeParameters(methodCallExpression, info);
			return methodCallExpression;
		}

		/// <summary>
		/// Applies only in languages that allow calls without parentheses. It returns true when any
		/// reference to the temp is itself the qualifier of a method call; the property reference
		/// is then emitted as an explicit call. With no references, the answer is false.
		/// </summary>
		private bool NeedToUseMethodCall(RefactoringInfo info)
		{
			if (info == null)
				return false;
			if (CodeRush.Language.SupportsParenslessCalls() == false)
				return false;
			if (info.References == null || info.References.Count == 0)
				return false;
			foreach (LanguageElement element in info.References)
			{
				IHasQualifier hasQualifier = element.Parent as IHasQualifier;
				if (hasQualifier is MethodCallExpression || hasQualifier is MethodCall)
				{
					// If there is a method call and the qualifier is this one.
					if (hasQualifier.Qualifier == element)
						return true;
				}
			}
			return false;
		}

		private Expression BuildPropertyReference(RefactoringInfo info)
		{
			return BuildPropertyReference(info, false);
		}

		/// <summary>
		/// With link true the name is wrapped for linked editing, matching the linked name in the
		/// generated declaration.
		/// </summary>
		private Expression BuildPropertyReference(RefactoringInfo info, bool link)
		{
			string name = info.QueryName;
			if (link)
				name = Constants.TextCommands.MultiLink(name);
			Expression expression = new ElementReferenceExpression(name);
			if (NeedToUseMethodCall(info))
				expression = new MethodCallExpression(expression);
			return expression;
		}

		/// <summary>
		/// Uses the full name of the object primitive when there is no target or no recorded return
		/// type. A recorded type is cloned, parented to the target, and simplified in the target's
		/// file so the emitted name is as short as that context permits.
		/// </summary>
		private TypeReferenceExpression GetReturnType(RefactoringInfo info)
		{
			string defaultTypeName = PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
			if (info == null || info.Target == null)
				return new TypeReferenceExpression(defaultTypeName, SourceRange.Empty);
			
			TypeReferenceExpression typeReference = null;
			if(info != null && info.ReturnType != null)
				typeReference = info.ReturnType.Clone() as TypeReferenceExpression;
			
			if (typeReference == null)
				typeReference = new TypeReferenceExpression(defaultTypeName, SourceRange.Empty);

			LanguageElement container = info.Target;
			typeReference.SetParent(container);
			return SourceModelUtils.SimplifyTypeReference(container.FileNode, typeReference);
		}

		private bool NeedToLinkName(RefactoringInfo info)
		{
			if (info == null)
				return false;
			ArrayList references = info.References;
			if (references == null || references.Count == 0)
				return false;
			else
				return true;
		}

		private string GetQueryName(RefactoringInfo info, bool addTextCommands)
		{
			string name = info.QueryName;
			if (!addTextCommands)
				return name;
			name = Constants.TextCommands.MultiLink(name);
			return name;
		}

		/// <summary>
		/// The new member is always private; only static and unsafe are copied from the enclosing
		/// code element. The element must be non-null, which both callers check before calling.
		/// </summary>
		private void SetMemberAttributes(Member member, AccessSpecifiedElement element)
		{
			if (member == null)
				return;
			member.Visibility = MemberVisibility.Private;
			AccessSpecifiers accessSpecifiers = new AccessSpecifiers();
			accessSpecifiers.IsStatic = element.IsStatic;
			accessSpecifiers.IsUnsafe = element.IsUnsafe;
			member.AccessSpecifiers = accessSpecifiers;
		}

		private Method BuildMethod(RefactoringInfo info)
		{
			return BuildMethod(info, true);
		}

		/// <summary>
		/// Visibility, static, unsafe and generic modifiers are taken from the enclosing code
		/// element when it is access-specified. The method is also marked unsafe when the
		/// initializer starts inside an unsafe context. It starts as Void and becomes Function once
		/// a return type reference exists. Its body is the single return built by BuildCodeBody.
		/// </summary>
		private Method BuildMethod(RefactoringInfo info, bool addTextCommands)
		{
            Method newMethod = new Method();
			AccessSpecifiedElement element = info.ParentCode as AccessSpecifiedElement;
			if (element != null)
			{
				SetMemberAttributes(newMethod, element);
				SourceRange range = info.Initializer.Range;
				if (SourceModelUtils.IsInsideUnsafe(info.ParentCode, range.Start))
				{
					newMethod.IsUnsafe = true;
				}
				ExpressionHelper.AddGenericModifierIfNeeded(element, newMethod, range);
			}
            // Just to simplify the reading, we get this method here
			Method parentMethodDeclaration = info.Target.GetParentMethod();
			if ((parentMethodDeclaration != null) && (parentMethodDeclaration.NameQualifier != null))
				newMethod.NameQualifier = parentMethodDeclaration.NameQualifier.Clone() as Expression;
			newMethod.MethodType = MethodTypeEnum.Void;
			newMethod.Name = GetQueryName(info, addTextCommands);
			newMethod.MemberTypeReference = GetReturnType(info);
			if (newMethod.MemberTypeReference != null)
				newMethod.MethodType = MethodTypeEnum.Function;
			BuildParameters(newMethod, info, false);
			newMethod.AddNode(BuildCodeBody(info));
			return newMethod;
		}

		private Property BuildProperty(RefactoringInfo info)
		{
			return BuildProperty(info, true);
		}

		/// <summary>
		/// The property gets only a getter, whose body is the same return statement a method would
		/// get, so the temp becomes a read-only query.
		/// </summary>
		private Property BuildProperty(RefactoringInfo info, bool addTextCommands)
		{
            Property property = new Property();
			AccessSpecifiedElement element = info.ParentCode as AccessSpecifiedElement;
			if (element != null)
				SetMemberAttributes(property, element);
			property.Name = GetQueryName(info, addTextCommands);
			property.MemberTypeReference = GetReturnType(info);
			Get getMethod = new Get();
			getMethod.AddNode(BuildCodeBody(info));
			property.AddNode(getMethod);
			return property;
		}

		/// <summary>
		/// Two versions are built. The plain one, without text commands, is stored in info.Method
		/// or info.Property for later use, such as the type arguments of the call. The generated
		/// text comes from a second build whose name is wrapped for linked editing.
		/// </summary>
		private string BuildQueryCode(RefactoringInfo info)
		{
			string code = string.Empty;
			if (IsMethod(info))
			{
				info.Method = BuildMethod(info, false);
				code = CodeRush.Language.GenerateElement(BuildMethod(info));
			}
			else
			{
				info.Property = BuildProperty(info, false);
				code = CodeRush.Language.GenerateElement(BuildProperty(info));
			}
			CodeRush.StrUtil.RemoveTypeTags(ref code);
			return code;
		}

		private string BuildInvokeCode(RefactoringInfo info)
		{
			return BuildInvokeCode(info, false);
		}

		/// <summary>
		/// With isExpansion true the member name in the call text is wrapped for linked editing;
		/// this version is stored separately as the calling-code expansion.
		/// </summary>
		private string BuildInvokeCode(RefactoringInfo info, bool isExpansion)
		{
			string code = string.Empty;
			if (IsMethod(info))
				code = CodeRush.Language.GenerateElement(BuildMethodInvoke(info, isExpansion));
			else
				code = CodeRush.Language.GenerateElement(BuildPropertyReference(info, isExpansion));
			return code;
		}

		private string BuildInvokeCodeExpansion(RefactoringInfo info)
		{
			return BuildInvokeCode(info, true);
		}
		/// <summary>
		/// Matches by name only, using case-sensitive string equality, so two different elements
		/// with the same name count as duplicates.
		/// </summary>
		private bool IsInList(LanguageElementCollection list, LanguageElement element)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Name == element.Name)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A missing parent code block yields a property. Code inside an implementation method, or
		/// with no enclosing class, interface, struct or module, always yields a method. Needing a
		/// generic modifier also yields a method. Otherwise the choice rests on parameters: an
		/// initializer "a + b" using two locals needs two parameters and becomes a method, while
		/// one using only fields needs none and becomes a property.
		/// </summary>
		private bool IsMethod(RefactoringInfo info)
		{
			AccessSpecifiedElement parentCode = info.ParentCode as AccessSpecifiedElement;
			LanguageElement parent = info.ParentCode;
			if (parent == null)
				return false;
			parent = parent.GetParentClassInterfaceStructOrModule();
			if (info.IsInsideImplementationMethod ||
				parent == null)
				return true;
			SourceRange range = info.Initializer.Range;
			if (ExpressionHelper.NeedToAddGenericModifier(parentCode, info.Parameters, range))
				return true;
			return info.Parameters.Count > 0;
		}

		private void SetParentCode(RefactoringInfo info)
		{
			if (_Target == null)
				return;
			info.ParentCode = _Target.GetParentCodeBlock();
		}

		private void SetInitializer(RefactoringInfo info)
		{
			info.Initializer = ReplaceTempWithQueryPlugIn.GetInitialiser(info.Target);
		}

		/// <summary>
		/// Computes the variables read in the initializer's range that must be passed in, with the
		/// check on whether the first later reference is a reassignment turned off. Without an
		/// initializer the list is empty.
		/// </summary>
		private LanguageElementCollection GetParameters(RefactoringInfo info)
		{
			if (info == null || info.Initializer == null)
				return new LanguageElementCollection();
			SourceRange range = info.Initializer.Range;
			ParametersHelperContext context = new ParametersHelperContext();
			context.CheckFirstReferenceAfterIsReassignment = false;
			return ParametersHelper.CalculateRequiredParameters(info.ParentCode, range, context);
		}

		private CodeDependency SetDependencies(RefactoringInfo info)
		{
			CodeDependency dependencies = CodeDependencyBuilder.Build(_Target, CodeDependencyTargets.None);
			info.Dependencies = dependencies;
			return dependencies;
		}

		/// <summary>
		/// Only Param entries are kept, and one whose name is already present is skipped, so each
		/// name appears once.
		/// </summary>
		private void SetParameters(RefactoringInfo info, LanguageElementCollection parameters)
		{
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
			{
				Param parameter = parameters[i] as Param;
				if (parameter != null && !IsInList(info.Parameters, parameter))
					info.Parameters.Add(parameter);
			}
		}

		private void SetReferences(RefactoringInfo info)
		{
			if (info == null)
				return;
			BaseVariable variable = info.Target as BaseVariable;
			if (variable == null)
				return;
			info.References = variable.References;
		}

		/// <summary>
		/// Without a parent code block, the enclosing method or event accessor is tried, then the
		/// enclosing method or property accessor. The name is made unique across the enclosing
		/// type, then within that member, each step only when its option is set and using the
		/// language's case sensitivity.
		/// </summary>
		private string GetUniqueName(RefactoringInfo info, string name, ReplaceTempWithQueryOptions options)
		{
			if (info == null || name == null || name.Length == 0)
				return name;
			string uniqueName = name;
			LanguageElement parent = info.ParentCode;
			if (parent == null)
			{
				LanguageElement element = info.Target;
				if (element != null)
				{
					parent = element.GetParentMethodOrEventAccessor();
					if (parent == null)
						parent = element.GetParentMethodOrPropertyAccessor();
				}
			}
			bool isCaseSensitive = CodeRush.Language.IsCaseSensitive;
			if (parent != null)
			{
				LanguageElement typeDeclaration = parent.GetParentClassInterfaceStructOrModule();
				if (typeDeclaration != null && options.TypeScopeUniqueName)
					uniqueName = NameCollision.GetUniqueNameInsideScope(typeDeclaration, uniqueName, isCaseSensitive);
				if (options.MemberScopeUniqueName)
					uniqueName = NameCollision.GetUniqueNameInsideScope(parent, uniqueName, isCaseSensitive);
			}
			return uniqueName;
		}

		/// <summary>
		/// The base name comes from the "PropertyNameFromLocal" string resource applied to the
		/// target's name, with keyword escape characters removed. When parameters exist,
		/// SharedText.Get is prefixed, which suits the method form IsMethod then selects.
		/// </summary>
		private void SetQueryName(RefactoringInfo info, ReplaceTempWithQueryOptions options, bool checkUniqueName)
		{
			if (info == null || info.Target == null || info.Parameters == null)
				return;
			string queryName = CodeRush.Strings.Get("PropertyNameFromLocal", info.Target.Name);
			CodeRush.Language.RemoveKeywordEscapeCharactersFromIdentifier(ref queryName);
			if (info.Parameters.Count > 0)
				queryName = SharedText.Get + queryName;
			if (checkUniqueName)
				info.QueryName = GetUniqueName(info, queryName, options);
			else
				info.QueryName = queryName;
		}

		private TypeReferenceExpression GetTypeFromExpression(Expression expr)
		{
			IElement typeElement = CodeRush.Refactoring.GetExpressionType(expr);
			if (typeElement == null)
				return null;
			return SourceModelUtils.CreateTypeReferenceExpression(typeElement);
		}

		/// <summary>
		/// When the target is a reference rather than a declaration, the local declaration it
		/// refers to is looked up. For an implicitly typed variable, the type is inferred from its
		/// initializing expression; if inference fails, ReturnType becomes null and GetReturnType
		/// falls back to object.
		/// </summary>
		private void SetReturnType(RefactoringInfo info)
		{
			Variable variable = _Target as Variable;
			if (variable == null)
			{
				ElementReferenceExpression elementReferencedExpression = _Target as ElementReferenceExpression;
				variable = CodeRush.Refactoring.FindLocalDeclaration(elementReferencedExpression) as Variable;
			}
			info.ReturnType = variable.MemberTypeReference;
			if (variable is ImplicitVariable)
			{
				ImplicitVariable implicitVariable = (ImplicitVariable)variable;
				info.ReturnType = GetTypeFromExpression(implicitVariable.Expression);
			}
		}

		/// <summary>
		/// BuildQueryCode must run first because it stores info.Method, which both call-site builds
		/// read for type arguments.
		/// </summary>
		private void SetCode(RefactoringInfo info)
		{
			info.Code = BuildQueryCode(info);
			info.CallingCode = BuildInvokeCode(info);
			info.CallingCodeExpansion = BuildInvokeCodeExpansion(info);
		}

		public RefactoringInfo BuildRefactoringInfo(bool checkUniqueName)
		{
			return BuildRefactoringInfo(new ReplaceTempWithQueryOptions(), checkUniqueName);
		}

		/// <summary>
		/// Each step reads fields set by earlier ones. Parameters need the parent code and
		/// initializer, the query name needs the parameter count, and code generation needs the
		/// name, the return type and the references.
		/// </summary>
		public RefactoringInfo BuildRefactoringInfo(ReplaceTempWithQueryOptions options, bool checkUniqueName)
		{
			RefactoringInfo info = new RefactoringInfo();
			info.Target = _Target;
			SetParentCode(info);
			SetInitializer(info);
			SetDependencies(info);
			LanguageElementCollection parameters = GetParameters(info);
			SetParameters(info, parameters);
			SetReferences(info);
			SetQueryName(info, options, checkUniqueName);
			SetReturnType(info);
			SetCode(info);
			return info;
		}
	}
}
