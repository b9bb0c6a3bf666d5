using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A parameter of a C++ template (class T = int, template&lt;class&gt; class C).</summary>
	public interface ITemplateParameter : ITypeParameter
	{
		/// <summary>The default argument (int in class T = int), or null.</summary>
		IExpression DefaultValue { get; }
	}

	/// <summary>
	/// A parameter of a C++ template, named as written; the default argument, when given, is its
	/// last detail node.
	/// </summary>
	[Serializable]
	public abstract class TemplateParameter : TypeParameter, ITemplateParameter
	{
		Expression _DefaultValue;

		protected TemplateParameter()
		{
		}
		protected TemplateParameter(string name, Expression defaultValue)
			: base(name)
		{
			DefaultValue = defaultValue;
		}

		public Expression DefaultValue
		{
			get { return _DefaultValue; }
			set
			{
				if (_DefaultValue != null)
					RemoveDetailNode(_DefaultValue);
				_DefaultValue = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		IExpression ITemplateParameter.DefaultValue { get { return _DefaultValue; } }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TemplateParameter parameter = source as TemplateParameter;
			if (parameter != null)
				_DefaultValue = GetClonedNode(parameter, parameter._DefaultValue) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _DefaultValue)
				_DefaultValue = newElement as Expression;
		}
	}

	/// <summary>A type parameter of a template written with class (class T = int).</summary>
	[Serializable]
	public class ClassTemplateParameter : TemplateParameter
	{
		public ClassTemplateParameter()
		{
		}
		public ClassTemplateParameter(string name, Expression defaultValue)
			: base(name, defaultValue)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTemplateParam; } }
	}

	/// <summary>A type parameter of a template written with typename (typename T = int).</summary>
	[Serializable]
	public class NamedTemplateParameter : TemplateParameter
	{
		public NamedTemplateParameter()
		{
		}
		public NamedTemplateParameter(string name, Expression defaultValue)
			: base(name, defaultValue)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NamedTemplateParam; } }
	}

	/// <summary>A template template parameter (template&lt;class U&gt; class C): its own parameters are its first detail nodes.</summary>
	[Serializable]
	public class NestedTemplateParameter : TemplateParameter
	{
		public NestedTemplateParameter()
		{
		}
		public NestedTemplateParameter(string name, Expression defaultValue, LanguageElementCollection parameters)
		{
			Name = name ?? string.Empty;
			if (parameters != null)
				AddDetailNodes(parameters);
			DefaultValue = defaultValue;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NestedTemplateParam; } }

		/// <summary>The parameters of the template the parameter stands for, in order.</summary>
		public LanguageElementCollection Parameters { get { return TemplateModifier.ParametersOf(this); } }
	}

	/// <summary>
	/// The template header of a C++ declaration (template&lt;class T&gt;): the parameters are its
	/// detail nodes, the declaration made a template is its node.
	/// </summary>
	[Serializable]
	public class TemplateModifier : CodeElement
	{
		public TemplateModifier()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.TemplateModifier; } }
		/// <summary>An exported template (export template&lt;class T&gt; ...).</summary>
		public bool IsExport { get; set; }

		public LanguageElementCollection Parameters { get { return ParametersOf(this); } }
		public int ParametersCount { get { return Parameters.Count; } }
		public void AddParameter(TypeParameter parameter)
		{
			AddDetailNode(parameter);
		}

		internal static LanguageElementCollection ParametersOf(LanguageElement owner)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is TypeParameter)
					result.Add(owner.DetailNodes[i]);
			return result;
		}
	}
}
