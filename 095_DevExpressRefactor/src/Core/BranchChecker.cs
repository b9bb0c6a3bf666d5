using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	/// <summary>
	/// Compares the two branches of a condition: whether they have the same shape and differ only
	/// in boolean literals (then the condition can take the literals' place).
	/// </summary>
	internal static class BranchChecker {
		/// <summary>Both branches hold an element, and one is the true branch, the other the false.</summary>
		public static bool BranchesAreValid(ConditionBranch first, ConditionBranch second) {
			return first != null && second != null && first.Element != null && second.Element != null &&
				first.Expression != null && first.Kind != second.Kind;
		}
		/// <summary>
		/// The elements have the same kinds, names and children in the same order; boolean
		/// literals count as equal whatever their value.
		/// </summary>
		public static bool StructuresAreEqual(ConditionBranch first, ConditionBranch second) {
			if (first == null || second == null)
				return false;
			return ElementsAreEqual(first.Element, second.Element);
		}
		static bool ElementsAreEqual(LanguageElement first, LanguageElement second) {
			if (first == null || second == null)
				return first == second;
			if (first.ElementType != second.ElementType || first.GetType() != second.GetType())
				return false;
			PrimitiveExpression firstPrimitive = first as PrimitiveExpression;
			PrimitiveExpression secondPrimitive = second as PrimitiveExpression;
			if (firstPrimitive != null && secondPrimitive != null) {
				if (firstPrimitive.IsBooleanLiteral && secondPrimitive.IsBooleanLiteral)
					return true;
				return Equals(firstPrimitive.PrimitiveValue, secondPrimitive.PrimitiveValue) && firstPrimitive.Name == secondPrimitive.Name;
			}
			if (first.Name != second.Name)
				return false;
			return NodesAreEqual(first.DetailNodes, second.DetailNodes) && NodesAreEqual(first.Nodes, second.Nodes);
		}
		static bool NodesAreEqual(NodeList first, NodeList second) {
			int firstCount = first == null ? 0 : first.Count;
			int secondCount = second == null ? 0 : second.Count;
			if (firstCount != secondCount)
				return false;
			for (int i = 0; i < firstCount; i++)
				if (!ElementsAreEqual(first[i] as LanguageElement, second[i] as LanguageElement))
					return false;
			return true;
		}
		/// <summary>The boolean literals met by the walk, in its order.</summary>
		public static LanguageElementCollection GetBoolArguments(SourceTreeEnumerator enumerator) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (enumerator == null)
				return result;
			while (enumerator.MoveNext()) {
				PrimitiveExpression primitive = enumerator.Current as PrimitiveExpression;
				if (primitive != null && primitive.IsBooleanLiteral)
					result.Add(primitive);
			}
			return result;
		}
		/// <summary>
		/// The positions (in walk order) of the boolean literals whose values differ between the
		/// branches; none when the branches have different numbers of them.
		/// </summary>
		public static ArrayList GetInvertedBoolArgumentNumbers(ConditionBranch first, ConditionBranch second) {
			ArrayList result = new ArrayList();
			if (first == null || second == null)
				return result;
			LanguageElementCollection firstArgs = GetBoolArguments(new SourceTreeEnumerator(first.Element));
			LanguageElementCollection secondArgs = GetBoolArguments(new SourceTreeEnumerator(second.Element));
			if (firstArgs.Count != secondArgs.Count)
				return result;
			for (int i = 0; i < firstArgs.Count; i++)
				if (!Equals(((PrimitiveExpression)firstArgs[i]).PrimitiveValue, ((PrimitiveExpression)secondArgs[i]).PrimitiveValue))
					result.Add(i);
			return result;
		}
		public static bool HasInvertedBoolArgumentNumbers(ConditionBranch first, ConditionBranch second) {
			return GetInvertedBoolArgumentNumbers(first, second).Count > 0;
		}
	}
}
