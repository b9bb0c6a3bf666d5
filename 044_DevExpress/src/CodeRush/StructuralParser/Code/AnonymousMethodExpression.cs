using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// delegate (parameters) { body }: the parameters are detail nodes, the body statements the
	/// child nodes.
	/// </summary>
	[Serializable]
	public partial class AnonymousMethodExpression : Expression, IAnonymousMethodExpression, IHasParameters
	{
		bool _IsAsynchronous;
		bool _ParameterListOmitted;

		public AnonymousMethodExpression()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AnonymousMethodExpression; } }

		public LanguageElementCollection Parameters { get { return ParameterList.Of(this); } }
		public int ParameterCount { get { return ParameterList.CountOf(this); } }
		public void AddParameter(Param parameter)
		{
			AddDetailNode(parameter);
		}
		public void AddParameters(ICollection parameters)
		{
			if (parameters != null)
				foreach (object parameter in parameters)
					AddParameter(parameter as Param);
		}
		/// <summary>True for async delegates and lambdas.</summary>
		public bool IsAsynchronous
		{
			get { return _IsAsynchronous; }
			set { _IsAsynchronous = value; }
		}
		public virtual bool ParameterListOmitted
		{
			get { return _ParameterListOmitted; }
			set { _ParameterListOmitted = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _IsAsynchronous == ((AnonymousMethodExpression)other)._IsAsynchronous;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			AnonymousMethodExpression method = source as AnonymousMethodExpression;
			if (method == null)
				return;
			_IsAsynchronous = method._IsAsynchronous;
			_ParameterListOmitted = method._ParameterListOmitted;
		}

		IParameterElementCollection IWithParameters.Parameters { get { return ParameterList.Of(this); } }
	}

	/// <summary>
	/// (parameters) =&gt; body. An expression body is the lambda's single child node; a block body
	/// is its statements.
	/// </summary>
	[Serializable]
	public partial class LambdaExpression : AnonymousMethodExpression, ILambdaExpression
	{
		public LambdaExpression()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.LambdaExpression; } }

		/// <summary>The body when it is one expression, else null.</summary>
		public Expression Expression
		{
			get { return NodeCount == 1 ? Nodes[0] as Expression : null; }
		}
	}
}
