/*
 * Represents a file entry of the assembly manifest and can open it as a module scope. Resolve
 * looks for the file beside the scope's own file by joining the directory of Scope.Location with
 * the entry's name.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class FileInfo : AssemblyItem, IFileInfo {

		#region members
		MetaDataFileRow m_Row;
		#endregion

		#region ctor
		public FileInfo(MetaDataScope scope, uint token, AssemblyInfo assembly) : base(scope, token, assembly) {
			m_Row = (MetaDataFileRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}
		public FileInfo(MetaDataScope scope, MetaDataTableRow row, AssemblyInfo assembly)
			: base(scope, row, assembly) {
			m_Row = (MetaDataFileRow)row;
			m_Row.ParentInfo = this;
		}
		#endregion

		#region IDisplayableItem Members
		public override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}
		#endregion

		#region properties
		public override string Name { get { return m_Row.Name; } }
		#endregion

		#region IFileInfo Members

		/// <summary>
		/// For example, a scope read from lib/main.dll with a file entry named part.netmodule opens
		/// lib/part.netmodule. Nothing is cached, so each call logs and asks ScopeManager.FromFile
		/// again.
		/// </summary>
		public IModuleInfo Resolve() {
			string moduleScopeLocation = System.IO.Path.GetDirectoryName(Scope.Location);
			moduleScopeLocation = System.IO.Path.Combine(moduleScopeLocation, Name);
			DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.ZenmeRix.Diagnostics.MetaData.Log>.SendMsg("Resolving module scope: '{0}'", moduleScopeLocation);
			IMetaDataScope scope = ScopeManager.FromFile(moduleScopeLocation);
			return scope.Module;
		}
		/// <summary>
		/// True when the row's flags mark the file as containing metadata.
		/// </summary>
		public bool IsMetaData {
			get { return CorFileFlags.IsFfContainsMetaData(m_Row.Flags); }
		}
		public byte[] HashValue { get { return m_Row.HashValue; } }
		#endregion

	}
}
