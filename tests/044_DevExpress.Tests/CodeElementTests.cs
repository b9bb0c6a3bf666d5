using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class CodeElementTests
	{
		static ElementReferenceExpression Ref(string name)
		{
			return new ElementReferenceExpression(name);
		}
		static PrimitiveExpression Literal(string text)
		{
			return new PrimitiveExpression(text);
		}

		[Fact]
		public void BinaryOperator_KeepsOperandsInOrder_AsTheyAreReplaced()
		{
			// price * 2
			BinaryOperatorExpression product = new BinaryOperatorExpression(Ref("price"), "*", Literal("2"));
			IBinaryOperatorExpression view = product;

			Assert.Equal(BinaryOperatorType.Multiply, view.BinaryOperator);
			Assert.Equal("price", view.LeftSide.Name);
			Assert.Equal(PrimitiveType.Int32, ((IPrimitiveExpression)view.RightSide).PrimitiveType);
			Assert.Same(product, product.LeftSide.Parent);
			Assert.Equal(new IElement[] { product.LeftSide, product.RightSide }, ((IElement)product).Children.ToArray());

			// the left operand is swapped in its parent, as the refactorings do: it keeps its place
			ElementReferenceExpression cost = Ref("cost");
			ElementReferenceExpression price = (ElementReferenceExpression)product.LeftSide;
			LanguageElement.ReplaceChildElement(price, cost);
			Assert.Same(cost, product.LeftSide);
			Assert.Null(price.Parent);
			Assert.Equal(new IElement[] { cost, product.RightSide }, ((IElement)product).Children.ToArray());

			// setting the right side after the left still lists the operands left to right
			BinaryOperatorExpression sum = new BinaryOperatorExpression { RightSide = Literal("1"), LeftSide = Ref("i"), BinaryOperator = BinaryOperatorType.Add };
			Assert.Equal("i", ((IElement)sum).Children[0].Name);
			Assert.Equal("+", sum.Name);
		}

		[Fact]
		public void MethodCall_ArgumentsFollowTheCallee()
		{
			// Log.Write(message, 2)
			MethodCallExpression call = new MethodCallExpression(new MethodReferenceExpression(Ref("Log"), "Write", SourceRange.Empty));
			call.Arguments.Add(Ref("message"));
			call.AddArgument(Literal("2"));
			IMethodCallExpression view = call;

			Assert.Equal("Write", call.Name);
			Assert.Equal("Log.Write", ((IReferenceExpression)((IWithSource)call).Source).FullSignature);
			Assert.Equal(2, view.Arguments.Count);
			Assert.Equal("message", view.Arguments[0].Name);
			Assert.Same(call, call.Arguments[1].Parent);
			Assert.Equal(3, ((IElement)call).Children.Count);

			// an argument taken out of the list leaves the call's children and its parent
			Expression message = call.Arguments[0];
			call.Arguments.Remove(message);
			Assert.Null(message.Parent);
			Assert.Equal(2, ((IElement)call).Children.Count);
			Assert.Equal("2", ((IWithArguments)call).Args[0].Name);

			// an argument replaced in its parent is replaced in the list
			PrimitiveExpression three = Literal("3");
			LanguageElement.ReplaceChildElement(call.Arguments[0], three);
			Assert.Same(three, call.Arguments[0]);
			Assert.Equal(2, ((IElement)call).Children.Count);
		}

		// if (count > 0) { total += count; } else { total = 0; }, inside a block
		class IfElse
		{
			public Block Body = new Block();
			public RelationalOperation Condition = new RelationalOperation(Ref("count"), RelationalOperator.GreaterThan, Literal("0"));
			public If If;
			public Assignment Add = new Assignment(Ref("total"), AssignmentOperatorType.PlusEquals, Ref("count"));
			public Else Else = new Else();
			public Assignment Reset = new Assignment(Ref("total"), Literal("0"));

			public IfElse()
			{
				If = new If(Condition, new LanguageElement[] { Add });
				Else.AddNode(Reset);
				Body.AddNode(If);
				Body.AddNode(Else);
			}
		}

		[Fact]
		public void If_HasItsConditionAndBranches()
		{
			IfElse code = new IfElse();
			IIfStatement view = code.If;

			Assert.Same(code.Condition, view.Condition);
			Assert.Equal(BinaryOperatorType.GreaterThan, ((IBinaryOperatorExpression)view.Condition).BinaryOperator);
			Assert.Same(code.Add, code.If.Nodes[0]);
			Assert.True(view.HasElseStatement);
			Assert.Same(code.Else, view.ElseStatement);
			Assert.Same(code.If, code.Else.ParentIf);
			Assert.Same(code.Reset, code.Else.Nodes[0]);

			// a reference in the condition or in a branch belongs to the nearest statement
			Assert.Same(code.If, code.Condition.LeftSide.GetParentStatementOrVariable());
			Assert.Same(code.Reset, code.Reset.LeftSide.GetParentStatementOrVariable());
			Assert.Same(code.If, code.Add.GetParentStatementOrVariable());

			// without its else, the if has no else branch
			code.Body.RemoveNode(code.Else);
			Assert.False(view.HasElseStatement);
		}

		[Fact]
		public void Body_IsWalkedInCodeOrder()
		{
			// if (count > 0) { total += count; } else { total = 0; } Log(total);
			IfElse code = new IfElse();
			MethodCall log = new MethodCall(new MethodReferenceExpression("Log"));
			log.AddArgument(Ref("total"));
			code.Body.AddNode(log);

			string[] names = new ElementEnumerable(code.Body, typeof(ElementReferenceExpression), true)
				.Cast<IElement>().Select(element => element.Name).ToArray();
			Assert.Equal(new[] { "count", "total", "count", "total", "total" }, names);

			// statements only, without descending into them
			IElement[] statements = new ElementEnumerable(code.Body, typeof(Statement)).Cast<IElement>().ToArray();
			Assert.Equal(new IElement[] { code.If, code.Else, log }, statements);
		}

		[Fact]
		public void GetParentStatementOrVariable_StopsAtAVariable()
		{
			// int next = count + 1;
			BinaryOperatorExpression value = new BinaryOperatorExpression(Ref("count"), BinaryOperatorType.Add, Literal("1"));
			InitializedVariable next = new InitializedVariable("int", "next", value);
			Block body = new Block();
			body.AddNode(next);

			Assert.Same(next, value.LeftSide.GetParentStatementOrVariable());
			Assert.Null(body.GetParentStatementOrVariable());
		}

		[Fact]
		public void Statement_FindsItsBlockLoopAndNextStatement()
		{
			// while (more) { // note
			//   if (count > 0) ... else ...
			//   Log(total); }
			IfElse code = new IfElse();
			While loop = new While(Ref("more"));
			Comment note = new Comment();
			MethodCall log = new MethodCall(new MethodReferenceExpression("Log"));
			loop.AddNode(note);
			loop.AddNode(code.Body);
			loop.AddNode(log);

			Assert.Same(code.If, code.Condition.GetParentCodeBlock());
			Assert.True(code.If.HasInDetails(code.Condition.LeftSide));
			Assert.False(code.If.HasInDetails(code.Add));
			Assert.Same(code.If, code.Add.LeftSide.GetParentParentingStatement());
			Assert.Same(loop, code.Reset.ParentLoop);
			Assert.Null(loop.ParentLoop);

			// a lambda in the loop is a code block of its own: its statements are in no loop
			LambdaExpression lambda = new LambdaExpression();
			Return result = new Return(Ref("total"));
			lambda.AddNode(result);
			log.AddArgument(lambda);
			Assert.Same(lambda, result.Expression.GetParentCodeBlock());
			Assert.Null(result.ParentLoop);

			Assert.Same(code.Body, loop.GetFirstCodeChild());
			Assert.Same(code.Body, log.PreviousCodeSibling);
			Assert.Same(code.Else, code.If.NextCodeSibling);
			Assert.Null(code.Body.PreviousCodeSibling);
		}

		[Fact]
		public void ClonedStatement_IsIdenticalToItsSource_UntilChanged()
		{
			IfElse code = new IfElse();
			If copy = (If)code.If.Clone();

			// the copy is a tree of its own
			Assert.Null(copy.Parent);
			Assert.NotSame(code.Condition, copy.Condition);
			Assert.Same(copy, copy.Condition.Parent);
			Assert.Same(copy.Condition, copy.DetailNodes[0]);
			Assert.Equal(AssignmentOperatorType.PlusEquals, ((Assignment)copy.Nodes[0]).AssignmentOperator);

			// compared the way method bodies are compared: as the body of an anonymous method
			AnonymousMethodExpression source = new AnonymousMethodExpression();
			source.AddNode(code.If);
			AnonymousMethodExpression cloned = new AnonymousMethodExpression();
			cloned.AddNode(copy);
			Assert.True(cloned.IsIdenticalTo(source));
			Assert.True(copy.Condition.IsIdenticalTo(code.Condition));

			// total = count instead of total += count
			((Assignment)copy.Nodes[0]).AssignmentOperator = AssignmentOperatorType.Assignment;
			Assert.False(cloned.IsIdenticalTo(source));
			Assert.Equal(AssignmentOperatorType.PlusEquals, code.Add.AssignmentOperator);

			// count >= 0 instead of count > 0
			If other = (If)code.If.Clone();
			other.Condition = new RelationalOperation(Ref("count"), RelationalOperator.GreaterOrEqual, Literal("0"));
			Assert.False(other.Condition.IsIdenticalTo(code.Condition));
			Assert.False(Ref("count").IsIdenticalTo(Ref("total")));
			Assert.False(Literal("0").IsIdenticalTo(Literal("0L")));
		}

		[Fact]
		public void ClonedCall_OwnsCopiesOfItsArguments()
		{
			MethodCall call = new MethodCall(new MethodReferenceExpression("Write"));
			call.AddArgument(Ref("message"));
			MethodCall copy = (MethodCall)call.Clone();

			Assert.NotSame(call.Arguments, copy.Arguments);
			Assert.NotSame(call.Arguments[0], copy.Arguments[0]);
			Assert.Same(copy, copy.Arguments[0].Parent);
			Assert.Equal("Write", copy.Name);

			copy.AddArgument(Literal("1"));
			Assert.Single(call.Arguments);
			Assert.Equal(2, call.DetailNodeCount);
			Assert.Equal(3, copy.DetailNodeCount);
		}

		[Fact]
		public void TypeReference_UsesTypeParametersOfItsGeneric()
		{
			// T Find<T>(...)
			Method find = new Method("T", "Find");
			find.AddTypeParameter(new TypeParameter("T"));
			TypeReferenceExpression listOfT = new TypeReferenceExpression("List");
			listOfT.AddTypeArgument(new TypeReferenceExpression("T"));
			TypeReferenceExpression arrayOfT = new TypeReferenceExpression(new TypeReferenceExpression("T"), 1);
			TypeReferenceExpression ints = new TypeReferenceExpression(new TypeReferenceExpression("int"), 2);

			Assert.True(new TypeReferenceExpression("T").UsesTypeParameters(find));
			Assert.True(listOfT.UsesTypeParameters(find));
			Assert.True(arrayOfT.UsesTypeParameters(find));
			Assert.False(ints.UsesTypeParameters(find));
			Assert.False(listOfT.UsesTypeParameters(new Method("void", "Clear")));

			Assert.Equal("List<T>", listOfT.ToString());
			Assert.Equal("int[,]", ints.ToString());
			Assert.True(ints.IsArrayType);
			Assert.Equal(2, ((ITypeReferenceExpression)ints).Rank);
			Assert.Equal("int", ((ITypeReferenceExpression)ints).BaseType.Name);
			Assert.False(ints.IsIdenticalTo(new TypeReferenceExpression(new TypeReferenceExpression("int"), 1)));
		}

		[Fact]
		public void Query_KeepsItsClausesAndRangeVariables()
		{
			// from c in customers where c.Active select c.Name
			FromExpression from = new FromExpression();
			from.AddInExpression(new InExpression(new QueryIdent("c"), Ref("customers")));
			WhereExpression where = new WhereExpression(new QualifiedElementReference(Ref("c"), "Active", SourceRange.Empty));
			SelectExpression select = new SelectExpression();
			select.AddReturnedExpression(new QualifiedElementReference(Ref("c"), "Name", SourceRange.Empty));
			QueryExpression query = new QueryExpression();
			query.AddDetailNode(from);
			query.AddDetailNode(where);
			query.AddDetailNode(select);

			InExpression source = (InExpression)from.InExpressions[0];
			Assert.Equal("c", source.QueryIdent.Name);
			Assert.Equal("customers", source.Expression.Name);
			Assert.Same(source, source.QueryIdent.Parent);
			Assert.Equal("Name", select.ReturnedElements[0].Name);

			QueryExpression copy = (QueryExpression)query.Clone();
			Assert.True(copy.IsIdenticalTo(query));
			FromExpression copiedFrom = (FromExpression)copy.DetailNodes[0];
			Assert.NotSame(source, copiedFrom.InExpressions[0]);
			Assert.Same(copiedFrom, copiedFrom.InExpressions[0].Parent);

			// where c.Active becomes where c.Closed in the copy only
			WhereExpression copiedWhere = (WhereExpression)copy.DetailNodes[1];
			LanguageElement.ReplaceChildElement(copiedWhere.WhereClause, new QualifiedElementReference(Ref("c"), "Closed", SourceRange.Empty));
			Assert.Equal("Closed", copiedWhere.WhereClause.Name);
			Assert.False(copy.IsIdenticalTo(query));
			Assert.Equal("Active", where.WhereClause.Name);
		}

		[Fact]
		public void Literals_AreReadFromTheirText()
		{
			Assert.Equal(42, Literal("42").PrimitiveValue);
			Assert.Equal(PrimitiveType.Int64, Literal("42L").PrimitiveType);
			Assert.Equal(PrimitiveType.Int64, Literal("3000000000").PrimitiveType);
			Assert.Equal(255u, Literal("0xFFu").PrimitiveValue);
			Assert.Equal(1.5f, Literal("1.5f").PrimitiveValue);
			Assert.Equal(2.5m, Literal("2.5m").PrimitiveValue);
			Assert.Equal(PrimitiveType.Double, Literal("1e3").PrimitiveType);
			Assert.Equal("a\n\"b\"", Literal("\"a\\n\\\"b\\\"\"").PrimitiveValue);
			Assert.Equal("c:\\x \"q\"", Literal("@\"c:\\x \"\"q\"\"\"").PrimitiveValue);
			Assert.Equal('\t', Literal("'\\t'").PrimitiveValue);
			Assert.True(Literal("null").IsNullLiteral);
			Assert.True(Literal("Nothing").IsNullLiteral);
			Assert.True(Literal("true").IsTrue);
			Assert.True(Literal("False").IsFalse);
		}

		[Fact]
		public void OperatorTexts_StandForTheirOperators()
		{
			Assert.Equal(BinaryOperatorType.BooleanAnd, new BinaryOperatorExpression(Ref("a"), "&&", Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.BooleanOr, new BinaryOperatorExpression(Ref("a"), "OrElse", Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.ExclusiveOr, new BinaryOperatorExpression(Ref("a"), "^", Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.ValueInequality, new BinaryOperatorExpression(Ref("a"), "<>", Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.None, new BinaryOperatorExpression(Ref("a"), "??", Ref("b")).BinaryOperator);

			Assert.Equal(BinaryOperatorType.BooleanAnd, new LogicalOperation(Ref("a"), LogicalOperator.ShortCircuitAnd, Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.BitwiseOr, new LogicalOperation(Ref("a"), LogicalOperator.Or, Ref("b")).BinaryOperator);
			Assert.Equal(BinaryOperatorType.ValueEquality, new RelationalOperation(Ref("a"), RelationalOperator.Equality, Ref("b")).BinaryOperator);

			Assert.Equal(AssignmentOperatorType.Assignment, new AssignmentExpression(Ref("a"), "=", Ref("b")).AssignmentOperatorType);
			Assert.Equal(AssignmentOperatorType.Assignment, new AssignmentExpression(Ref("a"), string.Empty, Ref("b")).AssignmentOperatorType);
			Assert.Equal(AssignmentOperatorType.ShiftLeftEquals, Assignment.GetAssignmentOperatorType("<<="));
			Assert.Equal(AssignmentOperatorType.Unknown, Assignment.GetAssignmentOperatorType("=>"));
		}
	}
}
