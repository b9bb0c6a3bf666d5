/*
 * Turns a tree of parsed source elements into a parallel tree of Lite elements. Each source node
 * is routed by its ElementType to the Convert or ConvertToStatement overload for its concrete
 * class, in families for types, members, statements and expressions. Child lists are converted in
 * two phases: ConvertElements gathers Lite results or raw source nodes, then AddConvertedElements
 * attaches them, descending into the raw nodes. Conversion of a member kind other than a type
 * depends on the project's source model cache. Expression conversion shares one counter field that
 * tracks how deeply ConvertExpression calls are nested.
 */
using System.Diagnostics;
using System;
namespace DevExpress.CodeRush.StructuralParser {
	///<summary>
	///Converts StructuralParser elements to Lite elements.
	///</summary>
	public partial class LiteConverter {
		#region ConvertElementAttributes
		/// <summary>
		/// Copies a member's attribute list onto its Lite counterpart. It returns without change
		/// when either side is null or the list converts to null. Each entry is cast with `as`, so
		/// an entry that is not a LiteAttributeElement is passed to AddAttribute as null.
		/// </summary>
		private void ConvertElementAttributes(LiteMemberElement lite, CodeElement le) {
			if(lite == null || le == null)
				return;
			NodeList attributes = le.Attributes;
			IElementCollection liteList = ConvertElementList(attributes);
			if(liteList == null)
				return;
			for(int i = 0;i < liteList.Count;i++)
				lite.AddAttribute(liteList[i] as LiteAttributeElement);
		}
		/// <summary>
		/// Same flow for an attribute section, reading its AttributeCollection instead of
		/// Attributes, so the attributes inside one section land on the Lite section.
		/// </summary>
		private void ConvertElementAttributes(LiteAttributeSectionElement lite, AttributeSection le) {
			if(lite == null || le == null)
				return;
			NodeList attributes = le.AttributeCollection;
			IElementCollection liteList = ConvertElementList(attributes);
			if(liteList == null)
				return;
			for(int i = 0;i < liteList.Count;i++)
				lite.AddAttribute(liteList[i] as LiteAttributeElement);
		}
		/// <summary>
		/// Parameter variant of the same copy. It reads the parameter's Attributes list and stops
		/// early on null input or a null converted list.
		/// </summary>
		private void ConvertElementAttributes(LiteParameterElement lite, CodeElement param) {
			if(lite == null || param == null)
				return;
			NodeList attributes = param.Attributes;
			IElementCollection liteList = ConvertElementList(attributes);
			if(liteList == null)
				return;
			for(int i = 0;i < liteList.Count;i++)
				lite.AddAttribute(liteList[i] as LiteAttributeElement);
		}
		/// <summary>
		/// Type-parameter variant of the same copy, with the same null handling as the other
		/// overloads.
		/// </summary>
		private void ConvertElementAttributes(LiteTypeParameterElement lite, CodeElement param) {
			if(lite == null || param == null)
				return;
			NodeList attributes = param.Attributes;
			IElementCollection liteList = ConvertElementList(attributes);
			if(liteList == null)
				return;
			for(int i = 0;i < liteList.Count;i++)
				lite.AddAttribute(liteList[i] as LiteAttributeElement);
		}
		#endregion
		#region ConvertAllElementNodes
		/// <summary>
		/// Converts every child that GetChildren yields for le and attaches the results to lite.
		/// AddConvertedElements calls back here for children that could not be converted, so the
		/// walk recurses through those nodes and lifts their converted descendants into the nearest
		/// Lite container.
		/// </summary>
		private void ConvertAllElementNodes(LiteElement lite, LanguageElement le) {
			NodeList children = GetChildren(le);
			ConvertElementNodes(lite, le, children);
		}
		/// <summary>
		/// A null lite, le or child list adds nothing.
		/// </summary>
		private void ConvertElementNodes(LiteElement lite, LanguageElement le, NodeList elements) {
			if(lite == null || le == null)
				return;
			if(elements == null)
				return;
			// The collector holds a mix of LiteElement results and raw LanguageElement entries,
			// which AddConvertedElements tells apart by type.
			IElementCollection collector = new IElementCollection();
			// True when at least one child at this level is a local variable or a
			// NamespaceReference. That flag decides whether the children are wrapped in a fake
			// statement.
			bool addStatement = ConvertElements(collector, elements);
			// Add children into the lite container
			AddConvertedElements(lite, le, collector, addStatement);
		}
		/// <summary>
		/// Only variables with IsLocal set count. Fields, parameters and null give false.
		/// </summary>
		private bool IsLocalVariable(LanguageElement element) {
			return element != null && element is BaseVariable && (element as BaseVariable).IsLocal;
		}
		/// <summary>
		/// Any NamespaceReference counts, whatever its ElementType.
		/// </summary>
		private bool IsUsingDeclaration(LanguageElement element) {
			return element != null && element is NamespaceReference;
		}
		private bool IsForEachDeclaration(LanguageElement element) {
			return element != null && element is ForEach;
		}
		private bool IsCatchDeclaration(LanguageElement element) {
			return element != null && element is Catch;
		}
		/// <summary>
		/// Walks the list in order. It skips entries that are not LanguageElements and skips
		/// constructor initializers. It flattens ExternDeclaration by recursing into its Nodes with
		/// the same collector. It converts the elements that ElementCanBeConverted accepts and
		/// keeps every other element raw for later descent. The returned flag covers only this
		/// level, because the recursive call's result is not used.
		/// </summary>
		private bool ConvertElements(IElementCollection collector, NodeList elements) {
			if(elements == null || collector == null)
				return false;
			bool answer = false;
			// The count is read once, so the list must not change while the loop runs.
			int childrenCount = elements.Count;
			for(int i = 0;i < childrenCount;i++) {
				LanguageElement expression = elements[i] as LanguageElement;
				// A ConstructorInitializer is dropped entirely: it yields no Lite node and is not
				// descended into.
				if(expression == null || expression is ConstructorInitializer)
					continue;
				// An extern declaration adds its children straight into the same collector, so
				// they sit beside its siblings in source order rather than under a node of their
				// own.
				if(expression is ExternDeclaration) {
					ExternDeclaration external = (ExternDeclaration)expression;
					ConvertElements(collector, external.Nodes);
					continue;
				}
				if(ElementCanBeConverted(expression)) {
					// The flag is set before conversion, so it stays true even if ConvertElement
					// then returns null for that element.
					if(IsLocalVariable(expression) || IsUsingDeclaration(expression))
						answer = true;
					// A result that is null or not a LiteElement is dropped and leaves no trace in
					// the collector.
					LiteElement lite = ConvertElement(expression) as LiteElement;
					if(lite != null)
						collector.Add(lite);
				}
				else
					collector.Add(expression);
			}
			return answer;
		}
		/// <summary>
		/// Attaches the collected children to lite. A LiteElement is added directly. A raw
		/// LanguageElement is expanded through ConvertAllElementNodes into the same container, so
		/// its converted descendants appear at this level in its place.
		/// </summary>
		private void AddConvertedElements(LiteElement lite, LanguageElement le, IElementCollection elements, bool addStatement) {
			if(lite == null || elements == null)
				return;
			LiteElement container = lite;
			// Example: a statement whose children include a local variable declaration gets
			// addStatement true. lite then receives one LiteFakeStatement positioned at le, and
			// all converted children go under it. If le is not a Statement, the flag is ignored
			// and children attach straight to lite.
			if(addStatement && (le is Statement)) {
				container = new LiteFakeStatement();
				ConvertFakeStatementLocation(container, le);
				((LiteFakeStatement)container).SetParent(lite);
				lite.AddChild(container);
			}
			int count = elements.Count;
			for(int i = 0;i < count;i++) {
				IElement element = elements[i];
				if(element is LiteElement)
					container.AddChild(element as LiteElement);
				else if(element is LanguageElement)
					ConvertAllElementNodes(container, element as LanguageElement);
			}
		}
		/// <summary>
		/// Copies only the implicit and returned-value flags. The statement overload below also
		/// brings over the iteration expression and the array name modifiers.
		/// </summary>
		private void ConvertLocalDeclarationFlags(LiteParameterElement param, BaseVariable var) {
			param.IsImplicit = var.IsImplicit;
			param.IsReturnedValue = var.IsReturnedValue;
		}
		private void ConvertLocalDeclarationFlags(LiteVariableDeclarationStatement statement, BaseVariable var) {
			statement.IsImplicit = var.IsImplicit;
			statement.IsReturnedValue = var.IsReturnedValue;
			// The iteration expression is optional. A null or non-Expression value leaves the
			// statement's IterationExpression untouched.
			Expression iterationExpression = var.IterationExpression as Expression;
			if(iterationExpression != null)
				statement.IterationExpression = ConvertExpression(iterationExpression);
			ConvertModifiers(statement, var);
		}
		/// <summary>
		/// Modifiers are applied only when the converted list has entries. A null or empty list
		/// leaves the statement's existing modifiers as they are.
		/// </summary>
		private void ConvertModifiers(LiteVariableDeclarationStatement statement, BaseVariable var) {
			IElementCollection modifiers = ConvertElementList(var.ArrayNameModifiers);
			if(modifiers != null && modifiers.Count > 0)
				statement.SetModifiers(modifiers);
		}
		#endregion
		#region ConvertType
		/// <summary>
		/// Maps a type-declaring element to its Lite type through the Convert overload for its
		/// concrete class. Every other kind returns null, which lets ConvertMember fall through to
		/// member kinds. Enum with Enumeration, and Delegate with DelegateDefinition, share one
		/// conversion each.
		/// </summary>
		private LiteTypeElement ConvertType(LanguageElement le) {
			if(le == null)
				return null;
			switch(le.ElementType) {
				case LanguageElementType.Class:
					return (LiteTypeElement)Convert(le as Class);
				case LanguageElementType.ManagedClass:
					return (LiteTypeElement)Convert(le as ManagedClass);
				case LanguageElementType.ManagedStruct:
					return (LiteTypeElement)Convert(le as ManagedStruct);
				case LanguageElementType.ValueClass:
					return (LiteTypeElement)Convert(le as ValueClass);
				case LanguageElementType.ValueStruct:
					return (LiteTypeElement)Convert(le as ValueStruct);
				case LanguageElementType.InterfaceClass:
					return (LiteTypeElement)Convert(le as InterfaceClass);
				case LanguageElementType.InterfaceStruct:
					return (LiteTypeElement)Convert(le as InterfaceStruct);
				case LanguageElementType.Union:
					return (LiteTypeElement)Convert(le as Union);
				case LanguageElementType.Struct:
					return (LiteTypeElement)Convert(le as Struct);
				case LanguageElementType.Module:
					return (LiteTypeElement)Convert(le as Module);
				case LanguageElementType.Interface:
					return (LiteTypeElement)Convert(le as Interface);
				case LanguageElementType.Enum:
				case LanguageElementType.Enumeration:
					return (LiteTypeElement)Convert(le as Enumeration);
				case LanguageElementType.Delegate:
				case LanguageElementType.DelegateDefinition:
					return (LiteTypeElement)Convert(le as DelegateDefinition);
				case LanguageElementType.ElaboratedTypeReference:
					return (LiteTypeElement)Convert(le as ElaboratedTypeReference);
				// This case uses `as` rather than a direct cast, so a result that is not a
				// LiteTypeElement becomes null instead of throwing InvalidCastException. A
				// non-null result of the wrong Lite type from the other cases would throw.
				case LanguageElementType.TemplateModifier:
					return Convert(le as TemplateModifier) as LiteTypeElement;
				default:
					return null;
			}
		}
		/// <summary>
		/// Fills a new Lite type from its declaration in a fixed sequence: location, fake flag,
		/// member flags, ancestor types, children, type parameters, then attributes. Each step
		/// reads from type and writes to element.
		/// </summary>
		private void ConvertTypeInternals(LiteTypeElement element, TypeDeclaration type) {
			ConvertLocation(element, type);
			ConvertFakeFlag(element, type);
			ConvertMemberFlags(element, type);
			ConvertAncestorTypes(element, type);
			ConvertChildren(element, type);
			ConvertTypeParameters(element, type);
			ConvertElementAttributes(element, type);
		}
		#endregion
		#region ConvertMember
		/// <summary>
		/// Returns null when there is no project or when its SourceModel is not a
		/// ProjectSourceModelCache.
		/// </summary>
		private ProjectSourceModelCache GetProjectSourceModelCache(IProjectElement project) {
			if(project == null)
				return null;
			return project.SourceModel as ProjectSourceModelCache;
		}
		/// <summary>
		/// Types are tried first and returned as soon as one converts. For any other element, a
		/// project cache with KeepMethods false makes the result null. Types are then still
		/// converted, but methods, properties, fields, events, accessors and enum items are not.
		/// With no cache, member conversion goes ahead.
		/// </summary>
		private LiteMemberElement ConvertMember(LanguageElement le) {
			if(le == null)
				return null;
			LiteMemberElement answer = ConvertType(le);
			if(answer != null)
				return answer;
			ProjectSourceModelCache cache = GetProjectSourceModelCache(le.Project);
			// Example: le is a Method, its project's cache has KeepMethods false, so the method
			// returns null before reaching the switch.
			if(cache != null && !cache.KeepMethods)
				return null;
			switch(le.ElementType) {
				case LanguageElementType.Method:
				case LanguageElementType.FunctionPointerMethod:
					return (LiteMemberElement)Convert(le as Method);
				case LanguageElementType.Property:
					return (LiteMemberElement)Convert(le as Property);
				case LanguageElementType.Get:
					return (LiteMemberElement)Convert(le as Get);
				case LanguageElementType.Set:
					return (LiteMemberElement)Convert(le as Set);
				case LanguageElementType.Event:
					return (LiteMemberElement)Convert(le as Event);
				case LanguageElementType.EventAdd:
					return (LiteMemberElement)Convert(le as EventAdd);
				case LanguageElementType.EventRemove:
					return (LiteMemberElement)Convert(le as EventRemove);
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.ObjectMemberInitializationVariable:
					return (LiteMemberElement)Convert(le as InitializedVariable);
				case LanguageElementType.Const:
				case LanguageElementType.ObjectIndexerInitializationConstant:
					return (LiteMemberElement)Convert(le as Const);
				case LanguageElementType.BitFieldVolatile:
					return (LiteMemberElement)Convert(le as BitFieldVolatile);
				case LanguageElementType.BitFieldVariable:
					return (LiteMemberElement)Convert(le as BitFieldVariable);
				case LanguageElementType.BitFieldConst:
					return (LiteMemberElement)Convert(le as BitFieldConst);
				case LanguageElementType.Variable:
				case LanguageElementType.VolatileVariable:
				case LanguageElementType.ImplicitVariable:
					return (LiteMemberElement)Convert(le as Variable);
				case LanguageElementType.EnumItem:
				case LanguageElementType.EnumElement:
					return (LiteMemberElement)Convert(le as EnumElement);
				// A TemplateModifier reaches this point only when ConvertType's conversion did not
				// give a LiteTypeElement. It is then converted again and kept only if that result
				// is a LiteMemberElement.
				case LanguageElementType.TemplateModifier:
					return Convert(le as TemplateModifier) as LiteMemberElement;
				// answer is always null here, since a non-null type result returned earlier, so
				// unlisted kinds yield null.
				default:
					return answer;
			}
		}
		#endregion
		#region ConvertStatement
		/// <summary>
		/// Routes a statement-level element to its ConvertToStatement overload by ElementType.
		/// Assignments, method calls, variables, constants and initialized variables are handled
		/// here when they stand as statements. Unlisted kinds fall to the default branch, which
		/// matches namespace references by type and empty statements by test, and returns null for
		/// anything else.
		/// </summary>
		private LiteElement ConvertStatement(LanguageElement element) {
			if(element == null)
				return null;
			LanguageElementType elementType = element.ElementType;
			switch(elementType) {
				case LanguageElementType.Assignment:
					return (LiteElement)ConvertToStatement(element as Assignment);
				case LanguageElementType.MethodCall:
					return (LiteElement)ConvertToStatement(element as MethodCall);
				case LanguageElementType.ReDim:
					return (LiteElement)ConvertToStatement(element as ReDim);
				case LanguageElementType.InitializedVariable:
					return (LiteElement)ConvertToStatement(element as InitializedVariable);
				case LanguageElementType.Return:
					return (LiteElement)ConvertToStatement(element as Return);
				case LanguageElementType.If:
					return (LiteElement)ConvertToStatement(element as If);
				case LanguageElementType.Else:
					return (LiteElement)ConvertToStatement(element as Else);
				case LanguageElementType.ElseIf:
					return (LiteElement)ConvertToStatement(element as ElseIf);
				case LanguageElementType.For:
					return (LiteElement)ConvertToStatement(element as For);
				case LanguageElementType.ForEach:
					return (LiteElement)ConvertToStatement(element as ForEach);
				case LanguageElementType.While:
					return (LiteElement)ConvertToStatement(element as While);
				case LanguageElementType.Try:
					return (LiteElement)ConvertToStatement(element as Try);
				case LanguageElementType.Catch:
					return (LiteElement)ConvertToStatement(element as Catch);
				case LanguageElementType.Finally:
					return (LiteElement)ConvertToStatement(element as Finally);
				case LanguageElementType.Continue:
					return (LiteElement)ConvertToStatement(element as Continue);
				case LanguageElementType.Stop:
					return (LiteElement)ConvertToStatement(element as Stop);
				case LanguageElementType.Case:
					return (LiteElement)ConvertToStatement(element as Case);
				case LanguageElementType.Switch:
					return (LiteElement)ConvertToStatement(element as Switch);
				case LanguageElementType.CaseClause:
					return (LiteElement)ConvertToStatement(element as CaseClause);
				case LanguageElementType.ImplicitVariable:
					return (LiteElement)ConvertToStatement(element as ImplicitVariable);
				case LanguageElementType.Variable:
					return (LiteElement)ConvertToStatement(element as Variable);
				case LanguageElementType.Break:
					return (LiteElement)ConvertToStatement(element as Break);
				case LanguageElementType.UsingStatement:
					return (LiteElement)ConvertToStatement(element as UsingStatement);
				case LanguageElementType.QueryIdent:
					return (LiteElement)ConvertToStatement(element as QueryIdent);
				case LanguageElementType.YieldReturn:
					return (LiteElement)ConvertToStatement(element as YieldReturn);
				case LanguageElementType.YieldBreak:
					return (LiteElement)ConvertToStatement(element as YieldBreak);
				case LanguageElementType.Throw:
					return (LiteElement)ConvertToStatement(element as Throw);
				case LanguageElementType.Lock:
					return (LiteElement)ConvertToStatement(element as Lock);
				case LanguageElementType.Do:
					return (LiteElement)ConvertToStatement(element as Do);
				case LanguageElementType.Const:
					return (LiteElement)ConvertToStatement(element as Const);
				case LanguageElementType.AddHandler:
					return (LiteElement)ConvertToStatement(element as AddHandler);
				case LanguageElementType.RemoveHandler:
					return (LiteElement)ConvertToStatement(element as RemoveHandler);
				case LanguageElementType.Unchecked:
					return (LiteElement)ConvertToStatement(element as Unchecked);
				case LanguageElementType.Checked:
					return (LiteElement)ConvertToStatement(element as Checked);
				case LanguageElementType.UnsafeStatement:
					return (LiteElement)ConvertToStatement(element as UnsafeStatement);
				case LanguageElementType.Block:
					return (LiteElement)ConvertToStatement(element as Block);
				case LanguageElementType.With:
					return (LiteElement)ConvertToStatement(element as With);
				case LanguageElementType.Fixed:
					return (LiteElement)ConvertToStatement(element as Fixed);
				case LanguageElementType.CallStatement:
					return (LiteElement)ConvertToStatement(element as CallStatement);
				case LanguageElementType.NestedMethod:
					return (LiteElement)ConvertToStatement(element as NestedMethod);
				// The Option kind is converted as the OptionStatement class.
				case LanguageElementType.Option:
					return (LiteElement)ConvertToStatement(element as OptionStatement);
				case LanguageElementType.Goto:
					return (LiteElement)ConvertToStatement(element as Goto);
				case LanguageElementType.Label:
					return (LiteElement)ConvertToStatement(element as Label);
				case LanguageElementType.Exit:
					return (LiteElement)ConvertToStatement(element as Exit);
				default:
					// This is matched by type rather than kind, so any NamespaceReference whose
					// ElementType is not listed above still converts.
					if(element is NamespaceReference)
						return (LiteElement)ConvertToStatement(element as NamespaceReference);
					// An element that IsEmptyStatement accepts is cast with `as`. A non-Statement
					// therefore reaches ConvertEmptyStatement as null and yields null.
					if(IsEmptyStatement(element))
						return ConvertEmptyStatement(element as Statement);
					else
						return null;
			}
		}
		/// <summary>
		/// Builds a placeholder that keeps the statement's name, location and fake flag, with no
		/// children or body.
		/// </summary>
		private LiteStatement ConvertEmptyStatement(Statement statement) {
			if(statement == null)
				return null;
			LiteEmptyStatement emptyStatement = new LiteEmptyStatement();
			emptyStatement.Name = statement.Name;
			ConvertLocation(emptyStatement, statement);
			ConvertFakeFlag(emptyStatement, statement);
			return emptyStatement;
		}
		#endregion
		#region ConvertVariable
		/// <summary>
		/// Builds a plain or an optional Lite parameter according to IsOptional. Only the optional
		/// form carries a converted default value, which stays unset when DefaultValueExpression is
		/// null. A null parameter gives null.
		/// </summary>
		private LiteParameterElement CreateParameterElement(Param parameter, LiteTypeReferenceExpression type) {
			if(parameter == null)
				return null;
			LiteParameterElement result;
			if(parameter.IsOptional == false)
				result = new LiteParameterElement(parameter.Name, type);
			else {	//optional
				LiteOptionalParameterElement optional = new LiteOptionalParameterElement(parameter.Name, type);
				Expression defaultValueExpression = parameter.DefaultValueExpression;
				if(defaultValueExpression != null)
					optional.DefaultValue = ConvertExpression(defaultValueExpression);
				result = optional;
			}
			return result;
		}
		/// <summary>
		/// Chooses the Lite shape by testing the role flags in order: IsField, then IsParameter,
		/// then IsLocal. A variable with several flags takes the first match. Fields become
		/// LiteFieldElement and also carry the volatile and WithEvents flags. Parameters go through
		/// CreateParameterElement. Locals, and variables with none of these roles, become
		/// LiteVariableDeclarationStatement with identical settings.
		/// </summary>
		private IBaseVariable ConvertBaseVariable(BaseVariable variable) {
			if(variable == null)
				return null;
			// The role flags are read through the IBaseVariable view of the same object.
			IBaseVariable baseVariable = variable;
			// The type reference is converted once and shared by whichever shape is built. A
			// result that is not a LiteTypeReferenceExpression becomes a null type.
			LiteTypeReferenceExpression typeReference = Convert(variable.MemberTypeReference) as LiteTypeReferenceExpression;
			IBaseVariable newVariable = null;
			if(baseVariable.IsField) {
				LiteFieldElement field = new LiteFieldElement(variable.Name, typeReference);
				field.IsTypeDef = variable.IsTypeDef;
				field.IsObjectCreationInit = variable.IsObjectCreationInit;
				field.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;
				field.IsVolatile = variable.IsVolatile;
				field.IsWithEvents = variable.IsWithEvents;
				newVariable = field;
				ConvertModifiers(field, variable);
			}
			else if(baseVariable.IsParameter) {
				// Optional parameters come back as LiteOptionalParameterElement, already holding
				// their converted default value.
				LiteParameterElement parameter = CreateParameterElement(variable as Param, typeReference);
				parameter.IsImplicit = variable.IsImplicit;
				parameter.IsReturnedValue = variable.IsReturnedValue;
				newVariable = (IBaseVariable)parameter;
			}
			else if(baseVariable.IsLocal) {
				LiteVariableDeclarationStatement localVariable = new LiteVariableDeclarationStatement(variable.Name, typeReference);
				localVariable.IsImplicit = variable.IsImplicit;
				localVariable.IsReturnedValue = variable.IsReturnedValue;
				localVariable.IsTypeDef = variable.IsTypeDef;
				localVariable.IsObjectCreationInit = variable.IsObjectCreationInit;
				localVariable.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;
				newVariable = localVariable;
				ConvertModifiers(localVariable, variable);
			}
			else {
				// A variable that is neither field, parameter nor local is converted exactly like
				// a local.
				LiteVariableDeclarationStatement localVariable = new LiteVariableDeclarationStatement(variable.Name, typeReference);
				localVariable.IsImplicit = variable.IsImplicit;
				localVariable.IsReturnedValue = variable.IsReturnedValue;
				localVariable.IsTypeDef = variable.IsTypeDef;
				localVariable.IsObjectCreationInit = variable.IsObjectCreationInit;
				localVariable.IsFixedSizeBuffer = variable.IsFixedSizeBuffer;
				newVariable = localVariable;
				ConvertModifiers(localVariable, variable);
			}
			return newVariable;
		}
		#endregion
		#region ConvertExpression
		/// <summary>
		/// Routes an expression to its Convert overload by ElementType. _ConvertExpressionCounter
		/// counts the ConvertExpression calls currently on the stack. Once that count exceeds
		/// MAX_ConvertExpressionCount, the innermost call returns null, so nested conversion stops
		/// at a fixed depth. Example: with a limit of N, the call at nesting depth N+1 returns null
		/// and its parent receives a null subexpression.
		/// </summary>
		private LiteExpression ConvertExpression(Expression le) {
			if(le == null)
				return null;
			try {
				// The increment happens before the limit check so that the decrement in finally
				// balances it on the early return as well.
				_ConvertExpressionCounter++;
				if(_ConvertExpressionCounter > MAX_ConvertExpressionCount)
					return null;
				// Kinds not listed in the switch leave result null.
				LiteExpression result = null;
				switch(le.ElementType) {
					case LanguageElementType.AggregateExpression:
						result = (LiteExpression)Convert(le as AggregateExpression);
						break;
					case LanguageElementType.AwaitExpression:
						result = (LiteExpression)Convert(le as AwaitExpression);
						break;
					case LanguageElementType.FromExpression:
						result = (LiteExpression)Convert(le as FromExpression);
						break;
					case LanguageElementType.InExpression:
						result = (LiteExpression)Convert(le as InExpression);
						break;
					case LanguageElementType.JoinExpression:
						result = (LiteExpression)Convert(le as JoinExpression);
						break;
					case LanguageElementType.JoinIntoExpression:
						result = (LiteExpression)Convert(le as JoinIntoExpression);
						break;
					case LanguageElementType.QueryExpression:
						result = (LiteExpression)Convert(le as QueryExpression);
						break;
					case LanguageElementType.LetExpression:
						result = (LiteExpression)Convert(le as LetExpression);
						break;
					case LanguageElementType.WhereExpression:
						result = (LiteExpression)Convert(le as WhereExpression);
						break;
					case LanguageElementType.OrderingExpression:
						result = (LiteExpression)Convert(le as OrderingExpression);
						break;
					case LanguageElementType.OrderByExpression:
						result = (LiteExpression)Convert(le as OrderByExpression);
						break;
					case LanguageElementType.SelectExpression:
						result = (LiteExpression)Convert(le as SelectExpression);
						break;
					case LanguageElementType.IntoExpression:
						result = (LiteExpression)Convert(le as IntoExpression);
						break;
					case LanguageElementType.GroupByExpression:
						result = (LiteExpression)Convert(le as GroupByExpression);
						break;
					case LanguageElementType.LambdaExpression:
						result = (LiteExpression)Convert(le as LambdaExpression);
						break;
					case LanguageElementType.LambdaFunctionExpression:
						result = (LiteExpression)Convert(le as LambdaFunctionExpression);
						break;
					case LanguageElementType.ObjectInitializerExpression:
						result = (LiteExpression)Convert(le as ObjectInitializerExpression);
						break;
					case LanguageElementType.MemberInitializerExpression:
						result = (LiteExpression)Convert(le as MemberInitializerExpression);
						break;
					case LanguageElementType.AddressOfExpression:
						result = (LiteExpression)Convert(le as AddressOfExpression);
						break;
					case LanguageElementType.AnonymousMethodExpression:
						result = (LiteExpression)Convert(le as AnonymousMethodExpression);
						break;
					case LanguageElementType.AnonymousConstructorExpression:
						result = (LiteExpression)Convert(le as AnonymousConstructorExpression);
						break;
					case LanguageElementType.ArgumentDirectionExpression:
						result = (LiteExpression)Convert(le as ArgumentDirectionExpression);
						break;
					case LanguageElementType.ArrayCreateExpression:
						result = (LiteExpression)Convert(le as ArrayCreateExpression);
						break;
					case LanguageElementType.ArrayInitializerExpression:
						result = (LiteExpression)Convert(le as ArrayInitializerExpression);
						break;
					case LanguageElementType.ObjectCollectionInitializer:
						result = (LiteExpression)Convert(le as ObjectCollectionInitializer);
						break;
					case LanguageElementType.AssignmentExpression:
						result = (LiteExpression)Convert(le as AssignmentExpression);
						break;
					case LanguageElementType.AttributeVariableInitializer:
						result = (LiteExpression)Convert(le as AttributeVariableInitializer);
						break;
					case LanguageElementType.BaseReferenceExpression:
						result = (LiteExpression)Convert(le as BaseReferenceExpression);
						break;
					// The Equals kind is converted as the EqualsExpression class.
					case LanguageElementType.Equals:
						result = (LiteExpression)Convert(le as EqualsExpression);
						break;
					case LanguageElementType.BinaryOperatorExpression:
						result = (LiteExpression)Convert(le as BinaryOperatorExpression);
						break;
					case LanguageElementType.CheckedExpression:
						result = (LiteExpression)Convert(le as CheckedExpression);
						break;
					case LanguageElementType.ThisReferenceExpression:
						result = (LiteExpression)Convert(le as ThisReferenceExpression);
						break;
					case LanguageElementType.MyClassExpression:
						result = (LiteExpression)Convert(le as MyClassExpression);
						break;
					case LanguageElementType.Unchecked:
					// The Unchecked kind, also handled as a statement by ConvertStatement, is
					// converted here as an UncheckedExpression.
					case LanguageElementType.UncheckedExpression:
						result = (LiteExpression)Convert(le as UncheckedExpression);
						break;
					case LanguageElementType.ConditionalExpression:
						result = (LiteExpression)Convert(le as ConditionalExpression);
						break;
					case LanguageElementType.IfOperatorExpression:
						result = (LiteExpression)Convert(le as IfOperatorExpression);
						break;
					case LanguageElementType.ConditionalTypeCast:
						result = (LiteExpression)Convert(le as ConditionalTypeCast);
						break;
					case LanguageElementType.DefaultValueExpression:
						result = (LiteExpression)Convert(le as DefaultValueExpression);
						break;
					case LanguageElementType.Is:
						result = (LiteExpression)Convert(le as Is);
						break;
					case LanguageElementType.IsNot:
						result = (LiteExpression)Convert(le as IsNot);
						break;
					case LanguageElementType.LogicalInversion:
						result = (LiteExpression)Convert(le as LogicalInversion);
						break;
					case LanguageElementType.LogicalOperation:
						result = (LiteExpression)Convert(le as LogicalOperation);
						break;
					case LanguageElementType.ParenthesizedExpression:
						result = (LiteExpression)Convert(le as ParenthesizedExpression);
						break;
					case LanguageElementType.RelationalOperation:
						result = (LiteExpression)Convert(le as RelationalOperation);
						break;
					case LanguageElementType.ReDimExpression:
						result = (LiteExpression)Convert(le as ReDimExpression);
						break;
					case LanguageElementType.SizeOfExpression:
						result = (LiteExpression)Convert(le as SizeOfExpression);
						break;
					case LanguageElementType.TypeOfExpression:
						result = (LiteExpression)Convert(le as TypeOfExpression);
						break;
					case LanguageElementType.MemberAccessExpression:
						result = (LiteExpression)Convert(le as MemberAccessExpression);
						break;
					case LanguageElementType.NullCoalescingExpression:
						result = (LiteExpression)Convert(le as NullCoalescingExpression);
						break;
					case LanguageElementType.PrimitiveExpression:
						result = (LiteExpression)Convert(le as PrimitiveExpression);
						break;
					case LanguageElementType.TypeCastExpression:
					case LanguageElementType.RefValueExpression:
					case LanguageElementType.NewCastExpression:
					case LanguageElementType.ReinterpretCastExpression:
					case LanguageElementType.ConstCastExpression:
					case LanguageElementType.DynamicCastExpression:
					case LanguageElementType.StaticCastExpression:
						// All the cast-like kinds above share the TypeCastExpression conversion.
						result = (LiteExpression)Convert(le as TypeCastExpression);
						break;
					case LanguageElementType.CastTargetExpression:
						result = (LiteExpression)Convert(le as CastTargetExpression);
						break;
					case LanguageElementType.CTypeExpression:
						result = (LiteExpression)Convert(le as CTypeExpression);
						break;
					case LanguageElementType.DirectCastExpression:
						result = (LiteExpression)Convert(le as DirectCastExpression);
						break;
					case LanguageElementType.TypeCheck:
						result = (LiteExpression)Convert(le as TypeCheck);
						break;
					case LanguageElementType.TypeOfIsExpression:
						result = (LiteExpression)Convert(le as TypeOfIsExpression);
						break;
					case LanguageElementType.UnaryDecrement:
						result = (LiteExpression)Convert(le as UnaryDecrement);
						break;
					case LanguageElementType.UnaryIncrement:
						result = (LiteExpression)Convert(le as UnaryIncrement);
						break;
					case LanguageElementType.UnaryOperatorExpression:
						result = (LiteExpression)Convert(le as UnaryOperatorExpression);
						break;
					case LanguageElementType.ElementReferenceExpression:
					case LanguageElementType.QualifiedElementReference:
					case LanguageElementType.ParseTreeAttributeAccessElementReferenceExpression:
					case LanguageElementType.PrefixUnaryElementReferenceExpression:
						// Four reference kinds share the ElementReferenceExpression conversion.
						result = (LiteExpression)Convert(le as ElementReferenceExpression);
						break;
					case LanguageElementType.XmlElementReferenceExpression:
						result = (LiteExpression)Convert(le as XmlElementReferenceExpression);
						break;
					case LanguageElementType.XmlAttributeReferenceExpression:
						result = (LiteExpression)Convert(le as XmlAttributeReferenceExpression);
						break;
					case LanguageElementType.QualifiedAliasExpression:
						result = (LiteExpression)Convert(le as QualifiedAliasExpression);
						break;
					case LanguageElementType.ObjectCreationExpression:
						result = (LiteExpression)Convert(le as ObjectCreationExpression);
						break;
					case LanguageElementType.IndexerExpression:
						result = (LiteExpression)Convert(le as IndexerExpression);
						break;
					case LanguageElementType.MethodReferenceExpression:
						result = (LiteExpression)Convert(le as MethodReferenceExpression);
						break;
					case LanguageElementType.PointerMethodReference:
						result = (LiteExpression)Convert(le as PointerMethodReference);
						break;
					case LanguageElementType.ManagedObjectCreationExpression:
						result = (LiteExpression)Convert(le as ManagedObjectCreationExpression);
						break;
					case LanguageElementType.ManagedArrayCreateExpression:
						result = (LiteExpression)Convert(le as ManagedArrayCreateExpression);
						break;
					case LanguageElementType.CppQualifiedElementReference:
						result = (LiteExpression)Convert(le as CppQualifiedElementReference);
						break;
					case LanguageElementType.PointerElementReference:
						result = (LiteExpression)Convert(le as PointerElementReference);
						break;
					case LanguageElementType.MethodCallExpression:
						result = (LiteExpression)Convert(le as MethodCallExpression);
						break;
					case LanguageElementType.AggregateMethodCallExpression:
						result = (LiteExpression)Convert(le as AggregateMethodCallExpression);
						break;
					case LanguageElementType.GetXmlNamespaceOperator:
						result = (LiteExpression)Convert(le as GetXmlNamespaceOperator);
						break;
					case LanguageElementType.TypeReferenceExpression:
					case LanguageElementType.ElaboratedTypeReference:
						// Here ElaboratedTypeReference is converted as a type reference
						// expression, whereas ConvertType converts the same kind as a type.
						result = (LiteExpression)Convert(le as TypeReferenceExpression);
						break;
					case LanguageElementType.ParenthesizedTypeReferenceExpression:
						result = (LiteExpression)Convert(le as ParenthesizedTypeReferenceExpression);
						break;
					case LanguageElementType.FunctionPointerTypeReference:
						result = (LiteExpression)Convert(le as FunctionPointerTypeReference);
						break;
					case LanguageElementType.QualifiedTypeReference:
						// Qualified type references share the TypeReferenceExpression conversion.
						result = (LiteExpression)Convert(le as TypeReferenceExpression);
						break;
					case LanguageElementType.QualifiedMethodReference:
						result = (LiteExpression)Convert(le as QualifiedMethodReference);
						break;
					case LanguageElementType.QualifiedNestedReference:
						result = (LiteExpression)Convert(le as QualifiedNestedReference);
						break;
					case LanguageElementType.QualifiedNestedTypeReference:
						result = (LiteExpression)Convert(le as QualifiedNestedTypeReference);
						break;
					case LanguageElementType.NamespaceReferenceExpression:
						// Namespace reference expressions also share the TypeReferenceExpression
						// conversion.
						result = (LiteExpression)Convert(le as TypeReferenceExpression);
						break;
					case LanguageElementType.DeleteExpression:
					case LanguageElementType.DeleteArrayExpression:
						result = (LiteExpression)Convert(le as DeleteExpression);
						break;
					case LanguageElementType.ComplexExpression:
						result = (LiteExpression)Convert(le as ComplexExpression);
						break;
					case LanguageElementType.XmlExpression:
						result = (LiteExpression)Convert(le as XmlExpression);
						break;
					case LanguageElementType.ShortInitializeExpression:
						result = (LiteExpression)Convert(le as ShortInitializeExpression);
						break;
					case LanguageElementType.EmptyArgumentExpression:
						result = (LiteExpression)Convert(le as EmptyArgumentExpression);
						break;
					case LanguageElementType.QueryableCollectionReferenceExpression:
						result = (LiteExpression)Convert(le as QueryableCollectionReferenceExpression);
						break;
					case LanguageElementType.MarkupExtensionExpression:
						result = (LiteExpression)Convert(le as MarkupExtensionExpression);
						break;
				}
				// The IsStatement flag is copied so an expression used as a statement stays marked
				// as one in the Lite tree.
				if(result != null)
					result.IsStatement = le.IsStatement;
				return result;
			}
			finally {
				// Runs on every exit, including the early return and exceptions, so the counter
				// always equals the current nesting depth.
				_ConvertExpressionCounter--;
			}
		}
		#endregion
	}
}
