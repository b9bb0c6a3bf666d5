using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A member with a parameter list: a method, a property (an indexer's parameters) or an event.
	/// The parameters are detail nodes (Param), in order.
	/// </summary>
	[Serializable]
	public abstract class MemberWithParameters : Member, IWithParameters
	{
		SourceRange _ParamOpenRange;
		SourceRange _ParamCloseRange;

		protected MemberWithParameters()
		{
		}
		protected MemberWithParameters(string name)
			: base(name)
		{
		}
		protected MemberWithParameters(string type, string name)
			: base(type, name)
		{
		}

		/// <summary>The range of the opening parenthesis of the parameter list.</summary>
		public SourceRange ParamOpenRange { get { return _ParamOpenRange; } set { _ParamOpenRange = value; } }
		/// <summary>The range of the closing parenthesis of the parameter list.</summary>
		public SourceRange ParamCloseRange { get { return _ParamCloseRange; } set { _ParamCloseRange = value; } }
		/// <summary>From the opening to the closing parenthesis; empty while either is unknown.</summary>
		public SourceRange ParensRange
		{
			get
			{
				if (_ParamOpenRange.IsEmpty || _ParamCloseRange.IsEmpty)
					return SourceRange.Empty;
				return new SourceRange(_ParamOpenRange.Start, _ParamCloseRange.End);
			}
		}

		public LanguageElementCollection Parameters { get { return ParameterList.Of(this); } }
		public int ParameterCount { get { return ParameterList.CountOf(this); } }
		public void AddParameter(Param parameter)
		{
			AddDetailNode(parameter);
		}
		public void AddParameters(NodeList parameters)
		{
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
				AddParameter(parameters[i] as Param);
		}
		/// <summary>Replaces the parameters by the given ones (null leaves none).</summary>
		public void SetParameters(NodeList parameters)
		{
			Parameters.Clear();
			AddParameters(parameters);
		}

		IParameterElementCollection IWithParameters.Parameters { get { return ParameterList.Of(this); } }
	}
}
