namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AssemblyReference
	{
		/// <summary>The path of the referenced assembly's file on this machine.</summary>
		public string LocalPath { get { return FilePath; } }
	}
}
