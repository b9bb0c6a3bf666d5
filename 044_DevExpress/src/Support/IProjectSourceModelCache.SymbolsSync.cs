namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IProjectSourceModelCache
	{
		/// <summary>Holds the symbols as they are while a lookup runs (nested calls counted).</summary>
		void DisableSymbolsSync();
		/// <summary>Lets the symbols follow the code again after DisableSymbolsSync.</summary>
		void EnableSymbolsSync();
	}
}
