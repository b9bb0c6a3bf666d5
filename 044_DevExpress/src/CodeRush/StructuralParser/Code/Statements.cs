using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>{ statements }: a block standing on its own; the statements are its child nodes.</summary>
	[Serializable]
	public class Block : ParentingStatement, IBlockStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Block; } }

		/// <summary>Whether the block is written between its delimiters whatever it holds.</summary>
		public bool ForceDelimiters { get { return HasDelimitedBlock; } set { HasDelimitedBlock = value; } }
	}

	/// <summary>try { body }, followed among its parent's nodes by its Catch and Finally sections.</summary>
	[Serializable]
	public class Try : ParentingStatement, ITryStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Try; } }

		/// <summary>The catch sections that follow this try.</summary>
		public LanguageElementCollection Catches
		{
			get
			{
				LanguageElementCollection result = new LanguageElementCollection();
				for (Catch next = NextSibling as Catch; next != null; next = next.NextSibling as Catch)
					result.Add(next);
				return result;
			}
		}
	}

	/// <summary>
	/// catch (exceptionVariable) when (condition) { body }, completing a Try or another Catch.
	/// The filter is the statement's Expression. The exception variable given to the constructor
	/// is kept as given (whoever builds the catch adds it to the detail nodes where it belongs to
	/// the tree); set through ExceptionVariable, it joins the detail nodes.
	/// </summary>
	[Serializable]
	public class Catch : ParentingStatement, ICatchStatement
	{
		LanguageElement _ExceptionVariable;

		public Catch()
		{
		}
		public Catch(LanguageElement exceptionVariable, LanguageElement condition)
		{
			_ExceptionVariable = exceptionVariable;
			Expression = condition as Expression;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Catch; } }
		public override bool CompletesPrevious { get { return true; } }

		/// <summary>
		/// The variable that receives the exception (catch (Exception ex)), or null. Set here, it
		/// joins the catch's detail nodes, in the place of the one before.
		/// </summary>
		public LanguageElement ExceptionVariable
		{
			get { return _ExceptionVariable; }
			set
			{
				if (_ExceptionVariable == value)
					return;
				if (_ExceptionVariable != null)
					RemoveDetailNode(_ExceptionVariable);
				_ExceptionVariable = value;
				if (value != null && !DetailNodes.Contains(value))
					AddDetailNode(value);
			}
		}
		/// <summary>The filter (when ...), or null; the same part as Expression.</summary>
		public Expression Condition
		{
			get { return Expression; }
			set { Expression = value; }
		}

		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (_ExceptionVariable == oldElement)
				_ExceptionVariable = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Catch statement = source as Catch;
			if (statement != null)
				_ExceptionVariable = GetClonedNode(statement, statement._ExceptionVariable);
		}

		IElement ICatchStatement.ExceptionVariable { get { return _ExceptionVariable; } }
		IElement ICatchStatement.Condition { get { return Expression; } }
	}

	/// <summary>finally { body }, completing a Try or a Catch.</summary>
	[Serializable]
	public class Finally : ParentingStatement, IFinallyStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Finally; } }
		public override bool CompletesPrevious { get { return true; } }
	}

	[Serializable]
	public class Break : FlowBreak, IBreakStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Break; } }
	}

	[Serializable]
	public class Continue : FlowBreak, IContinueStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Continue; } }
	}

	/// <summary>goto label; the label's name is the statement's name.</summary>
	[Serializable]
	public class Goto : FlowBreak, IGotoStatement
	{
		public Goto()
		{
		}
		public Goto(string label)
		{
			Label = label;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Goto; } }
		/// <summary>Where the label's name is written in the goto.</summary>
		public SourceRange LabelRange { get; set; }

		public string Label
		{
			get { return Name; }
			set { Name = value ?? string.Empty; }
		}
	}

	/// <summary>label: — the target of a goto; the label's name is the statement's name.</summary>
	[Serializable]
	public class Label : Statement, ILabelStatement
	{
		public Label()
		{
		}
		public Label(string name)
		{
			Name = name ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Label; } }
	}

	/// <summary>using (initializers) { body }: the resources are the parts, the body the child nodes.</summary>
	[Serializable]
	public class UsingStatement : ParentToSingleStatement, IUsingStatement
	{
		LanguageElementCollection _Initializers = new LanguageElementCollection();

		public override LanguageElementType ElementType { get { return LanguageElementType.UsingStatement; } }

		/// <summary>The acquired resources: variable declarations or expressions.</summary>
		public LanguageElementCollection Initializers { get { return _Initializers; } }
		public void AddInitializer(LanguageElement initializer)
		{
			if (initializer == null)
				return;
			_Initializers.Add(initializer);
			UpdateOwnedParts();
		}
		public void AddInitializers(ICollection initializers)
		{
			if (initializers != null)
				foreach (object initializer in initializers)
					AddInitializer(initializer as LanguageElement);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			foreach (LanguageElement initializer in _Initializers)
				parts.Add(initializer);
			base.GetOwnedParts(parts);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			int index = _Initializers.IndexOf(oldElement);
			if (index < 0)
				return;
			if (newElement == null)
				_Initializers.RemoveAt(index);
			else
				_Initializers[index] = newElement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			UsingStatement statement = source as UsingStatement;
			_Initializers = new LanguageElementCollection();
			if (statement != null)
				foreach (LanguageElement initializer in statement._Initializers)
					_Initializers.Add(GetClonedNode(statement, initializer));
		}

		IElementCollection IUsingStatement.Initializers { get { return new IElementCollection(_Initializers); } }
	}

	/// <summary>target = value; (or a compound assignment such as target += value;).</summary>
	[Serializable]
	public partial class Assignment : Statement, IAssignmentStatement
	{
		static readonly string[] _OperatorTexts = { "=", "+=", "-=", "*=", "/=", "\\=", "%=", "&=", "|=", "^=", "<<=", ">>=" };
		static readonly AssignmentOperatorType[] _Operators = { AssignmentOperatorType.Assignment, AssignmentOperatorType.PlusEquals,
			AssignmentOperatorType.MinusEquals, AssignmentOperatorType.StarEquals, AssignmentOperatorType.SlashEquals,
			AssignmentOperatorType.BackSlashEquals, AssignmentOperatorType.PercentEquals, AssignmentOperatorType.BitAndEquals,
			AssignmentOperatorType.BitOrEquals, AssignmentOperatorType.XorEquals, AssignmentOperatorType.ShiftLeftEquals,
			AssignmentOperatorType.ShiftRightEquals };

		Expression _LeftSide;
		Expression _Expression;
		AssignmentOperatorType _AssignmentOperator = AssignmentOperatorType.Assignment;

		public Assignment()
		{
		}
		public Assignment(Expression leftSide, Expression expression)
		{
			LeftSide = leftSide;
			Expression = expression;
		}
		public Assignment(Expression leftSide, AssignmentOperatorType assignmentOperator, Expression expression)
			: this(leftSide, expression)
		{
			_AssignmentOperator = assignmentOperator;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Assignment; } }

		/// <summary>The assignment statement of an assignment expression, which stays its SourceExpression.</summary>
		public static Assignment FromAssignmentExpression(AssignmentExpression expression)
		{
			if (expression == null)
				return null;
			Assignment result = new Assignment(expression.LeftSide, expression.AssignmentOperator, expression.RightSide);
			result.SourceExpression = expression;
			return result;
		}

		/// <summary>What is assigned to.</summary>
		public Expression LeftSide
		{
			get { return _LeftSide; }
			set { SetOwnedPart(ref _LeftSide, value); }
		}
		/// <summary>The assigned value.</summary>
		public Expression Expression
		{
			get { return _Expression; }
			set { SetOwnedPart(ref _Expression, value); }
		}
		public AssignmentOperatorType AssignmentOperator
		{
			get { return _AssignmentOperator; }
			set { _AssignmentOperator = value; }
		}
		public void SetLeftSide(Expression leftSide)
		{
			LeftSide = leftSide;
		}
		public void SetExpression(Expression expression)
		{
			Expression = expression;
		}

		/// <summary>The operator a text stands for ("=", "+=", ...); an empty text is a plain assignment.</summary>
		public static AssignmentOperatorType GetAssignmentOperatorType(string operatorText)
		{
			string text = operatorText == null ? string.Empty : operatorText.Trim();
			if (text.Length == 0)
				return AssignmentOperatorType.Assignment;
			int index = Array.IndexOf(_OperatorTexts, text);
			return index >= 0 ? _Operators[index] : AssignmentOperatorType.Unknown;
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_LeftSide);
			parts.Add(_Expression);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_LeftSide == oldElement)
				_LeftSide = newElement as Expression;
			else if (_Expression == oldElement)
				_Expression = newElement as Expression;
		}
		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _AssignmentOperator == ((Assignment)other)._AssignmentOperator;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Assignment statement = source as Assignment;
			if (statement == null)
				return;
			_LeftSide = GetClonedNode(statement, statement._LeftSide) as Expression;
			_Expression = GetClonedNode(statement, statement._Expression) as Expression;
			_AssignmentOperator = statement._AssignmentOperator;
		}

		IExpression IAssignmentStatement.LeftSide { get { return _LeftSide; } }
		IExpression IAssignmentStatement.Expression { get { return _Expression; } }
	}

	/// <summary>A call standing as a statement (Foo(1);): what is called, then the arguments.</summary>
	[Serializable]
	public partial class MethodCall : Statement, IMethodCallStatement, IHasArguments, IHasQualifier
	{
		Expression _Qualifier;
		ExpressionCollection _Arguments;

		public MethodCall()
		{
			_Arguments = CreateOwnedList<ExpressionCollection>();
		}
		public MethodCall(Expression qualifier)
			: this()
		{
			Qualifier = qualifier;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.MethodCall; } }

		public override string Name
		{
			get { return _Qualifier != null ? _Qualifier.Name : base.Name; }
			set { base.Name = value; }
		}
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetOwnedPart(ref _Qualifier, value); }
		}
		public ExpressionCollection Arguments
		{
			get { return _Arguments; }
			set { FillOwnedList(_Arguments, value); }
		}
		public int ArgumentsCount { get { return _Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			if (argument != null)
				_Arguments.Add(argument);
		}
		public void AddArguments(ICollection arguments)
		{
			if (arguments != null)
				_Arguments.AddRange(arguments);
		}

		protected override void GetOwnedParts(List<LanguageElement> parts)
		{
			parts.Add(_Qualifier);
			foreach (Expression argument in _Arguments)
				parts.Add(argument);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			if (_Qualifier == oldElement)
				_Qualifier = newElement as Expression;
			int index = _Arguments.IndexOf(oldElement);
			if (index >= 0)
				ReplaceInOwnedList(_Arguments, index, newElement as Expression);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			MethodCall call = source as MethodCall;
			_Qualifier = call == null ? null : GetClonedNode(call, call._Qualifier) as Expression;
			_Arguments = CloneOwnedList(call, call == null ? null : call._Arguments);
		}

		/// <summary>
		/// A call of another constructor of the class or of its base (MyBase.New(...),
		/// Me.New(...) in Visual Basic).
		/// </summary>
		public bool IsBaseConstructorCall
		{
			get
			{
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				if (reference == null || !string.Equals(reference.Name, "New", StringComparison.OrdinalIgnoreCase))
					return false;
				return reference.Qualifier is BaseReferenceExpression || reference.Qualifier is ThisReferenceExpression;
			}
		}

		/// <summary>The type arguments written on what is called; empty where it has none.</summary>
		public TypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				ReferenceExpressionBase reference = _Qualifier as ReferenceExpressionBase;
				return reference != null ? reference.TypeArguments : new TypeReferenceExpressionCollection();
			}
		}

		/// <summary>The statement form of a call expression: what it calls and its arguments, moved over.</summary>
		public static MethodCall FromMethodCallExpression(MethodCallExpression expression)
		{
			if (expression == null)
				return null;
			MethodCall result = new MethodCall(expression.Qualifier);
			ExpressionCollection arguments = new ExpressionCollection(expression.Arguments);
			expression.Arguments = null;
			result.AddArguments(arguments);
			result.SetRange(expression.Range);
			return result;
		}

		IExpressionCollection IMethodCallStatement.Arguments { get { return _Arguments; } }
		ITypeReferenceExpressionCollection IMethodCallStatement.TypeArguments { get { return TypeArguments; } }
		IExpressionCollection IWithArguments.Args { get { return _Arguments; } }
		IExpression IWithSource.Source { get { return _Qualifier; } }
	}
}
