using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject {
	public partial class Utils {
		#region private helper methods
		/// <summary>
		/// Accepts the elements of a reference or argument list; a point must fall inside the first
		/// element, and a range must start exactly at the first element and end exactly at the
		/// last.
		/// </summary>
		private static bool IsValidSelection(LanguageElement[] elements, SourceRange selection) {
			if (elements == null || elements.Length == 0) {
				return false;
			}

			LanguageElement start = elements[0];
			LanguageElement end = elements[elements.Length - 1];

			// if a point is selected, the reference (or Argument) must contain that point to be valid
			if (selection.IsPoint) {
				return start.Contains(selection);
			}

			// make sure the selection completely contains the reference/Argument
			return selection.LogicalRange.Start == start.Range.Start && selection.LogicalRange.End == end.Range.End;
		}

		/// <summary>
		/// A point must lie in the start word or the name; a range must be exactly the name, or lie
		/// strictly inside the parentheses so that neither paren is covered.
		/// </summary>
		private static bool IsValidSelection(Method method, SourceRange selection) {
			if (method == null) {
				return false;
			}

            if (selection.IsPoint) {
				// if a point is selected, the Method must include the cursor (point) and the point must be either in the name or the entire start word
				SourceRange nameRange = method.NameRange;
				if (!CodeRush.Source.GetStartWordRange(method).Contains(selection) && !nameRange.Contains(selection)) {
					return false;
				}
			} else {
				// if a range is selected, it can only contain the Method name or the parameters (with the exception of highlighting the type)
                SourceRange logicalSelection = selection.LogicalRange;

				// description for starting offset: you can select from the middle of the method name and to include all the parameters or any subset of the parameters list
				// if you select the entire method name, it's also valid	
                if (logicalSelection == method.NameRange) {
					return true;
				} else {
                    SourceRange paramsSelection = method.ParensRange;
					// Boundaries are exclusive, so a range that includes either parenthesis is
					// rejected along with anything that reaches the body or return type.
					if (logicalSelection.Start <= paramsSelection.Start || logicalSelection.End >= paramsSelection.End) {
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// paramIndexes is set to an empty array first so callers get a non-null array even when
		/// the selection is rejected.
		/// </summary>
		private static Method GetAffectedDeclarationForArguments(LanguageElement[] elements, SourceRange selection, out int[] paramIndexes) {
			paramIndexes = new int[0];

			if (!IsValidSelection(elements, selection)) {
				return null;
			}

			Method targetMethod;
			// The indexes come from the active arguments, not from the selection, so they stay
			// right after the selection moves away from the arguments.
			paramIndexes = CascadeReplacementManager.GetParameterIndexesForActiveArguments(elements, out targetMethod);

			return targetMethod;
		}

		/// <summary>
		/// Only one selected element is allowed, and a range must match the reference exactly; on
		/// success every parameter of the resolved method is treated as affected.
		/// </summary>
		private static Method GetAffectedDeclarationForReference(LanguageElement[] elements, SourceRange selection, out int[] paramIndexes) {
			paramIndexes = new int[0];

			// we can't do multiple or empty references
			if (elements == null || elements.Length != 1) {
				return null;
			}

			LanguageElement reference = CascadeReplacementManager.GetActiveMethodReference(elements[0]);
			if (reference == null) {
				return null;
			}

			if (selection.IsPoint && !reference.Contains(selection)) {
				return null;
			} else if (!selection.IsPoint && reference.Range != selection.LogicalRange) {
				return null;
			}

			IElement declaration = CascadeReplacementManager.GetNearestDeclaration(reference);
			if (declaration == null) {
				return null;
			}

			// The nearest declaration may be a property, delegate or other non-method, and those
			// return null here.
			LanguageElement element = declaration.ToLanguageElement();
			Method method = element as Method;
			if (method == null) {
				return null;
			}

			paramIndexes = Utils.GetParamIndexes(method);
			return method;
		}
		#endregion
		#region static methods
		public static ITypeElement GetParamType(IParameterElement param) {
			if (param == null) {
				return null;
			}

			ITypeReferenceExpression type = param.Type as ITypeReferenceExpression;
			if (type == null) {
				return null;
			}

			// GetElementType reduces an array or similar type to its element type before
			// resolving, so "int[] x" yields the type int.
			ITypeReferenceExpression elementType = type.GetElementType();
			if (elementType == null) {
				return null;
			}

			// Null when the type cannot be resolved in the source tree, such as for some external
			// types.
			return elementType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
		}

		public static bool HasParamArray(Method method, int[] paramIndexes) {
			if (method == null || method.ParameterCount < 1) {
				return false;
			}

			if (paramIndexes == null || paramIndexes.Length < 1) {
				return false;
			}

			// Every pass reads the last index, so only the final selected parameter is tested; a
			// params array can only be last in C#.
			for (int i = 0; i < paramIndexes.Length; i++) {
				int index = paramIndexes[paramIndexes.Length - 1];
				if (index >= 0 && index <= method.ParameterCount - 1) {
					Param param = method.Parameters[index] as Param;
					if (param != null && param.IsParamArray) {
						return true;
					}
				}
			}
			
			return false;
		}

		public static Method GetActiveMethod(LanguageElement active) {
			if (active == null) {
				return null;
			}

			if (active is Method) {
				return (Method)active;
			}

			return active.GetParentMethod();
		}

		public static bool FirstParametersIsOut(LanguageElementCollection parameters) {
			if (parameters == null || parameters.Count < 1) {
				return false;
			}
			// Assumes the first element is a Param; any other element type would make param null
			// here.
			var param = parameters[0] as Param;
			return (param.IsOutParam);
		}

		public static LanguageElementCollection GetSelectedParameters(SourceRange selection, Method method, out int[] paramIndexes) {
            paramIndexes = new int[0];
			LanguageElementCollection paramList = new LanguageElementCollection();

            if (selection.IsEmpty || method == null) {
                return paramList;
            }

			SourcePoint selectionStart = selection.LogicalRange.Start;
			SourcePoint selectionEnd = selection.LogicalRange.End;

			List<int> paramIndexList = new List<int>();

			int first = 0;
			// An extension method's first parameter is its "this" parameter, so scanning starts at
			// index 1 and the returned indexes still count it.
			if (method is IMethodElement && ((IMethodElement)method).IsExtensionMethod()) {
				// we only want the "real" parameters when selecting, not the "this" parameter
				first++;
			}

			for (int i = first; i < method.Parameters.Count; i++) {
				if (method.Parameters[i] is ExtensionMethodParam) {
					continue;
				}

				SourcePoint paramStart = method.Parameters[i].Range.Start;
				SourcePoint paramEnd = method.Parameters[i].Range.End;

				// A point selection takes every parameter; a range takes only parameters wholly
				// inside it, so a partly covered parameter is left out.
				if (selection.IsPoint || paramStart >= selectionStart && paramEnd <= selectionEnd) {
					paramIndexList.Add(i);
					paramList.Add(method.Parameters[i]);
				}
			}

			paramIndexes = paramIndexList.ToArray();
			return paramList;
		}

		public static LanguageElement GetScope(LanguageElement method) {
			LanguageElement scope = method.GetParentClassInterfaceStructOrModule();
			if (scope == null) {
				scope = method.FileNode;
			}
			return scope;
		}

		/// <summary>
		/// Returns null unless every method has a parent type, since a count mismatch means at
		/// least one lies outside a type.
		/// </summary>
		private static ITypeElement GetTargetScope(IElementCollection methods) {
			if (methods == null || methods.Count == 0) {
				return null;
			}

			IElementCollection parents = CollectParentTypes(methods);
			if (parents == null || parents.Count == 0 || parents.Count != methods.Count) {
				return null;
			}

			if (parents.Count == 1) {
				return parents[0] as ITypeElement;
			}

			// choose the base of the hierarchy, whose nested type every derived declaration can reach
			parents.Sort(new AncestryComparer(ParserServices.SourceTreeResolver));
			return parents[0] as ITypeElement;
		}

		/// <summary>
		/// Falls back to the method's own class, interface, struct or module, and to its file when
		/// there is none.
		/// </summary>
		public static LanguageElement GetScope(Method method, IElementCollection methods) {
			ITypeElement scope = GetTargetScope(methods);
			if (scope != null) {
				return scope.ToLanguageElement();
			}

			LanguageElement parentScope = method.GetParentClassInterfaceStructOrModule();
			if (parentScope == null) {
				parentScope = method.FileNode;
			}
			return parentScope;
		}

		/// <summary>
		/// Covers from the earliest start to the latest end, so it also spans any text between
		/// parameters that are not next to each other. For parameters at columns 5-10 and 20-30 the
		/// range is 5-30.
		/// </summary>
		public static SourceRange GetParametersRange(LanguageElementCollection parameters) {
			if (parameters == null) {
				return SourceRange.Empty;
			}

			if (parameters.Count < 1) {
				return SourceRange.Empty;
			}

			SourcePoint start = SourcePoint.Empty;
			SourcePoint end = SourcePoint.Empty;

			for (int i = 0; i < parameters.Count; i++) {
				LanguageElement element = parameters[i];

				if (start == SourcePoint.Empty || start > element.Range.Start) {
					start = element.Range.Start;
				}

				if (end == SourcePoint.Empty || end < element.Range.End) {
					end = element.Range.End;
				}
			}

			if (start == SourcePoint.Empty || end == SourcePoint.Empty) {
				return SourceRange.Empty;
			}

			// The points are cloned so the returned range does not share point objects with the
			// parse tree.
			return new SourceRange(start.Clone(), end.Clone());
		}

		public static string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroup) {
			string result = string.Empty;
			if (string.IsNullOrEmpty(value)) {
				return result;
			}

			return CodeRush.StrUtil.AddMultiLinkTagsToText(value, propagation.ToString(), propagationGroup);
		}

		public static int[] GetParamIndexes(Method method) {
			if (method == null) {
				return new int[0];
			}

			List<int> indexes = new List<int>();
			for (int i = 0; i < method.Parameters.Count; i++) {
				indexes.Add(i);
			}
			return indexes.ToArray();
		}

		public static LanguageElementCollection GetParameters(Method method, int[] paramIndexes) {
			LanguageElementCollection paramList = new LanguageElementCollection();

			if (method == null || paramIndexes == null) {
				return paramList;
			}

			for (int i = 0; i < paramIndexes.Length; i++) {
				int paramIndex = paramIndexes[i];
				// Indexes past the end are skipped; a negative index would still be passed to the
				// indexer.
				if (paramIndex >= method.Parameters.Count) {
					continue;
				}

				paramList.Add(method.Parameters[paramIndex]);
			}

			return paramList;
		}

		public static Method GetAffectedDeclaration(LanguageElement active, LanguageElement[] selectedNodes, SourceRange selection) {
			int[] paramIndexes;
			return GetAffectedDeclaration(active, selectedNodes, selection, out paramIndexes);
		}

		/// <summary>
		/// With no selected nodes, the active element is used alone, so a caret with no selection
		/// still resolves a method.
		/// </summary>
		public static Method GetAffectedDeclaration(LanguageElement active, LanguageElement[] selectedNodes, SourceRange selection, out int[] paramIndexes) {
			LanguageElement[] elements = selectedNodes;

			if (elements == null || elements.Length == 0) {
				if (active != null) {
					elements = new LanguageElement[] { active };
				}
			}

			// Only the logical range is passed on, so selection direction does not matter later.
			return GetAffectedDeclaration(elements, selection.LogicalRange, out paramIndexes);
		}

		public static Method GetAffectedDeclaration(LanguageElement[] elements, SourceRange selection, out int[] paramIndexes) {
			paramIndexes = new int[0];

			if (elements == null || elements.Length == 0) {
				return null;
			}

			LanguageElement element = elements[0];
			if (element == null) {
				return null;
			}

			// Order matters: arguments are checked before method references, and both before
			// declarations, because an argument also sits inside a reference.
			if (CascadeReplacementManager.GetActiveArgument(element) != null) {
				// If the selection is targeting an argument, resolve the affected method but we don't want the args because we'll grab them again farther down
				// (We can't use current selection as a reference because at the time of the query, the selection is the argument, but in subsequent execution, the
				// selection has changed)
				return GetAffectedDeclarationForArguments(elements, selection, out paramIndexes);
			}

			if (CascadeReplacementManager.GetActiveMethodReference(element) != null) {
				return GetAffectedDeclarationForReference(elements, selection, out paramIndexes);
			}

			Method targetMethod = CascadeReplacementManager.GetActiveMethod(element);
			if (targetMethod != null) {
				// verify that the selection is contained in the method name and/or parameters (no body or entire declaration, etc.)
				if (!IsValidSelection(targetMethod, selection)) {
					return null;
				}

				// A method with no selected parameters returns null, so a parameterless method
				// never qualifies.
				LanguageElementCollection parameters = Utils.GetSelectedParameters(selection.LogicalRange, targetMethod, out paramIndexes);

				if (parameters == null || parameters.Count == 0) {
					// make sure we have at least 1 parameter to work with
					return null;
				}

				return targetMethod;
			}

			return null;
		}
		#endregion
	}
}
