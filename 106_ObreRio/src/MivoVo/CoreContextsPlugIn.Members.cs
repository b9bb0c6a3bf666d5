using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace MivoVo
{
	public partial class CoreContextsPlugIn
	{
		/// <summary>The element itself when it is a T, else its nearest parent that is one (null without any).</summary>
		static T GetActive<T>(LanguageElement active) where T : LanguageElement
		{
			for (LanguageElement element = active; element != null; element = element.Parent)
			{
				T result = element as T;
				if (result != null)
					return result;
			}
			return null;
		}

		/// <summary>
		/// Whether a loop encloses the element within its member: a break there ends the loop. An anonymous
		/// method or lambda, like a member, is a body of its own that no outer loop's break reaches.
		/// </summary>
		bool ParentIsBreakableLoop(LanguageElement element)
		{
			for (LanguageElement parent = element == null ? null : element.Parent; parent != null; parent = parent.Parent)
			{
				if (IsBreakableLoop(parent))
					return true;
				if (parent is Member || parent is AnonymousMethodExpression || parent is TypeDeclaration)
					return false;
			}
			return false;
		}

		/// <summary>Satisfied when the caret is in an assignment, in the expression it assigns, or in a variable's initializer.</summary>
		void ctxExpectingAssignment_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			if (GetActiveAssignment() != null)
			{
				ea.Satisfied = true;
				return;
			}
			LanguageElement active = CodeRush.Source.Active;
			if (GetActive<Assignment>(active) != null)
			{
				ea.Satisfied = true;
				return;
			}
			InitializedValue initialized = GetActive<InitializedValue>(active);
			if (initialized == null || initialized.Expression == null)
				return;
			ea.Satisfied = initialized.Expression.Range.Contains(CodeRush.Caret.SourcePoint);
		}
	}
}
