/*
 * Offers four code actions that, for a parameter of a method or constructor, declare a matching
 * field or auto-implemented property and assign the parameter to it. Each availability check runs
 * IsAvailable, which collects candidate parameters from the active element, checks where the caret
 * or selection sits, checks the enclosing method, and drops parameters already assigned to a
 * field. Apply and preview both rebuild the same parameter list and generate declaration text and
 * assignment text for each parameter. They also compute two insertion points: one in the type for
 * the declarations and one in the method body for the assignments. Apply inserts both fragments in
 * one text expansion, while preview strips the expansion tags and shows the two fragments.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.Platform;
using DevExpress.Refactor.Core;
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Code_Declare
{
	/// <summary>
	/// Hosts the four code providers; all their handlers share the helper methods below, and the
	/// mode value passed in picks field or property output and one or all parameters.
	/// </summary>
	public class DeclareFieldWithInitializerPlugIn : StandardPlugIn
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Each of the four providers is created and wired to its Apply, CheckAvailability and
		/// PreparePreview handlers in InitializeComponent; the two property providers also get a
		/// LanguageSupported handler.
		/// </summary>
		private DevExpress.CodeRush.Core.CodeProvider cpDeclareFieldInitializer;
		private DevExpress.CodeRush.Core.CodeProvider cpDeclareFieldsInitializers;
		private DevExpress.CodeRush.Core.CodeProvider cpDeclarePropertyInitializer;
		private DevExpress.CodeRush.Core.CodeProvider cpDeclarePropertiesInitializers;

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Keeps the parameters that HasFieldAssignment reports as not yet stored. A null input
		/// yields an empty collection, so callers can test Count without a null check.
		/// </summary>
		private LanguageElementCollection GetParametersWithoutAssignmentsToField(LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (parameters == null)
				return result;

			LanguageElement element;
			foreach (LanguageElement param in parameters)
			{
				// References are searched only inside the parameter's own method or accessor, so
				// assignments elsewhere in the type do not hide the parameter.
				element = param.GetParentMethodOrAccessor();
				IElementCollection references = param.FindAllReferences(element);
				if (!HasFieldAssignment(references, mode))
					result.Add(param);
			}
			return result;
		}
		/// <summary>
		/// Reports whether any reference to a parameter sits inside an assignment that counts as
		/// storing it. No references, or a null collection, means false.
		/// </summary>
		private bool HasFieldAssignment(IElementCollection references, DeclareInitializerMode mode)
		{
			if (references == null || references.Count == 0)
				return false;

			foreach (object item in references)
			{
				// The reference itself may be on either side, so the code climbs to the enclosing
				// assignment rather than inspecting the reference node.
				IAssignmentStatement assignment = ((IElement)item).GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
				if (assignment != null)
				{
					// In the two property modes any enclosing assignment is enough to exclude the
					// parameter, without resolving what the left side is.
					if (mode == DeclareInitializerMode.PropertySingleParam || mode == DeclareInitializerMode.PropertyAllParams)
						return true;
					IExpression expression = assignment.LeftSide;
					if (expression != null)
					{
						// For field modes the left side is resolved to its declaration, and only a
						// field declaration counts; assigning to a local or another parameter
						// leaves the parameter available.
						IElement declaration = ((LanguageElement)expression).GetDeclaration(false);
						if (declaration is IFieldElement)
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Checks only the first parameter's parent, because all candidates come from the same
		/// method. It rejects abstract, extern, prototype and DllImport methods and those without a
		/// braced body, since none of these has a body to receive an assignment.
		/// </summary>
		private bool IsValidParametersParent(LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			if (parameters == null)
				return false;

			LanguageElement param = parameters[0];
			if (param == null)
				return false;
			Method method = param.Parent as Method;
			if (method == null)
				return false;
			if (method.IsAbstract)
				return false;
			if (method.IsExtern)
				return false;
			if (method is MethodPrototype)
				return false;
			if (!method.HasDelimitedBlock)
				return false;
			if (method.HasDllImportAttribute)
				return false;
			return true;
		}
		/// <summary>
		/// Requires the caret or selection to match the target. In single modes that is the
		/// parameter, and in all-parameter modes the method name, so a provider is not offered from
		/// an unrelated spot inside the signature.
		/// </summary>
		private bool IsValidSelection(LanguageElementCollection parameters, bool selectionExists, SourceRange selectionRange, SourcePoint caret, DeclareInitializerMode mode)
		{
			if (parameters == null)
				return false;

			LanguageElement param = parameters[0];

			// A selection must cover exactly the parameter's range; a partial selection disables
			// the action, while a bare caret only needs to fall inside the range.
			if (mode == DeclareInitializerMode.FieldSingleParam || mode == DeclareInitializerMode.PropertySingleParam)	// only one param
			{
				SourceRange paramRange = param.Range;
				if (selectionExists)
					return selectionRange == paramRange;
				else
					return paramRange.Contains(caret);
			}
			else
			{
				// The all-parameter modes are anchored on the method name, matching
				// GetAvailableParameters, which in those modes needs the active element to be the
				// method itself.
				Method method = param.GetParentMethod();
				if (method == null)
					return false;

				if (selectionExists)
					return selectionRange == method.NameRange;
				else
					return method.NameRange.Contains(caret);
			}
		}
		/// <summary>
		/// Used only by the two property providers to gate their availability on the host version.
		/// </summary>
		private bool IsValidVSVersion()
		{
			return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008);
		}
		/// <summary>
		/// Runs the checks from cheapest to most costly, and the reference search in
		/// GetParametersWithoutAssignmentsToField comes last. The first failing check returns
		/// false.
		/// </summary>
		private bool IsAvailable(CheckContentAvailabilityEventArgs ea, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetAvailableParameters(ea.Element, mode);

			if (parameters == null || parameters.Count == 0)
				return false;
			if (!IsValidSelection(parameters, ea.SelectionExists, ea.SelectionRange, ea.Caret, mode))
				return false;
			if (!IsValidParametersParent(parameters, mode))
				return false;

			// Some parameters have been assigned to fields
			LanguageElementCollection availableParameters = GetParametersWithoutAssignmentsToField(parameters, mode);
			if (availableParameters == null || availableParameters.Count == 0)
				return false;

			// To declare fields or properties for all params, there must be more than one param without assingment to fields 
			if ((mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.PropertyAllParams) && availableParameters.Count <= 1)
				return false;

			return true;
		}
		/// <summary>
		/// Accepts either the parameter itself or any element nested in it, such as its type
		/// reference, by climbing to the nearest parameter ancestor.
		/// </summary>
		private Param GetActiveParameter(LanguageElement element)
		{
			if (element == null)
				return null;

			Param param = element as Param;
			if (param == null)
				param = element.GetParent(LanguageElementType.Param) as Param;
			return param;
		}
		/// <summary>
		/// In single modes it returns at most one parameter, found from the active element. In
		/// all-parameter modes it returns every parameter of the active method, and returns none if
		/// the active element is not a method.
		/// </summary>
		private LanguageElementCollection GetAvailableParameters(LanguageElement active, DeclareInitializerMode mode)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (active == null)
				return result;

			if (mode == DeclareInitializerMode.FieldSingleParam || mode == DeclareInitializerMode.PropertySingleParam)	// only one param
			{
				Param param = GetActiveParameter(active);        
				// A variable argument list marker is skipped, because it has no single type or
				// name to declare a member for.
				if (param != null && !param.IsArgList)
					result.Add(param);
			}
			else
			{
				Method method = active as Method;
				if (method == null)
					return result;

				result.AddRange(method.Parameters);
			}
			return result;
		}
		/// <summary>
		/// Builds the assignment text from parameter to new member. It returns empty when the
		/// parameter or name is missing, or when the member already holds an identical assignment.
		/// </summary>
		private string GetInitializerCode(Param param, string objectName, bool assignmentIsLast)
		{
			if (param == null || string.IsNullOrEmpty(objectName))
				return string.Empty;
			string assignmentCode;

			string paramName = objectName;
			// paramName receives the new member name with its expansion tags stripped, so it can
			// be compared with the parameter name; memberName holds the parameter name.
			CodeRush.StrUtil.RemoveTagsForPreview(ref paramName);
			string memberName = param.Name;
			object qualifier = null;

			Member member = param.GetParentMethodOrPropertyOrEvent() as Member;
			// The caret and block anchor commands wrap the name so that, after insertion, the
			// caret lands on the new member name in the assignment.
			objectName = TextCommands.Caret + objectName + TextCommands.BlockAnchor;
			// When the member name equals the parameter name, an unqualified assignment would
			// assign the parameter to itself. For a parameter count and a field count, the left
			// side becomes this.count, or TypeName.count when the member is static.
			if (paramName == memberName)
			{
				Expression childNode;
				if (member != null && member.IsStatic)
					childNode = new SnippetExpression(member.GetParentTypeDeclaration().Name);
				else
					childNode = new ThisReferenceExpression();
				qualifier = new QualifiedElementReference(childNode, objectName, SourceRange.Empty);
			}
			else
				qualifier = objectName;

			assignmentCode  = string.Empty;
			ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
			// An out parameter must be assigned before it is read, so a default-value assignment
			// to the parameter is emitted first, followed by the assignment into the member.
			if (param.IsOutParam)
			{
				Assignment defaultAssignment = elementBuilder.BuildAssignment(memberName, DefaultValueGenerator.GetDefaultInitializerForType(param.MemberTypeReference));
				assignmentCode += CodeHelper.GenerateCode(defaultAssignment, false);
			}

			Assignment assignment = elementBuilder.BuildAssignment(qualifier, memberName);
			assignmentCode += CodeHelper.GenerateCode(assignment, false);

			// Scans the member's direct child nodes for an assignment whose right side names the
			// parameter and whose left side names the new member; if one exists, the whole text is
			// discarded to avoid a duplicate.
			if (member != null)
				for (int j = 0; j < member.NodeCount; j++)
				{
					Assignment codeItem = member.Nodes[j] as Assignment;
					if (codeItem != null)
						if (codeItem.Expression != null)
							if (codeItem.Expression.Name == param.Name)
								if (codeItem.LeftSide != null)
									if (codeItem.LeftSide.Name == paramName)
										return string.Empty;
				}

			// When the insertion point is the end of the last statement, the text must start on a
			// new line instead of following that statement on the same line.
			if (assignmentIsLast)
				assignmentCode = "\r\n" + assignmentCode;
			return assignmentCode;
		}
		/// <summary>
		/// Finds where assignments go in the method body and sets assignmentIsLast when the point
		/// is the end of the final statement rather than the start of one. It returns an empty
		/// point when there is no parameter or enclosing method.
		/// </summary>
		private SourcePoint GetInitializerInsertionPoint(LanguageElement param, out bool assignmentIsLast)
		{
			assignmentIsLast = false;

			SourcePoint result = SourcePoint.Empty;
			if (param == null)
				return result;

			// property initializers insert inside the constructor
			Method method = param.GetParentMethodOrAccessor() as Method;
			if (method == null)
				return result;

			int count = method.NodeCount;
			// With an empty body, there is no statement to insert before, so the point is derived
			// from the block delimiters.
			if (count == 0)
			{
				int bodyLineCount = method.BlockCodeRange.End.Line - method.BlockCodeRange.Start.Line;
				if (CodeRush.Language.IsCSharp)
				{
					// In C#, when the braces are one line apart, the point is placed right after
					// the opening brace; other layouts use the language's own code block start.
					if (!method.BlockStart.IsEmpty && bodyLineCount == 1)
					{
						result = method.BlockStart.End;
						return result;
					}
				}

				CodeRush.Language.GetCodeBlockStart(method, ref result);
				return result;
			}

			LanguageElement firstNode = method.Nodes[0] as LanguageElement;
			// A constructor initializer is a child node but lies outside the braces, so
			// assignments must not be placed before it.
			if (firstNode is ConstructorInitializer)
			{
				if (count == 1)
				{
					CodeRush.Language.GetCodeBlockStart(method, ref result);
					return result;
				}
				else
				{
					// Set the insertion point just before the first code statement or expression in the method body 
					SourceRange blockRange = method.BlockCodeRange;
					foreach (LanguageElement code in method.Nodes)
					{
						// The first node inside the block code range is the first real statement;
						// the initializer fails this test because it lies before the braces.
						if (blockRange.Contains(code.Range))
							return code.Range.Start;
					}
					CodeRush.Language.GetCodeBlockStart(method, ref result);
					return result;
				}
			}

			// A first statement calling New on a base reference is treated as a base constructor
			// call that must stay first, so assignments go after it.
			if (firstNode is MethodCall && firstNode.Name == "New")
			{
				MethodCall constructorCall = firstNode as MethodCall;
				MethodReferenceExpression constructorRef = constructorCall.Qualifier as MethodReferenceExpression;
				if (constructorRef != null)
					if (constructorRef.Qualifier is BaseReferenceExpression)
					{
						// With nothing after the base call, assignments are appended at its end
						// and assignmentIsLast makes the text start on a new line.
						LanguageElement codeAfterInitializer = firstNode.NextCodeSibling;
						if (codeAfterInitializer == null)
						{
							result = firstNode.Range.End;
							assignmentIsLast = true;
						}
						else
							result = codeAfterInitializer.Range.Start;
						return result;
					}
			}

			// Leading contract calls are kept together at the top, so assignments go after the
			// last consecutive one.
			if (IsContractMethodCall(firstNode))
			{
				LanguageElement invariantMethodCall = firstNode;
				LanguageElement nextNode;
				// Example: with two contract calls followed by x = 1, the loop stops on the
				// assignment and returns its start. With only contract calls, it returns the end
				// of the last one and sets assignmentIsLast.
				while (IsContractMethodCall(invariantMethodCall))
				{
					nextNode = invariantMethodCall.NextCodeSibling;
					if (nextNode == null)
					{
						result = invariantMethodCall.Range.End;
						assignmentIsLast = true;
						return result;
					}
					invariantMethodCall = nextNode;
				}
				result = invariantMethodCall.Range.Start;
				return result;
			}

			result = firstNode.Range.Start;
			return result;
		}
		/// <summary>
		/// A call counts only when its qualifier is named Contract and also resolves to the
		/// System.Diagnostics.Contracts.Contract type, so a user type with the same short name does
		/// not match.
		/// </summary>
		private bool IsContractMethodCall(LanguageElement node)
		{
			MethodCall methodCall = node as MethodCall;
			if (methodCall == null)
				return false;
			Expression contract = methodCall.Qualifier;
			if (contract.Name == "Contract")
			{
				IElement declaration = contract.GetDeclaration();
				return declaration != null && declaration.FullName == "System.Diagnostics.Contracts.Contract";
			}
			return false;
		}
		/// <summary>
		/// Returns null at once when the method has no out parameter; otherwise it delegates to the
		/// scan of the method's top-level nodes.
		/// </summary>
		private LanguageElement GetLastOutParamInitialization(Method method, Param param)
		{
			if (method == null || param == null)
				return null;

			bool methodHasOutParam = false;
			foreach (Param item in method.Parameters)
				if (item.IsOutParam)
				{
					methodHasOutParam = true;
					break;
				}

			if (!methodHasOutParam)
				return null;

			return GetLastOutParameterInitializationFromNodes(method.Nodes);
		}
		/// <summary>
		/// Walks the leading run of assignments to parameters, skipping a constructor initializer,
		/// and returns the last of them that assigns an out parameter. The scan stops at the first
		/// node that is not such an assignment.
		/// </summary>
		private LanguageElement GetLastOutParameterInitializationFromNodes(NodeList nodes)
		{
			if (nodes == null || nodes.Count == 0)
				return null;

			LanguageElement result = null;
			foreach (LanguageElement node in nodes)
			{
				if (node is ConstructorInitializer)
					continue;

				Assignment initialization = node as Assignment;
				if (initialization == null)
					return result;
				Expression leftSide = initialization.LeftSide;
				if (leftSide == null)
					return result;
				Param parameter = leftSide.GetDeclaration(true) as Param;
				if (parameter == null)
					return result;
				if (parameter.IsOutParam)
					result = initialization;
			}
			return result;
		}
		/// <summary>
		/// Generates the declaration text for one parameter and returns the chosen member name
		/// through outObjectName, wrapped as a linked expansion field. The initializer text later
		/// refers to that same name.
		/// </summary>
		private string GetObjectDeclarationCode(Param param, DeclareInitializerMode mode, out string outObjectName)
		{
			outObjectName = string.Empty;
			if (param == null)
				return string.Empty;

			string paramName = param.Name;
			string objectName;
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
				objectName = CodeRush.Strings.Get("FormatFieldName", paramName);
			else
				objectName = CodeRush.Strings.Get("PropertyNameFromParam", paramName);

			LanguageElement memberParent = param.GetParentTypeDeclaration();
			// The formatted name is made unique within the enclosing type, using the language's
			// case sensitivity, so it cannot clash with an existing member.
			outObjectName = NameCollision.GetUniqueNameInsideScope(memberParent, objectName, ParserServices.IsCaseSensitiveLanguage(memberParent));
			// Linking lets every occurrence of the name in the inserted declaration and assignment
			// be renamed together after insertion.
			outObjectName = TextCommands.Link(outObjectName);

			LanguageElement objectElement;
			Method method = param.GetParentMethod();
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
			{
				// build the declaration for the new field
				Variable field = new Variable();
				// Field visibility follows the configured code style, and the type reference is
				// cloned so the new field does not share the parameter's syntax node.
				field.Visibility = CodeRush.CodeStyle.ScopeField;
				field.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
				field.Name = outObjectName;
				// The field follows the method's static flag, so a static method writes to a
				// static field.
				field.IsStatic = method != null && method.IsStatic;
				// A field assigned from a constructor parameter is made read-only, since the
				// constructor is the place it is set.
				if (method.IsConstructor) 
					field.IsReadOnly = true;
				objectElement = field;
			}
			else
			{
				ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
				Set set = new Set();
				// A property set from a constructor gets a private setter, so it stays publicly
				// readable but is set only from inside the type.
				if (method.IsConstructor)
					set.Visibility = MemberVisibility.Private;
				Property prop = builder.BuildProperty(param.MemberType, outObjectName, new Get(), set);
				// The property is built with empty get and set accessors and marked
				// auto-implemented, so no backing field is generated.
				prop.IsAutoImplemented = true;
				prop.IsStatic = method != null && method.IsStatic;
				prop.Visibility = MemberVisibility.Public;
				prop.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
				objectElement = prop;
			}
			return CodeHelper.GenerateCode(objectElement, false);
		}
		/// <summary>
		/// Fields use the shared field insertion logic, which may adjust objectCode by reference;
		/// properties go after the last existing property. Any other mode returns an empty point.
		/// </summary>
		private SourcePoint GetObjectInsertionPoint(LanguageElement param, DeclareInitializerMode mode, ref string objectCode)
		{
			if (mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam)
				return CodeHelper.GetInsertionPoint(param, DeclareObject.Field, ref objectCode);
			else if (mode == DeclareInitializerMode.PropertyAllParams || mode == DeclareInitializerMode.PropertySingleParam)
				return GetPropertyInsertionPoint(param);
			return SourcePoint.Empty;
		}
		/// <summary>
		/// Returns the parameters that both apply and preview work on: the candidates for the mode
		/// minus those already assigned to a field.
		/// </summary>
		private LanguageElementCollection GetParametersForDeclaration(LanguageElement active, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetAvailableParameters(active, mode);

			// if a parameter has an assignment to a field, then it shouldn't be included
			return GetParametersWithoutAssignmentsToField(parameters, mode);
		}
		/// <summary>
		/// Places a new property after the type's last property, so that properties stay grouped.
		/// </summary>
		private SourcePoint GetPropertyInsertionPoint(LanguageElement param)
		{
			if (param == null)
				return SourcePoint.Empty; // Nothing here...

			TypeDeclaration type = param.GetParentTypeDeclaration() as TypeDeclaration;
			if (type == null)
				return SourcePoint.Empty; // Nothing here...;

			LanguageElement property = null;
			// The loop keeps only the last property that AllProperties yields.
			foreach (Property item in type.AllProperties)
				property = item;

			SourcePoint result;
			if (property != null)
			{
				result = property.Range.End;
				return result;
			}

			// first property in the type, look for the last declaration: field or event
			int lastMember = type.NodeCount - 1;
			// With no property yet, the point is the end of the type's last child node, whatever
			// kind of member that is.
			property = (LanguageElement)type.Nodes[lastMember];
			result = property.Range.End;
			return result;
		}
		/// <summary>
		/// Does nothing when there is no document or no declaration text. An empty initializer
		/// fragment is still passed along with its point.
		/// </summary>
		private void DeclareObjectWithInitializer(TextDocument document, SourcePoint objectPoint, SourcePoint initializerPoint, string objectCode ,string initializerCode)
		{
			if (document == null || string.IsNullOrEmpty(objectCode))
				return;

			SourcePoint[] points = new SourcePoint[2] { objectPoint, initializerPoint };
			string[] fragments = new string[2] { objectCode, initializerCode };
			// Inserting both fragments in one expansion keeps the declaration and the assignment
			// linked, so the linked member name can be edited in both places at once.
			CodeRush.TextExpansions.Insert(document, points, fragments, false, true);
		}
		/// <summary>
		/// Every insertion point is computed from the first parameter, so all declarations go to
		/// one spot and all assignments to another, in parameter order.
		/// </summary>
		private void ApplyCodeProvider(TextDocument document, LanguageElementCollection parameters, DeclareInitializerMode mode)
		{
			if (document == null || parameters == null || parameters.Count == 0)
				return;

			LanguageElement firstParam = parameters[0];
			bool assignmentIsLast = false;
			// The empty-body test must be taken before any text is inserted, because the result
			// decides whether a trailing line break is removed later.
			bool methodBodyIsEmpty = firstParam.GetParentMethod().NodeCount == 0;
			SourcePoint initializerPoint = GetInitializerInsertionPoint(firstParam, out assignmentIsLast);
			string allObjectCode = string.Empty;
			string allInitializerCode = string.Empty;
			for (int i = 0; i < parameters.Count; i++)
			{
				Param param = parameters[i] as Param;
				string objectName;
				// Only the first assignment follows the existing last statement directly, so only
				// it gets the leading line break when assignmentIsLast is set.
				bool isRightMostInitialization = assignmentIsLast && i == 0;
				allObjectCode += GetObjectDeclarationCode(param, mode, out objectName);
				allInitializerCode += GetInitializerCode(param, objectName, isRightMostInitialization);
			}

			// The declaration point is computed after all declaration text is built, because the
			// field insertion logic receives that text by reference and may adjust it.
			SourcePoint declarationPoint = GetObjectInsertionPoint(firstParam, mode, ref allObjectCode);

			if (mode == DeclareInitializerMode.PropertyAllParams || mode == DeclareInitializerMode.PropertySingleParam)
			{
				// Property:= Start on a new line, delete the trailing blank line
				allObjectCode = "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(allObjectCode);
			}

			// The two tests are alternatives: a C# empty body, or a point at the end of the last
			// statement. In either case a trailing line break would leave an extra blank line, so
			// it is removed.
			if (methodBodyIsEmpty && CodeRush.Language.IsCSharp && CodeRush.StrUtil.EndsWithLineTerminator(allInitializerCode) || (assignmentIsLast && CodeRush.StrUtil.EndsWithLineTerminator(allInitializerCode)))
				allInitializerCode = CodeRush.StrUtil.RemoveLastLineTerminator(allInitializerCode);

			SourcePoint markerPoint;
			// The marker goes on the method name when several parameters were handled, and on the
			// parameter name otherwise, matching where the action was started.
			if (parameters.Count > 1)
				markerPoint = firstParam.GetParentMethod().NameRange.Start;
			else
				markerPoint = firstParam.NameRange.Start;

			// The marker is dropped before insertion so the user can jump back to the starting
			// point afterwards.
			CodeRush.Markers.Drop(document, markerPoint, MarkerStyle.Standard, 0, false, true);

			DeclareObjectWithInitializer(document, declarationPoint, initializerPoint, allObjectCode, allInitializerCode);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Field Declaration Provider
		///////////////////////////////////////////////////////////////////////////////

		private void cpDeclareFieldInitializer_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (CodeRush.Language.IsJavaScript)
				return;
			// Available is true only when the code-active element is the active element and
			// IsAvailable passes; in JavaScript the handler returns without setting it.
			ea.Available = !(ea.CodeActiveDiffersFromActiveElement || !IsAvailable(ea, DeclareInitializerMode.FieldSingleParam));
		}
		private void cpDeclareFieldInitializer_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection params_ = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.FieldSingleParam);
			ApplyCodeProvider(ea.TextDocument, params_, DeclareInitializerMode.FieldSingleParam);
		}
		private void cpDeclareFieldInitializer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.FieldSingleParam);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Fields Declaration Provider
		///////////////////////////////////////////////////////////////////////////////

		private void cpDeclareFieldsInitializers_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (CodeRush.Language.IsJavaScript)
				return;
			ea.Available = !(ea.CodeActiveDiffersFromActiveElement || !IsAvailable(ea, DeclareInitializerMode.FieldAllParams));
		}
		private void cpDeclareFieldsInitializers_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection params_ = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.FieldAllParams);
			ApplyCodeProvider(ea.TextDocument, params_, DeclareInitializerMode.FieldAllParams);
		}
		private void cpDeclareFieldsInitializers_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.FieldAllParams);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Property Declaration Provider
		///////////////////////////////////////////////////////////////////////////////

		private void cpDeclarePropertyInitializer_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// On a host below the required version the handler returns without setting Available.
			if (!IsValidVSVersion())
				return;
			ea.Available = !(ea.CodeActiveDiffersFromActiveElement || !IsAvailable(ea, DeclareInitializerMode.PropertySingleParam));
		}
		private void cpDeclarePropertyInitializer_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection params_ = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.PropertySingleParam);
			ApplyCodeProvider(ea.TextDocument, params_, DeclareInitializerMode.PropertySingleParam);
		}
		private void cpDeclarePropertyInitializer_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.PropertySingleParam);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Properties Declaration Provider
		///////////////////////////////////////////////////////////////////////////////

		private void cpDeclarePropertiesInitializers_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (!IsValidVSVersion())
				return;
			ea.Available = !(ea.CodeActiveDiffersFromActiveElement || !IsAvailable(ea, DeclareInitializerMode.PropertyAllParams));
		}
		private void cpDeclarePropertiesInitializers_Apply(object sender, ApplyContentEventArgs ea)
		{
			LanguageElementCollection params_ = GetParametersForDeclaration(ea.Element, DeclareInitializerMode.PropertyAllParams);
			ApplyCodeProvider(ea.TextDocument, params_, DeclareInitializerMode.PropertyAllParams);
		}
		private void cpDeclarePropertiesInitializers_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, DeclareInitializerMode.PropertyAllParams);
		}

		///////////////////////////////////////////////////////////////////////////////
		// Preview Methods
		///////////////////////////////////////////////////////////////////////////////

		private void CleanUpResultCode(ref string fieldCode, ref string assignmentCode)
		{
			// Prepares text for display only: outer line breaks and expansion tags are removed,
			// and the caret and block anchor commands are deleted from the assignment text.
			fieldCode = CodeRush.StrUtil.RemoveLeadingLineTerminator(fieldCode);
			fieldCode = CodeRush.StrUtil.RemoveTrailingLineTerminator(fieldCode);
			CodeRush.StrUtil.RemoveTagsForPreview(ref fieldCode);
			assignmentCode = CodeRush.StrUtil.RemoveLastLineTerminator(assignmentCode);
			CodeRush.StrUtil.RemoveTagsForPreview(ref assignmentCode);
			assignmentCode = assignmentCode.Replace(TextCommands.Caret, string.Empty);
			assignmentCode = assignmentCode.Replace(TextCommands.BlockAnchor, string.Empty);
		}
		/// <summary>
		/// Builds the same declaration and assignment text as ApplyCodeProvider, but shows it at
		/// the two points without editing the document.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea, DeclareInitializerMode mode)
		{
			LanguageElementCollection parameters = GetParametersForDeclaration(ea.Element, mode);

			if (parameters == null || parameters.Count == 0)
				return;
			LanguageElement firstParam = parameters[0];
			bool assignmentIsLast = false;
			Method method = firstParam.GetParentMethod();
			bool methodBodyIsEmpty = firstParam.GetParentMethod().NodeCount == 0;
			SourcePoint initializerPoint = GetInitializerInsertionPoint(firstParam, out assignmentIsLast);

			// In an empty method spanning more than two lines, the point is shifted down one line
			// so the preview appears inside the body rather than on the brace line.
			if (methodBodyIsEmpty)
				if (method.Range.LineCount > 2)
					// The reason we do this is because Empty methods have a BlockStart and BlockEnd, but they have the same line number.  So, to code at an intermediate line, you need to offset the insertion point.
					initializerPoint = initializerPoint.OffsetPoint(1, 0);

			string allObjectCode = string.Empty;
			string allInitializerCode = string.Empty;

			foreach (Param param in parameters)
			{
				string objectName;

				allObjectCode += GetObjectDeclarationCode(param, mode, out objectName);
				// Preview always passes false for assignmentIsLast, so no leading line break is
				// added here; CleanUpResultCode also trims the text afterwards.
				allInitializerCode += GetInitializerCode(param, objectName, false);
			}
			if (string.IsNullOrEmpty(allObjectCode))
				return;

			SourcePoint declarationPoint = GetObjectInsertionPoint(firstParam, mode, ref allObjectCode);

			// The cleanup runs after GetObjectInsertionPoint because that call may still change
			// the declaration text.
			CleanUpResultCode(ref allObjectCode, ref allInitializerCode);

			bool objectIsField = mode == DeclareInitializerMode.FieldAllParams || mode == DeclareInitializerMode.FieldSingleParam;
			if (!objectIsField) // Properties always get a BlankLines after and before them
			{
				// The property preview is moved down one line to allow for the blank line that
				// goes before a property; the flag passed to the preview is then set as for a
				// field.
				declarationPoint = declarationPoint.OffsetPoint(1, 0);
				objectIsField = true;
			}

			ea.AddCodePreview(declarationPoint, allObjectCode, objectIsField);

			if (!string.IsNullOrEmpty(allInitializerCode))
				ea.AddCodePreview(initializerPoint, allInitializerCode, true);
		}

		private void cpDeclarePropertyInitializer_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Restricts this provider to C#; other language IDs report not handled.
			ea.Handled = ea.LanguageID == "CSharp"; // Hides it in VB.
		}

		private void cpDeclarePropertiesInitializers_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = ea.LanguageID == "CSharp"; // Hides it in VB.
		}

		///////////////////////////////////////////////////////////////////////////////
		// Enumerations
		///////////////////////////////////////////////////////////////////////////////

		private enum DeclareInitializerMode
		{
			/// <summary>
			/// Field modes produce fields and property modes produce auto-implemented properties.
			/// The single modes target the parameter under the caret, and the all-parameter modes
			/// target every eligible parameter of the method.
			/// </summary>
			FieldSingleParam,
			FieldAllParams,
			PropertySingleParam,
			PropertyAllParams
		}

		#region User Interface Text
		/// <summary>
		/// Overwrites the designer-set text of the single-field provider with localized strings,
		/// passing each English text as the fallback.
		/// </summary>
		void LoadUserInterfaceText()
		{
			cpDeclareFieldInitializer.ActionHintText = Loc.GetString(559, "Declare Field");
			cpDeclareFieldInitializer.Description = Loc.GetString(564, "Adds a field and initializes it to the parameter under the caret.");
			cpDeclareFieldInitializer.DisplayName = Loc.GetString(565, "Declare Field with Initializer");
		}
		#endregion
		#region Constructor, Dispose
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the provider
		/// it creates.
		/// </summary>
		public DeclareFieldWithInitializerPlugIn()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// The providers are created with the components container, so disposing the container also
		/// disposes them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeclareFieldWithInitializerPlugIn));
			this.cpDeclareFieldInitializer = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareFieldsInitializers = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclarePropertyInitializer = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclarePropertiesInitializers = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldInitializer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldsInitializers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyInitializer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertiesInitializers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpDeclareFieldInitializer
			// 
			this.cpDeclareFieldInitializer.ActionHintText = "Declare Field";
			this.cpDeclareFieldInitializer.AutoActivate = true;
			this.cpDeclareFieldInitializer.AutoUndo = true;
			this.cpDeclareFieldInitializer.CodeIssueMessage = null;
			this.cpDeclareFieldInitializer.Description = "Adds a field and initializes it to the parameter under the caret.";
			this.cpDeclareFieldInitializer.DisplayName = "Declare Initialized Field";
			this.cpDeclareFieldInitializer.NeedsSelection = false;
			this.cpDeclareFieldInitializer.ProviderName = "Declare Field with Initializer";
			this.cpDeclareFieldInitializer.Register = true;
			this.cpDeclareFieldInitializer.SupportsAsyncMode = false;
			this.cpDeclareFieldInitializer.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareFieldInitializer_Apply);
			this.cpDeclareFieldInitializer.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareFieldInitializer_CheckAvailability);
			this.cpDeclareFieldInitializer.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareFieldInitializer_PreparePreview);
			// 
			// cpDeclareFieldsInitializers
			// 
			this.cpDeclareFieldsInitializers.ActionHintText = "Declare Field";
			this.cpDeclareFieldsInitializers.AutoActivate = true;
			this.cpDeclareFieldsInitializers.AutoUndo = true;
			this.cpDeclareFieldsInitializers.CodeIssueMessage = null;
			this.cpDeclareFieldsInitializers.Description = "Adds fields and initializes it to each parameter of this method.";
			this.cpDeclareFieldsInitializers.DisplayName = "Declare Initialized Fields";
			this.cpDeclareFieldsInitializers.NeedsSelection = false;
			this.cpDeclareFieldsInitializers.ProviderName = "Declare Fields with Initializers";
			this.cpDeclareFieldsInitializers.Register = true;
			this.cpDeclareFieldsInitializers.SupportsAsyncMode = false;
			this.cpDeclareFieldsInitializers.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareFieldsInitializers_Apply);
			this.cpDeclareFieldsInitializers.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareFieldsInitializers_CheckAvailability);
			this.cpDeclareFieldsInitializers.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclareFieldsInitializers_PreparePreview);
			// 
			// cpDeclarePropertyInitializer
			// 
			this.cpDeclarePropertyInitializer.ActionHintText = "Declare Property";
			this.cpDeclarePropertyInitializer.AutoActivate = true;
			this.cpDeclarePropertyInitializer.AutoUndo = true;
			this.cpDeclarePropertyInitializer.CodeIssueMessage = null;
			this.cpDeclarePropertyInitializer.Description = "Adds an auto-implemented property and initializes it to the parameter under the c" +
				"aret.";
			this.cpDeclarePropertyInitializer.DisplayName = "Declare Initialized Property";
			this.cpDeclarePropertyInitializer.NeedsSelection = false;
			this.cpDeclarePropertyInitializer.ProviderName = "Declare Property with Initializer";
			this.cpDeclarePropertyInitializer.Register = true;
			this.cpDeclarePropertyInitializer.SupportsAsyncMode = false;
			this.cpDeclarePropertyInitializer.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclarePropertyInitializer_LanguageSupported);
			this.cpDeclarePropertyInitializer.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyInitializer_Apply);
			this.cpDeclarePropertyInitializer.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyInitializer_CheckAvailability);
			this.cpDeclarePropertyInitializer.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclarePropertyInitializer_PreparePreview);
			// 
			// cpDeclarePropertiesInitializers
			// 
			this.cpDeclarePropertiesInitializers.ActionHintText = "Declare Properties";
			this.cpDeclarePropertiesInitializers.AutoActivate = true;
			this.cpDeclarePropertiesInitializers.AutoUndo = true;
			this.cpDeclarePropertiesInitializers.CodeIssueMessage = null;
			this.cpDeclarePropertiesInitializers.Description = "Adds auto-implemented properties and initializes them to each parameter of this " +
				"method.";
			this.cpDeclarePropertiesInitializers.DisplayName = "Declare Initialized Properties";
			this.cpDeclarePropertiesInitializers.NeedsSelection = false;
			this.cpDeclarePropertiesInitializers.ProviderName = "Declare Properties with Initializers";
			this.cpDeclarePropertiesInitializers.Register = true;
			this.cpDeclarePropertiesInitializers.SupportsAsyncMode = false;
			this.cpDeclarePropertiesInitializers.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclarePropertiesInitializers_LanguageSupported);
			this.cpDeclarePropertiesInitializers.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertiesInitializers_Apply);
			this.cpDeclarePropertiesInitializers.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertiesInitializers_CheckAvailability);
			this.cpDeclarePropertiesInitializers.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpDeclarePropertiesInitializers_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldInitializer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareFieldsInitializers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyInitializer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertiesInitializers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
