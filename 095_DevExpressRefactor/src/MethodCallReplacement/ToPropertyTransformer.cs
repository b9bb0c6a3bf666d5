/*
 * Rewrites one method call in the editor into a name reference, an assignment to that name, or a
 * new variable initialized from it, then writes the generated text over the call. It builds a
 * parsed element from the call's name, qualifier and argument text and has CodeRush.Language
 * generate its text. The text is trimmed of a trailing line break and given a semicolon where a
 * statement needs one. A static counter shared by all instances numbers the generated variables
 * and is reset when a call starts in a new method.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.MethodCallReplacement {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	public class ToPropertyTransformer {
		#region Static
		static ToPropertyTransformer() {
			_VarCnt = 0;
		}
		#endregion
		#region Static Fields
		/// <summary>
		/// Shared by every instance and pre-incremented before use; it starts at 0, so the first
		/// generated name is newVar1.
		/// </summary>
		private static int _VarCnt;
		#endregion


		#region Fields
		/// <summary>
		/// Empty until MakeTransformation sets it; an empty value keeps the call's own name,
		/// unqualified.
		/// </summary>
		private string _NewName;
		private MethodCallRange _MethodCallRange;
		#endregion
		#region Constructor
		public ToPropertyTransformer(MethodCallRange call) {
			_NewName = string.Empty;
			_MethodCallRange = call;
		}
		#endregion

		#region Private
		private string GetNewVariableName() {
			// With _VarCnt at 1, this returns "newVar2" and leaves the counter at 2.
			return string.Format("newVar{0}", ++_VarCnt);
		}
    private string FormName(string qualifier, string name, string accessOperator) {
      // A null or empty qualifier gives the bare name; FormName("obj", "Value", ".") returns
      // "obj.Value".
      if (CodeRush.StrUtil.IsNullOrEmpty(qualifier))
        return name;
      return string.Format("{0}{1}{2}", qualifier, accessOperator, name);
    }
		private Expression GetLeftSide() {
			string name = _MethodCallRange.Name;
			// The qualifier and access operator are added only when a new name is given; otherwise
			// the call's Name is used unqualified.
			if(!CodeRush.StrUtil.IsNullOrEmpty(_NewName)) {
        string accessOperator = SignatureChanger.GetAccessOperator(_MethodCallRange.QualifierType);
				name = FormName(_MethodCallRange.SourceName, _NewName, accessOperator);
      }
			return new ElementReferenceExpression(name);
		}
		private Expression GetRightSide() {
			string args = string.Empty;
			// The argument text is wrapped whole in one PrimitiveExpression rather than parsed;
			// null or empty text yields null, which callers treat as "no arguments".
			if (_MethodCallRange.ArgumentsReference != null) 
				args = _MethodCallRange.ArgumentsReference.Text;

			Expression rightSide = null;
			if (args != null && args != string.Empty) {
				rightSide = new PrimitiveExpression(args);
			}
			return rightSide;
		}
		private LanguageElement GetAssignmentElement(out bool createsVariable) {
			createsVariable = false;
			Expression leftSide = GetLeftSide();
			Expression rightSide = GetRightSide();

			// Setting -1 makes the next pre-increment produce newVar0 for the first variable in a
			// new method. Both sides are built before this reset.
			if (_MethodCallRange != null && _MethodCallRange.StartsInNewMethod) 
				_VarCnt = -1;

			LanguageElement memberOrAssignmentExpression = null;

			// A standalone statement with arguments becomes an assignment statement; without
			// arguments it becomes a declaration of a fresh variable, and createsVariable is set
			// so the caller knows one was added.
			if (_MethodCallRange.ParentMethodCallRange == null && ! _MethodCallRange.IsExpression) {    //Independent Statements
				if (rightSide != null) {
					Assignment assignment = new Assignment();	
					assignment.LeftSide = leftSide;
					assignment.Expression = rightSide;
					memberOrAssignmentExpression = assignment;
				}
				else {
					createsVariable = true;
					string varName = GetNewVariableName();
					// The variable takes the call's member type and is initialized from the
					// left-side reference.
					InitializedVariable variable = new InitializedVariable(_MethodCallRange.MemberType, varName, leftSide);
					variable.MemberTypeReference = _MethodCallRange.MemberTypeReference;
					memberOrAssignmentExpression = variable;
				}
			}
			else {
				if (rightSide != null) {
					AssignmentExpression assignment = new AssignmentExpression();
					assignment.LeftSide = leftSide;
					assignment.RightSide = rightSide;
					assignment.AssignmentOperator = AssignmentOperatorType.Assignment;
					// Inside another call the assignment is parenthesized, for example "(x = 5)",
					// so it can stand where an argument value goes.
					if (_MethodCallRange.ParentMethodCallRange != null) {
						memberOrAssignmentExpression = new ParenthesizedExpression(assignment);
					} else {
						memberOrAssignmentExpression = assignment;
					}
				}
				else {
					// With no arguments inside an expression, only the reference is emitted in
					// place of the call.
					memberOrAssignmentExpression = leftSide;
				}
			}
			return memberOrAssignmentExpression;
		}
		private string GetTransformationExpansion(out bool createsVariable) {
			LanguageElement element = GetAssignmentElement(out createsVariable);
			if(element == null)
				return string.Empty;
			return CodeRush.Language.GenerateElement(element);
		}
		private void ProcessExpansion(ref string expansion) {
			if(expansion == null)
				expansion = string.Empty;
			// Only the last line terminator is removed, so the text fits on the line where the
			// call was.
			if(CodeRush.StrUtil.EndsWithLineTerminator(expansion))
				expansion = CodeRush.StrUtil.RemoveLastLineTerminator(expansion);
			// Basic code and expression-position calls get no semicolon, and text that already
			// ends in ";" is not given a second one.
			if(!(CodeRush.Language.IsBasic||_MethodCallRange.IsExpression) &&(!expansion.EndsWith(";")))
				expansion += ";";
		}
		#endregion

		#region Public	
		/// <summary>
		/// createsVariable is false on every early return; _NewName must be set before generation,
		/// because GetLeftSide reads it.
		/// </summary>
		public void MakeTransformation(string newName, out bool createsVariable) {
			createsVariable = false;
			if(_MethodCallRange == null)
				return;
      _NewName = newName;
			string expansion = GetTransformationExpansion(out createsVariable);
			ProcessExpansion(ref expansion);
			if(expansion == null || _MethodCallRange.TotalCallReference == null) 
				return;
			// Overwrites the whole call's text with the generated expansion.
			_MethodCallRange.TotalCallReference.Text = expansion;
		}
		#endregion
	}	
}
