using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The call of another constructor that starts a constructor (: base(a, b), : this(a)). The
	/// reference to the constructor called is the first node; the arguments are detail nodes.
	/// </summary>
	[Serializable]
	public partial class ConstructorInitializer : Statement, IConstructorInitializerElement
	{
		InitializerTarget _Target;

		public ConstructorInitializer()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ConstructorInitializer; } }

		/// <summary>The constructor called: this class's (This) or the base class's (Base).</summary>
		public InitializerTarget Target { get { return _Target; } set { _Target = value; } }
		/// <summary>The reference to the constructor called (the first node), or null.</summary>
		public Expression InvokeTarget { get { return NodeCount > 0 ? Nodes[0] as Expression : null; } }
		/// <summary>The arguments, in order.</summary>
		public ExpressionCollection Arguments
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Expression)
						result.Add(DetailNodes[i]);
				return result;
			}
			set
			{
				// The arguments are the expression detail nodes: the ones there are replaced.
				foreach (LanguageElement argument in Arguments)
					RemoveDetailNode(argument);
				if (value != null)
					foreach (Expression argument in value)
						AddDetailNode(argument);
			}
		}
		public int ArgumentCount { get { return Arguments.Count; } }
		/// <summary>The parentheses around the arguments.</summary>
		public SourceRange ParensRange { get; set; }
		public void AddArgument(Expression argument)
		{
			AddDetailNode(argument);
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return base.HasSameDataAs(other) && _Target == ((ConstructorInitializer)other)._Target;
		}

		IExpression IConstructorInitializerElement.Expression { get { return InvokeTarget; } }
		IExpressionCollection IConstructorInitializerElement.Arguments { get { return Arguments; } }
		IExpressionCollection IWithArguments.Args { get { return Arguments; } }
	}
}
