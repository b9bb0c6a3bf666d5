/*
 * Captures one argument of a method call: its name when written as a named initializer, its
 * inferred type, its direction and its comments, plus live text references into the parent call's
 * text buffer. One reference covers the whole argument and the other only its value. The
 * constructor stores both ranges against the parent's PasteRange start, and InitialRange freezes
 * the argument range as it was at construction. The GetExpression overloads rebuild a new
 * expression from the value's current buffer text, optionally adding a name and a direction
 * wrapper.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.MethodCallReplacement
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public class ArgumentRange
	{
		/// <summary>
		/// Fallback type that GetArgumentType returns when the refactoring service gives no type
		/// name for a non-null argument.
		/// </summary>
		private const string STR_DefaultTypeName = "object";

		private MethodCallRange _Parent;
		private SmartTextBuffer _TextBuffer;
		/// <summary>
		/// Spans the full argument text, including any name or direction; Text reads and writes
		/// through it.
		/// </summary>
		private TextReference _ParamReference;
		/// <summary>
		/// Spans only the value part; it stays null when the argument was null, and ExpressionText
		/// is then empty.
		/// </summary>
		private TextReference _ExpressionReference;
		private SourceRange _InitialRange;
		private string _Name;
		private string _Type;
		private TypeReferenceExpression _TypeReference;
		private ArgumentDirection _Direction;
		private Expression _Expression;
		private bool _IsNamedParameter;
		private CommentCollection _Comments;

		public ArgumentRange(MethodCallRange parent, Expression expression)
		{
			_Parent = parent;
			_TextBuffer = _Parent.TextBuffer;
			// Besides the name, this sets _Expression to a clone of the argument, or of its right
			// side for a named initializer, so the value reference below excludes the name.
			_Name = GetArgumentName(expression, out _Expression);
			_Type = GetArgumentType(expression);
			_TypeReference = GetArgumentTypeReference(expression);
			_Direction = GetArgumentDirection(expression);
			_IsNamedParameter = GetNamedParameterFlag(expression);
			_Comments = GetComments(expression);
			// The range is converted with ExtractFromDocument against the parent's PasteRange
			// start; the replacer reverses this with RestoreToDocument and the same kind of start
			// point.
			SourceRange range = expression.Range.ExtractFromDocument(_Parent.PasteRange.Start);
			_ParamReference = _TextBuffer.CreateReference(range);
			if (_Expression != null)
			{
				range = _Expression.Range.ExtractFromDocument(_Parent.PasteRange.Start);
				_ExpressionReference = _TextBuffer.CreateReference(range);
			}
			// Taken before any edit goes through the reference, so it keeps the argument's
			// original span.
			_InitialRange = _ParamReference.Range;
		}

		private Expression GetArgumentExpression(Expression expression)
		{
			if (expression == null)
				return expression;
			if (expression is ArgumentDirectionExpression)
				return (expression as ArgumentDirectionExpression).Expression;
			return expression;
		}

		private ArgumentDirection GetArgumentDirection(Expression expression)
		{
			ArgumentDirection direction = ArgumentDirection.Default;
			if (expression is ArgumentDirectionExpression)
				direction = (expression as ArgumentDirectionExpression).Direction;
			return direction;
		}

		/// <summary>
		/// For an initializer such as count := 5, this returns "count" and outputs a clone of 5.
		/// Otherwise it returns empty and outputs a clone of the whole argument, direction wrapper
		/// included. A non-element left side gives an empty name but still outputs the right side.
		/// </summary>
		private string GetArgumentName(Expression argument, out Expression expression)
		{
			expression = null;
			string argumentName = string.Empty;
			if (argument == null)
				return argumentName;
			expression = argument.Clone() as Expression;
			Expression argumentExpression = GetArgumentExpression(expression);
			if (!(argumentExpression is AttributeVariableInitializer))
				return argumentName;
			AttributeVariableInitializer variableInitializer = (AttributeVariableInitializer)argumentExpression;
			if (variableInitializer.LeftSide is ElementReferenceExpression)
				argumentName = variableInitializer.LeftSide.Name;
			if (variableInitializer.RightSide != null)
				expression = variableInitializer.RightSide.Clone() as Expression;
			return argumentName;
		}

		private string GetArgumentType(Expression expression)
		{
			if (expression == null)
				return string.Empty;
			string typeName = CodeRush.Refactoring.GetExpressionTypeName(expression);
			if (!CodeRush.StrUtil.IsNullOrEmpty(typeName))
				return typeName;
			return STR_DefaultTypeName;
		}

		private TypeReferenceExpression GetArgumentTypeReference(Expression expression)
		{
			IElement type = CodeRush.Refactoring.GetExpressionType(expression);
			if (type == null)
				return null;
			TypeReferenceExpression typeReferenceExpression = SourceModelUtils.CreateTypeReferenceExpression(type);
			// The built type reference is reduced by SimplifyTypeReference in the context of the
			// argument's file node.
			return SourceModelUtils.SimplifyTypeReference(expression.FileNode, typeReferenceExpression);
		}

		private bool GetNamedParameterFlag(Expression expression)
		{
			Expression argumentExpression = GetArgumentExpression(expression);
			// True for any initializer, even one whose left side gave no name.
			return argumentExpression != null && argumentExpression is AttributeVariableInitializer;
		}

		private CommentCollection GetComments(Expression expression)
		{
			// Deep-cloned so the stored collection is separate from the parsed argument's own
			// comments; null when there are none.
			if (expression != null && expression.CommentCount != 0)
				return expression.Comments.DeepClone() as CommentCollection;
			return null;
		}

		/// <summary>
		/// Example: Default, "count", "5" gives an initializer count := 5. A non-Default direction
		/// wraps that result in an ArgumentDirectionExpression. An empty expr returns null,
		/// whatever the name.
		/// </summary>
		public static Expression GetExpression(ArgumentDirection direction, string name, string expr)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(expr))
				return null;
			Expression newExpression = new SnippetExpression(expr);
			if (!CodeRush.StrUtil.IsNullOrEmpty(name))
			{
				// The operator token is created with all positions zero and the text ":=".
				Token assignmentOperatorToken = new Token(0, 0, 0, 0, 0, ":=");
				newExpression = new AttributeVariableInitializer(new SnippetExpression(name), assignmentOperatorToken, new SnippetExpression(expr));
			}
			if (direction == ArgumentDirection.Default)
				return newExpression;
			return new ArgumentDirectionExpression(direction, newExpression);
		}

		public Expression GetExpression()
		{
			return GetExpression(_Direction, string.Empty, ExpressionText);
		}

		public Expression GetNamedExpression(string name)
		{
			return GetExpression(_Direction, name, ExpressionText);
		}

		public Expression GetNamedExpression()
		{
			return GetExpression(_Direction, _Name, ExpressionText);
		}

		/// <summary>
		/// Read from the buffer on each call, so edits made after construction are included.
		/// </summary>
		private string ExpressionText
		{
			get
			{
				if (_ExpressionReference == null)
					return string.Empty;
				return _ExpressionReference.Text;
			}
		}

		public string Name
		{
			get
			{
				return _Name;
			}
		}

		public string Type
		{
			get
			{
				return _Type;
			}
		}

		public TypeReferenceExpression TypeReference
		{
			get
			{
				return _TypeReference;
			}
		}

		public ArgumentDirection Direction
		{
			get
			{
				return _Direction;
			}
		}

		public Expression Expression
		{
			get
			{
				return _Expression;
			}
		}

		public string Text
		{
			get
			{
				if (_ParamReference == null)
					return string.Empty;
				return _ParamReference.Text;
			}
			set
			{
				if (_ParamReference != null)
					_ParamReference.Text = value;
			}
		}

		public CommentCollection Comments
		{
			get
			{
				return _Comments;
			}
		}

		public TextReference ParamReference
		{
			get
			{
				return _ParamReference;
			}
		}

		public SourceRange InitialRange
		{
			get
			{
				return _InitialRange;
			}
		}

		public bool IsNamedParameter
		{
			get
			{
				return _IsNamedParameter;
			}
		}
	}
}
