/*
 * Generates C++ text for statements, constructor initializers and property and event accessors,
 * extending the shared C-style statement generator. A getter is written as get() with the property
 * type in front, and a setter as void set(...). Both take virtual before and override or abstract
 * after, then either a semicolon or a body. Statements without a direct C++ form, such as checked,
 * lock, with and yield, produce nothing. Nested expressions are handed back to CodeGen for output.
 */
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro {
	public class CppStatementCodeGen : CStatementCodeGenBase {
		public CppStatementCodeGen(CodeGen codeGen) : base(codeGen) {
		}
		/// <summary>
		/// Writes only the first child node of a plain initializer, and only if it is an
		/// Expression. It serves as the name in front of the argument list that
		/// GenerateConstructorInitializer writes next.
		/// </summary>
		private void GenerateInitializerExpression(ConstructorInitializer conInit) {
			if (conInit == null || conInit.NodeCount == 0)
				return;
			Expression initExpression = conInit.Nodes[0] as Expression;
			if (initExpression == null)
				return;
			CodeGen.GenerateElement(initExpression);
		}
		/// <summary>
		/// Starts a member-initializer list on a new line with ": " and writes each
		/// ConstructorInitializer detail node through CodeGen, separated by ", ".
		/// </summary>
		private void GenerateComplexConstructorInitializer(ComplexConstructorInitializer complexInitializer) {
			if (complexInitializer == null)
				return;
			Code.WriteLine();
			Code.Write(": ");
			for (int i = 0; i < complexInitializer.DetailNodeCount; i++) {
				if (i > 0)
					Code.Write(", ");
				ConstructorInitializer initializer = complexInitializer.DetailNodes[i] as ConstructorInitializer;
				if (initializer != null)
					CodeGen.GenerateElement(initializer);
			}
		}
		/// <summary>
		/// Writes the expressions of the ComplexExpression in the first detail node, comma
		/// separated, as in i++, j--. The caller has already checked the node's type.
		/// </summary>
		private void GenerateComplexExpression(Statement statement) {
			int expressionsCount = ((ComplexExpression)statement.DetailNodes[0]).Expressions.Count;
			for (int i = 0; i < expressionsCount; i++) {
				CodeGen.GenerateCode(Code, ((ComplexExpression)statement.DetailNodes[0]).Expressions[i]);
				if (i != ((ComplexExpression)statement.DetailNodes[0]).Expressions.Count - 1)
					Code.Write(", ");			
			}									
		}		
		private void GenerateAccessorType(PropertyAccessor accessor, bool addSpace) {
			if (accessor == null || accessor.AcessorType == null)
				return;
			
			CppHelperCodeGen.GetSourceType(CodeGen, accessor);
			string type = CppHelperCodeGen.GetSimpleTypeWithoutPriority(CodeGen, accessor.AcessorType);
			
			Code.Write(type);
			if (addSpace)
				Code.Write(" ");
		}		
		/// <summary>
		/// Returns true only when the accessor's parent is a Property whose own parent is an
		/// Interface. Any missing or differently typed link gives false.
		/// </summary>
		private bool IsIntefaceParent(PropertyAccessor accessor) {
			if (accessor == null || accessor.Parent == null)
				return false;
			Property prop = accessor.Parent as Property;
			if (prop == null || prop.Parent == null)
				return false;
			Interface iface = prop.Parent as Interface;
			if (iface != null)
				return true;
			return false;
		}		
		private bool IsIndexer(PropertyAccessor accessor) {
			if (accessor == null || accessor.Parent == null)
				return false;
			Property property = accessor.Parent as Property;
			if (property == null)
				return false;
			return property.IsIndexed;
		}		
		/// <summary>
		/// Uses the accessor's own declared type first and falls back to the enclosing property's
		/// type, so an accessor without a declared type still gets one.
		/// </summary>
		private void GenerateAccessorType(PropertyAccessor accessor) {
			if (accessor == null)
				return;
			if (accessor.AcessorType != null) {
				GenerateAccessorType(accessor, true);
				return;
			}
			if (accessor != null && accessor.Parent != null && accessor.Parent is Property) {
				Property property = accessor.Parent as Property;
				CppHelperCodeGen.GenerateMemberType(CodeGen, property, true);
			}							
		}	
		private void WriteAccessorPrefix(Accessor accessor) {
			if (accessor.IsVirtual)
				Code.Write("virtual ");
		}
		/// <summary>
		/// Modifiers go after the closing parenthesis, for example virtual int get() override.
		/// </summary>
		private void WriteAccessorModifier(Accessor accessor) {
			if (accessor.IsOverride)
				Code.Write(" override");
			if (accessor.IsAbstract)
				Code.Write(" abstract");
		}		
		/// <summary>
		/// A first detail node that is a comma expression or a delete form is emitted as that
		/// expression. Any other statement is written as its Name text, and every path ends with a
		/// semicolon.
		/// </summary>
		protected override void GenerateStatementStatement(Statement statement) {
			bool haveDetailNodes = statement.DetailNodes != null && statement.DetailNodes.Count > 0;
			if (haveDetailNodes && statement.DetailNodes[0] is ComplexExpression)
				GenerateComplexExpression(statement);
			else if (haveDetailNodes && statement.DetailNodes[0] is DeleteExpression)
				CodeGen.GenerateCode(Code, (DeleteExpression)statement.DetailNodes[0]);
			else if (haveDetailNodes && statement.DetailNodes[0] is DeleteArrayExpression)
				CodeGen.GenerateCode(Code, (DeleteArrayExpression)statement.DetailNodes[0]);
			else {
				string name = statement.Name;
				Code.Write(name);
			}
			WriteSemicolon(false);
		}
		protected override void GenerateThrowStatement(Throw statement) {
			Code.Write("throw ");
			CodeGen.GenerateCode(Code, statement.Expression);
			WriteSemicolon(false);
		}
		/// <summary>
		/// Expects detail node 0 to be the loop variable and node 1 the collection, which gives for
		/// each (x in list) followed by the body.
		/// </summary>
		protected override void GenerateForEachStatement(ForEach statement) {					
			Code.Write("for each (");
			CodeGen.GenerateCode(Code, (LanguageElement)statement.DetailNodes[0]);
			Code.Write(" in ");			
			CodeGen.GenerateCode(Code, (LanguageElement)statement.DetailNodes[1]);
			Code.Write(")");
			GenerateBlockStatementContents(statement);
		}
		protected override void GeneratePropertyAccessorGetStatement(Get getter) {
			if (getter == null)
				return;
			WriteAccessorPrefix(getter);
			GenerateAccessorType(getter);
			Code.Write("get(");
			if (IsIndexer(getter)) {
				LanguageElementCollection parameters = CppHelperCodeGen.GetParameters(getter);
				GenerateParameters(parameters, ", ");
			}
			Code.Write(")");
			WriteAccessorModifier(getter);
			// Accessors of interface properties and prototype accessors end with a semicolon and
			// get no body.
			if (IsIntefaceParent(getter) || getter.IsPrototype) {				
				WriteSemicolon(false);
				return;
			}
			CppHelperCodeGen.GenerateNodeList(this, getter.Nodes);	
		}
		protected override void GeneratePropertyAccessorSetStatement(Set setter) {
			if (setter == null)
				return;
			WriteAccessorPrefix(setter);
			Code.Write("void set(");
			LanguageElementCollection parameters = CppHelperCodeGen.GetParameters(setter);
			GenerateParameters(parameters, ", ");
			// With no explicit parameters, the accessor type and the name value are written, for
			// example void set(int value).
			if (parameters.Count == 0) {
				GenerateAccessorType(setter);
				Code.Write("value");
			}
			Code.Write(")");
			WriteAccessorModifier(setter);
			if (IsIntefaceParent(setter) || setter.IsPrototype) {
				WriteSemicolon(false);
				return;
			}
			CppHelperCodeGen.GenerateNodeList(this, setter.Nodes);	
		}
		/// <summary>
		/// Checked, unchecked, fixed, lock, with, raise-event and yield statements produce no
		/// output.
		/// </summary>
		protected override void GenerateCheckedStatement(Checked statement) {
		}
		protected override void GenerateUncheckedStatement(Unchecked statement) {
		}
		protected override void GenerateFixedStatement(Fixed statement) {
		}
		protected override void GenerateLockStatement(Lock statement) {
		}
		protected override void GenerateWithStatement(With statement) {
		}
		protected override void GenerateRaiseEventStatement(RaiseEvent statement) {
		}
		protected override void GenerateYieldBreakStatement(YieldBreak statement) {
		}
		protected override void GenerateYieldReturnStatement(YieldReturn statement) {
		}
		/// <summary>
		/// A complex initializer holds several entries and is written as a list. A simple one is
		/// written as its target followed by its arguments in parentheses.
		/// </summary>
		protected override void GenerateConstructorInitializer(ConstructorInitializer initializer) {
			if (initializer == null)
				return;
			
			if (initializer is ComplexConstructorInitializer) {
				GenerateComplexConstructorInitializer(initializer as ComplexConstructorInitializer);
				return;
			}
			
			GenerateInitializerExpression(initializer);
			Code.Write("(");  
			GenerateParameters(initializer.Arguments, ", ");
			Code.Write(")");
		}
		/// <summary>
		/// Shared by add, remove and raise: writes the given prefix, then the parameters in
		/// parentheses, then the body nodes.
		/// </summary>
		protected void GenerateEventStatement(EventAccessor eventAccessor, string name) {
			if (eventAccessor == null)
				return;
			Code.Write(name);
			CppHelperCodeGen.GenerateParameters(this, eventAccessor.Parameters);			
			CppHelperCodeGen.GenerateNodeList(this, eventAccessor.Nodes);									
		}
		protected override void GenerateEventAddStatement(EventAdd statement) {
			if (statement == null)
				return;
			GenerateEventStatement(statement, "void add");
		}
		protected override void GenerateEventRemoveStatement(EventRemove statement) {
			if (statement == null)
				return;
			GenerateEventStatement(statement, "void remove");
		}
		protected override void GenerateEventRaiseStatement(EventRaise statement) {
			if (statement == null)
				return;
			GenerateEventStatement(statement, "void raise");
		}
		/// <summary>
		/// Wraps the elements in parentheses with ", " between them, so an empty collection gives
		/// ().
		/// </summary>
		public override void GenerateParameters(ICollection parameters) {
			Code.Write("(");
			GenerateElementCollection(parameters, ", ");
			Code.Write(")");			
		}
	}
}
