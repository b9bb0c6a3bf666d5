using System;
using Acornima;
using Js = Acornima.Ast;

namespace DevExpress.CodeRush.StructuralParser.JavaScript
{
	/// <summary>
	/// The parser of JavaScript (.js files and &lt;script&gt; blocks). Acornima reads the script
	/// into its syntax tree; this parser builds the element model from it: functions as methods
	/// with their parameters (function expressions as anonymous methods), variables, the statements (if, loops, return, ...) and their
	/// expressions, each with its range in the document. A statement or expression the model has
	/// no kind for stands as a snippet of its text. Acornima stops at a script's first syntax
	/// error, so a script with one gives no elements.
	/// </summary>
	public class JavaScriptParser : ParserBase
	{
		SourceTextMap _Map;

		public override string Language { get { return "JavaScript"; } }

		public override bool SupportsFileExtension(string fileExtension)
		{
			return string.Equals(fileExtension, ".js", StringComparison.OrdinalIgnoreCase);
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			LanguageElement root = parserContext.Context;
			_Map = SourceTextMap.Read(reader ?? parserContext.SourceReader);
			if (root is SourceFile)
				root.SetRange(_Map.GetRange(0, _Map.Text.Length));
			Js.Script script;
			try
			{
				script = new Acornima.Parser(new ParserOptions { AllowReturnOutsideFunction = true }).ParseScript(_Map.Text);
			}
			catch (ParseErrorException)
			{
				return root;
			}
			foreach (Js.Statement statement in script.Body)
				AddStatement(root, statement);
			return root;
		}

		SourceRange GetRange(Js.Node node)
		{
			return _Map.GetRange(node.Start, node.End);
		}
		T Located<T>(T element, Js.Node node) where T : LanguageElement
		{
			element.SetRange(GetRange(node));
			return element;
		}

		#region Statements
		void AddStatement(LanguageElement parent, Js.Statement statement)
		{
			if (statement == null)
				return;
			if (statement is Js.FunctionDeclaration)
			{
				Js.FunctionDeclaration function = (Js.FunctionDeclaration)statement;
				Method method = new Method(function.Id == null ? string.Empty : function.Id.Name);
				if (function.Id != null)
					method.SetNameRange(GetRange(function.Id));
				foreach (Js.Node parameter in function.Params)
					method.AddParameter(ReadParameter(parameter));
				parent.AddNode(Located(method, function));
				AddBody(method, function.Body);
				return;
			}
			if (statement is Js.VariableDeclaration)
			{
				AddVariables(parent, (Js.VariableDeclaration)statement, null);
				return;
			}
			if (statement is Js.ExpressionStatement)
			{
				Statement expressionStatement = Statement.FromExpression(ReadExpression(((Js.ExpressionStatement)statement).Expression));
				parent.AddNode(Located(expressionStatement, statement));
				return;
			}
			if (statement is Js.BlockStatement)
			{
				Block block = Located(new Block(), statement);
				parent.AddNode(block);
				AddBody(block, statement);
				return;
			}
			if (statement is Js.ForStatement)
			{
				Js.ForStatement loop = (Js.ForStatement)statement;
				For forStatement = Located(new For(), loop);
				parent.AddNode(forStatement);
				if (loop.Init is Js.VariableDeclaration)
					AddVariables(forStatement, (Js.VariableDeclaration)loop.Init, forStatement);
				else if (loop.Init is Js.Expression)
					forStatement.AddInitializer(ReadExpression((Js.Expression)loop.Init));
				if (loop.Test != null)
					forStatement.Condition = ReadExpression(loop.Test);
				if (loop.Update != null)
					forStatement.AddIncrementor(ReadExpression(loop.Update));
				AddBody(forStatement, loop.Body);
				return;
			}
			if (statement is Js.WhileStatement)
			{
				Js.WhileStatement loop = (Js.WhileStatement)statement;
				While whileStatement = Located(new While(ReadExpression(loop.Test)), loop);
				parent.AddNode(whileStatement);
				AddBody(whileStatement, loop.Body);
				return;
			}
			if (statement is Js.DoWhileStatement)
			{
				Js.DoWhileStatement loop = (Js.DoWhileStatement)statement;
				Do doStatement = Located(new Do(ReadExpression(loop.Test)), loop);
				parent.AddNode(doStatement);
				AddBody(doStatement, loop.Body);
				return;
			}
			if (statement is Js.IfStatement)
			{
				AddIf(parent, (Js.IfStatement)statement, false);
				return;
			}
			if (statement is Js.ReturnStatement)
			{
				Js.ReturnStatement returnStatement = (Js.ReturnStatement)statement;
				Return result = Located(new Return(returnStatement.Argument == null ? null : ReadExpression(returnStatement.Argument)), statement);
				// Its keyword names it; where a line break ends a return with no value (no semicolon), the name reaches the code after it.
				int end = statement.Start + "return".Length;
				if (returnStatement.Argument == null && _Map.Text[statement.End - 1] != ';')
					while (end < _Map.Text.Length && char.IsWhiteSpace(_Map.Text[end]))
						end++;
				result.NameRange = _Map.GetRange(statement.Start, end);
				parent.AddNode(result);
				return;
			}
			if (statement is Js.ThrowStatement)
			{
				parent.AddNode(Located(new Throw(ReadExpression(((Js.ThrowStatement)statement).Argument)), statement));
				return;
			}
			if (statement is Js.BreakStatement)
			{
				parent.AddNode(Located(new Break(), statement));
				return;
			}
			if (statement is Js.ContinueStatement)
			{
				parent.AddNode(Located(new Continue(), statement));
				return;
			}
			if (statement is Js.EmptyStatement)
				return;
			parent.AddNode(Located(new SnippetCodeElement(_Map.Substring(statement.Start, statement.End)), statement));
		}

		/// <summary>if (test) ...; its else follows it among the parent's nodes (as an ElseIf where it is an if).</summary>
		void AddIf(LanguageElement parent, Js.IfStatement statement, bool isElseIf)
		{
			Expression condition = ReadExpression(statement.Test);
			If ifStatement = isElseIf ? new ElseIf() : new If();
			ifStatement.Condition = condition;
			int end = statement.Alternate == null ? statement.End : statement.Consequent.End;
			ifStatement.SetRange(_Map.GetRange(statement.Start, end));
			parent.AddNode(ifStatement);
			AddBody(ifStatement, statement.Consequent);
			if (statement.Alternate == null)
				return;
			if (statement.Alternate is Js.IfStatement)
			{
				AddIf(parent, (Js.IfStatement)statement.Alternate, true);
				return;
			}
			Else elseStatement = new Else();
			int elseStart = _Map.Text.LastIndexOf("else", statement.Alternate.Start, statement.Alternate.Start - statement.Consequent.End + 1, StringComparison.Ordinal);
			elseStatement.SetRange(_Map.GetRange(elseStart < 0 ? statement.Alternate.Start : elseStart, statement.Alternate.End));
			parent.AddNode(elseStatement);
			AddBody(elseStatement, statement.Alternate);
		}

		/// <summary>The statements of a body: those of a block (whose braces are the block's delimiters), or the one statement.</summary>
		void AddBody(LanguageElement owner, Js.Statement body)
		{
			Js.BlockStatement block = body as Js.BlockStatement;
			if (block == null)
			{
				AddStatement(owner, body);
				return;
			}
			DelimiterCapableBlock delimited = owner as DelimiterCapableBlock;
			if (delimited != null)
			{
				delimited.SetBlockStart(_Map.GetRange(block.Start, block.Start + 1));
				delimited.SetBlockEnd(_Map.GetRange(block.End - 1, block.End));
			}
			foreach (Js.Statement statement in block.Body)
				AddStatement(owner, statement);
		}

		/// <summary>var/let/const a = 1, b: one variable each (a for loop's are its initializers).</summary>
		void AddVariables(LanguageElement parent, Js.VariableDeclaration declaration, For loop)
		{
			bool single = declaration.Declarations.Count == 1;
			foreach (Js.VariableDeclarator declarator in declaration.Declarations)
			{
				string name = _Map.Substring(declarator.Id.Start, declarator.Id.End);
				Variable variable = declarator.Init == null ? new Variable(name) : new InitializedVariable(string.Empty, name, ReadExpression(declarator.Init));
				variable.SetNameRange(GetRange(declarator.Id));
				variable.SetRange(single ? GetRange(declaration) : GetRange(declarator));
				if (loop != null)
					loop.AddInitializer(variable);
				else
					parent.AddNode(variable);
			}
		}

		Param ReadParameter(Js.Node parameter)
		{
			Param result = new Param(_Map.Substring(parameter.Start, parameter.End));
			Js.Identifier identifier = parameter as Js.Identifier;
			if (identifier != null)
				result.Name = identifier.Name;
			result.SetNameRange(GetRange(parameter));
			return Located(result, parameter);
		}
		#endregion

		#region Expressions
		Expression ReadExpression(Js.Expression expression)
		{
			if (expression == null)
				return null;
			return Located(CreateExpression(expression), expression);
		}

		Expression CreateExpression(Js.Expression expression)
		{
			if (expression is Js.Identifier)
			{
				ElementReferenceExpression reference = new ElementReferenceExpression(((Js.Identifier)expression).Name, GetRange(expression));
				reference.NameRange = GetRange(expression);
				return reference;
			}
			if (expression is Js.Literal)
				return new PrimitiveExpression(((Js.Literal)expression).Raw, GetRange(expression));
			if (expression is Js.ThisExpression)
				return new ThisReferenceExpression("this", GetRange(expression));
			if (expression is Js.AssignmentExpression)
			{
				Js.AssignmentExpression assignment = (Js.AssignmentExpression)expression;
				return new AssignmentExpression(ReadExpression((Js.Expression)assignment.Left), OperatorText(assignment.Left, assignment.Right), ReadExpression(assignment.Right));
			}
			if (expression is Js.BinaryExpression)
			{
				Js.BinaryExpression binary = (Js.BinaryExpression)expression;
				return new BinaryOperatorExpression(ReadExpression(binary.Left), OperatorText(binary.Left, binary.Right), ReadExpression(binary.Right));
			}
			if (expression is Js.UpdateExpression)
			{
				Js.UpdateExpression update = (Js.UpdateExpression)expression;
				bool increment = _Map.Substring(expression.Start, expression.End).Contains("++");
				return new UnaryOperatorExpression(increment ? UnaryOperatorType.Increment : UnaryOperatorType.Decrement, ReadExpression(update.Argument), !update.Prefix);
			}
			if (expression is Js.UnaryExpression)
			{
				Js.UnaryExpression unary = (Js.UnaryExpression)expression;
				UnaryOperatorType type = GetUnaryOperator(_Map.Substring(unary.Start, unary.Argument.Start).Trim());
				if (type != UnaryOperatorType.None)
					return new UnaryOperatorExpression(type, ReadExpression(unary.Argument), false);
			}
			if (expression is Js.CallExpression)
			{
				Js.CallExpression call = (Js.CallExpression)expression;
				MethodCallExpression result = new MethodCallExpression(ReadCallee(call.Callee));
				foreach (Js.Node argument in call.Arguments)
					if (argument is Js.Expression)
						result.AddArgument(ReadExpression((Js.Expression)argument));
				return result;
			}
			if (expression is Js.MemberExpression)
			{
				Js.MemberExpression member = (Js.MemberExpression)expression;
				if (!member.Computed)
				{
					QualifiedElementReference reference = new QualifiedElementReference(ReadExpression(member.Object), _Map.Substring(member.Property.Start, member.Property.End), GetRange(member.Property));
					reference.NameRange = GetRange(member.Property);
					return reference;
				}
				IndexerExpression indexer = new IndexerExpression(ReadExpression(member.Object));
				indexer.AddArgument(ReadExpression(member.Property));
				return indexer;
			}
			if (expression is Js.NewExpression)
			{
				Js.NewExpression creation = (Js.NewExpression)expression;
				ObjectCreationExpression result = new ObjectCreationExpression(new TypeReferenceExpression(_Map.Substring(creation.Callee.Start, creation.Callee.End), GetRange(creation.Callee)));
				foreach (Js.Node argument in creation.Arguments)
					if (argument is Js.Expression)
						result.AddArgument(ReadExpression((Js.Expression)argument));
				return result;
			}
			if (expression is Js.FunctionExpression)
			{
				Js.FunctionExpression function = (Js.FunctionExpression)expression;
				AnonymousMethodExpression method = new AnonymousMethodExpression();
				foreach (Js.Node parameter in function.Params)
					method.AddParameter(ReadParameter(parameter));
				AddBody(method, function.Body);
				return method;
			}
			if (expression is Js.ObjectExpression)
			{
				// { a: 1, b: f }: a member initializer for each property, named by its key.
				ObjectInitializerExpression result = new ObjectInitializerExpression();
				foreach (Js.Node node in ((Js.ObjectExpression)expression).Properties)
				{
					Js.Property property = node as Js.Property;
					if (property == null || property.Computed)
						continue;
					MemberInitializerExpression member = Located(new MemberInitializerExpression(_Map.Substring(property.Key.Start, property.Key.End).Trim('"', '\''), ReadExpression(property.Value as Js.Expression)), property);
					member.NameRange = GetRange(property.Key);
					result.AddInitializer(member);
				}
				return result;
			}
			if (expression is Js.ConditionalExpression)
			{
				Js.ConditionalExpression conditional = (Js.ConditionalExpression)expression;
				return new ConditionalExpression(ReadExpression(conditional.Test), ReadExpression(conditional.Consequent), ReadExpression(conditional.Alternate));
			}
			return new SnippetExpression(_Map.Substring(expression.Start, expression.End));
		}

		/// <summary>What a call calls: a method reference (with its qualifier where it is a member), else the expression.</summary>
		Expression ReadCallee(Js.Expression callee)
		{
			if (callee is Js.Identifier)
				return Located(new MethodReferenceExpression(((Js.Identifier)callee).Name, GetRange(callee)), callee);
			Js.MemberExpression member = callee as Js.MemberExpression;
			if (member != null && !member.Computed)
				return Located(new MethodReferenceExpression(ReadExpression(member.Object), _Map.Substring(member.Property.Start, member.Property.End), GetRange(member.Property)), callee);
			return ReadExpression(callee);
		}

		/// <summary>The operator's text between two operands (the parentheses around them left out).</summary>
		string OperatorText(Js.Node left, Js.Node right)
		{
			return _Map.Substring(left.End, right.Start).Trim().Trim('(', ')').Trim();
		}

		static UnaryOperatorType GetUnaryOperator(string text)
		{
			switch (text)
			{
				case "-": return UnaryOperatorType.UnaryNegation;
				case "+": return UnaryOperatorType.UnaryPlus;
				case "!": return UnaryOperatorType.LogicalInversion;
				case "~": return UnaryOperatorType.BitwiseNot;
				default: return UnaryOperatorType.None;
			}
		}
		#endregion
	}
}
