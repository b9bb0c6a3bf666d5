using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A reference passed as an argument that keeps the name of the parameter it is passed to.
	/// </summary>
	[Serializable]
	public class ParameterReferenceExpression : ElementReferenceExpression
	{
		public ParameterReferenceExpression()
		{
		}
		public ParameterReferenceExpression(string name, string parameterName)
			: base(name)
		{
			ParameterName = parameterName;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ParameterReferenceExpression; } }

		/// <summary>The name of the parameter the argument is passed to.</summary>
		public string ParameterName { get; set; }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ParameterReferenceExpression reference = source as ParameterReferenceExpression;
			if (reference != null)
				ParameterName = reference.ParameterName;
		}
	}
}
