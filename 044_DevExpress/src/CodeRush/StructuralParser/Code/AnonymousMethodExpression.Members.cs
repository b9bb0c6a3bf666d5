namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AnonymousMethodExpression
	{
		SourceRange _BlockStart;
		/// <summary>The opening brace of a block body, as the parser found it; empty for an expression body.</summary>
		public SourceRange BlockStart
		{
			get { return _BlockStart; }
			set { _BlockStart = value; }
		}

		SourceRange _ParamOpenRange;
		SourceRange _ParamCloseRange;
		/// <summary>The parameter list's opening parenthesis, as the parser found it; empty where the list is left out.</summary>
		public SourceRange ParamOpenRange
		{
			get { return _ParamOpenRange; }
			set { _ParamOpenRange = value; }
		}
		/// <summary>The parameter list's closing parenthesis, as the parser found it; empty where the list is left out.</summary>
		public SourceRange ParamCloseRange
		{
			get { return _ParamCloseRange; }
			set { _ParamCloseRange = value; }
		}

		/// <summary>A void method named <paramref name="name"/> with copies of this anonymous method's parameters and statements.</summary>
		public Method CreateMethod(string name)
		{
			return CreateMethod(name, null, Parameters);
		}
		/// <summary>
		/// A method named <paramref name="name"/> returning <paramref name="type"/> (void when null) with copies of
		/// <paramref name="parameters"/> and of this anonymous method's statements: the anonymous method named.
		/// </summary>
		public Method CreateMethod(string name, TypeReferenceExpression type, LanguageElementCollection parameters)
		{
			Method result = new Method(name);
			result.MethodType = MethodTypeEnum.Void;
			if (type != null)
			{
				result.MemberTypeReference = (TypeReferenceExpression)type.Clone();
				string typeName = result.MemberType;
				if (typeName != "void" && typeName != "System.Void" && typeName != "Void")
					result.MethodType = MethodTypeEnum.Function;
			}
			if (parameters != null)
				foreach (LanguageElement parameter in parameters)
				{
					Param param = parameter as Param;
					if (param != null)
						result.AddParameter(param.Parent == null ? param : (Param)param.Clone());
				}
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement node = Nodes[i] as LanguageElement;
				if (node != null)
					result.AddNode((LanguageElement)node.Clone());
			}
			return result;
		}

		SourceRange _BlockEnd;
		/// <summary>The closing brace of a block body, as the parser found it; empty for an expression body.</summary>
		public SourceRange BlockEnd
		{
			get { return _BlockEnd; }
			set { _BlockEnd = value; }
		}
	}
}
