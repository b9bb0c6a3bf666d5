namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>
		/// A method with this one's name, type, modifiers, type parameters, parameters and body, copied (a
		/// method made from a prototype or another method; safe rename builds the member that keeps the old
		/// name from it), w101.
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
	}
}
