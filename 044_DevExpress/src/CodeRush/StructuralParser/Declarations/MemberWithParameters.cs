using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A member with a parameter list: a method, a property (an indexer's parameters) or an event.
	/// The parameters are detail nodes (Param), in order.
	/// </summary>
	[Serializable]
	public abstract class MemberWithParameters : Member, IWithParameters, IHasParameters, IHasParens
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

		public ParameterList Parameters { get { return ParameterList.Of(this); } }
		/// <summary>The parameter at <paramref name="index"/>, or null when there is none there.</summary>
		public Param GetParameter(int index)
		{
			ParameterList parameters = Parameters;
			return index >= 0 && index < parameters.Count ? parameters[index] as Param : null;
		}
		public void InsertParameter(int index, Param parameter)
		{
			Parameters.Insert(index, parameter);
		}
		public void RemoveParameter(Param parameter)
		{
			Parameters.Remove(parameter);
		}
		public void RemoveParameters(LanguageElementCollection parameters)
		{
			if (parameters == null)
				return;
			foreach (LanguageElement parameter in parameters)
				RemoveParameter(parameter as Param);
		}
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
		LanguageElementCollection IHasParameters.Parameters { get { return Parameters; } }
	}
}
