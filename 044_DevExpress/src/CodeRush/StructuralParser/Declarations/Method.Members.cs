namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>The range of the Sub or Function keyword of a Visual Basic method (set by the Visual Basic builder); C# writes none (empty).</summary>
		public SourceRange MethodKeyWordRange { get; set; }

		/// <summary>Where C#'s unsafe modifier stands (082 records it); empty without one.</summary>
		public SourceRange UnsafeRange { get; set; }
		/// <summary>Where C++'s const before the return type stands, as a parser records it; empty without one.</summary>
		public SourceRange ConstRange { get; set; }
		/// <summary>Where a Visual Basic function's As clause stands (the Visual Basic builder records it); empty without one.</summary>
		public SourceRange AsRange { get; set; }
		/// <summary>A Visual Basic Declare's character set (Ansi, Unicode, Auto), as written; null without one.</summary>
		public string CharsetModifier { get; set; }

		/// <summary>
		/// A method with this one's name, type, modifiers, type parameters, parameters and body, copied (a
		/// method made from a prototype or another method; safe rename builds the member that keeps the old
		/// name from it).
		/// </summary>
		public Method CreateMethod()
		{
			Method result = new Method();
			result.Name = Name;
			result.MethodType = MethodType;
			result.Visibility = Visibility;
			result.AccessSpecifiers = AccessSpecifiers;
			if (MemberTypeReference != null)
				result.MemberTypeReference = MemberTypeReference.Clone() as TypeReferenceExpression;
			if (NameQualifier != null)
				result.NameQualifier = NameQualifier.Clone() as Expression;
			if (GenericModifier != null)
				result.SetGenericModifier(GenericModifier.Clone() as GenericModifier);
			foreach (Param parameter in Parameters)
				result.AddParameter(parameter.Clone() as Param);
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement node = Nodes[i] as LanguageElement;
				if (node != null)
					result.AddNode(node.Clone() as LanguageElement);
			}
			return result;
		}

		/// <summary>The code of the method's body without its delimiters, whose text method to property moves into an accessor: BlockCodeRange.</summary>
		public SourceRange ExtendedBlockCodeRange
		{
			get { return BlockCodeRange; }
		}

		/// <summary>A method declared in source is no constructed (activated) generic: those come from metadata.</summary>
		public bool IsActivatedGeneric { get { return false; } }
		/// <summary>Whether the method carries C++'s typedef modifier.</summary>
		public bool IsTypeDef { get { return AccessSpecifiers.IsTypeDef; } }
		/// <summary>The events a Visual Basic method handles (its Handles clause), as their texts.</summary>
		public System.Collections.Specialized.StringCollection Handles
		{
			get
			{
				System.Collections.Specialized.StringCollection result = new System.Collections.Specialized.StringCollection();
				foreach (Expression handled in HandlesExpressions)
					result.Add(handled.ToString());
				return result;
			}
		}

		/// <summary>Whether the method handles an event (its signature is an event handler's).</summary>
		public bool IsEventHandler()
		{
			return SourceModelUtils.IsEventHandler(this);
		}
		/// <summary>Whether the method is declared with a DllImport attribute (an external function).</summary>
		public bool HasDllImportAttribute
		{
			get { return SourceModelUtils.HasDllImportAttribute(this); }
		}
		/// <summary>
		/// An anonymous method with copies of this method's parameters and statements: the method
		/// written in place where a delegate to it is created (inline delegate).
		/// </summary>
		public AnonymousMethodExpression CreateAnonymousMethod()
		{
			AnonymousMethodExpression result = new AnonymousMethodExpression();
			foreach (LanguageElement parameter in Parameters)
				result.AddParameter((Param)parameter.Clone());
			for (int i = 0; i < NodeCount; i++)
			{
				LanguageElement node = Nodes[i] as LanguageElement;
				if (node != null)
					result.AddNode((LanguageElement)node.Clone());
			}
			return result;
		}
	}
}
