namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>
		/// The nearest assembly model this element hangs under (itself, when it is one); null for
		/// elements of source files.
		/// </summary>
		public IAssemblyModel AssemblyModel
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element.Parent)
				{
					IAssemblyModel model = element as IAssemblyModel;
					if (model != null)
						return model;
				}
				return null;
			}
		}
	}
}
