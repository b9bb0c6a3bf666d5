using System.IO;

namespace DevExpress.CodeRush.Decompiler.DataModel {
	public partial class AssemblyNoMetadataItem {
		/// <summary>A file without metadata is no core library.</summary>
		public bool IsMscorlib() => false;
		public string GetDirectory() => Path.GetDirectoryName(FilePath);
		public string GetMscorlibFullName() => null;
	}
}
