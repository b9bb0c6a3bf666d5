namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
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
