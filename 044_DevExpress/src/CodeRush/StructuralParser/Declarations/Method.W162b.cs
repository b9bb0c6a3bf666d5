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
	}
}
