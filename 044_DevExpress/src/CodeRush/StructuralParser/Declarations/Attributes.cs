using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An attribute section ([Serializable, Obsolete("...")]); its attributes are its detail nodes.</summary>
	[Serializable]
	public class AttributeSection : SupportElement, IAttributeSectionElement
	{
		AttributeTargetType _TargetType;

		public AttributeSection()
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeSection; } }

		/// <summary>The target the section names ([assembly: ...]); None when it names none.</summary>
		public AttributeTargetType TargetType { get { return _TargetType; } set { _TargetType = value; } }
		public DeclarationElementCollection AttributeCollection
		{
			get
			{
				DeclarationElementCollection result = new DeclarationElementCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Attribute)
						result.Add(DetailNodes[i]);
				result.SetHolder(this);
				return result;
			}
		}
		public void AddAttribute(Attribute attribute)
		{
			AddDetailNode(attribute);
		}

		/// <summary>
		/// The declaration the section is written for: the one set by SetTarget, else the element
		/// that holds the section as a detail node; null for a section standing alone ([assembly: ...]).
		/// </summary>
		public override LanguageElement TargetNode
		{
			get
			{
				if (base.TargetNode != null)
					return base.TargetNode;
				return IsDetailNode ? Parent : null;
			}
		}

		bool IAttributeSectionElement.HasTargetNode { get { return TargetNode != null; } }
		IAttributeElementCollection IHasAttributes.Attributes { get { return AttributeCollection; } }
	}

	/// <summary>An attribute (Obsolete("Use Bar")): its arguments are detail nodes.</summary>
	[Serializable]
	public class Attribute : CodeElement, IAttributeElement
	{
		Expression _Qualifier;
		AttributeTargetType _TargetType;

		public Attribute()
		{
		}
		public Attribute(string name)
		{
			Name = name ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Attribute; } }

		/// <summary>The qualifier of the name (System in System.Obsolete), or null.</summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set
			{
				if (_Qualifier != null)
					RemoveDetailNode(_Qualifier);
				_Qualifier = value;
				if (value != null)
					InsertDetailNode(0, value);
			}
		}
		/// <summary>The arguments, in order; setting them replaces all the arguments (null leaves none).</summary>
		public ExpressionCollection Arguments
		{
			get
			{
				ExpressionCollection result = new ExpressionCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Expression && DetailNodes[i] != _Qualifier)
						result.Add(DetailNodes[i]);
				result.SetHolder(this);
				return result;
			}
			set
			{
				foreach (Expression argument in Arguments)
					RemoveDetailNode(argument);
				if (value != null)
					foreach (Expression argument in value)
						AddArgument(argument);
			}
		}
		public int ArgumentCount { get { return Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			AddDetailNode(argument);
		}
		/// <summary>The target named by the section that holds the attribute, else the one set on the attribute itself.</summary>
		public AttributeTargetType TargetType
		{
			get
			{
				AttributeSection section = Parent as AttributeSection;
				return section == null ? _TargetType : section.TargetType;
			}
			set { _TargetType = value; }
		}

		IExpressionCollection IAttributeElement.Arguments { get { return Arguments; } }
		IExpression IAttributeElement.Qualifier { get { return _Qualifier; } }
		bool IAttributeElement.HasTargetNode
		{
			get
			{
				AttributeSection section = Parent as AttributeSection;
				return section != null && section.TargetNode != null;
			}
		}
		IExpression IWithSource.Source { get { return _Qualifier; } }
		IExpressionCollection IWithArguments.Args { get { return Arguments; } }
		void IWithArgumentsModifier.AddArgument(IExpression argument)
		{
			AddArgument(argument as Expression);
		}
		/// <summary>Puts the argument before the one now at <paramref name="index"/>, or last.</summary>
		void IWithArgumentsModifier.InsertArgument(int index, IExpression argument)
		{
			ExpressionCollection arguments = Arguments;
			if (index >= 0 && index < arguments.Count)
				InsertDetailNode(DetailNodes.IndexOf(arguments[index]), argument as Expression);
			else
				AddArgument(argument as Expression);
		}
		void IWithArgumentsModifier.RemoveArgument(IExpression argument)
		{
			Expression expression = argument as Expression;
			if (expression != null && expression != _Qualifier && DetailNodes.IndexOf(expression) >= 0)
				RemoveDetailNode(expression);
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Attribute attribute = source as Attribute;
			if (attribute != null)
				_Qualifier = GetClonedNode(attribute, attribute._Qualifier) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _Qualifier)
				_Qualifier = newElement as Expression;
		}
	}
}
