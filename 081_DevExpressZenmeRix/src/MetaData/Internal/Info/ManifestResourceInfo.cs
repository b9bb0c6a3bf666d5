/*
 * Represents a manifest resource row of an assembly. The constructor looks the row up by token and
 * registers itself as its ParentInfo, and both Name and the display text are the row's name.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class ManifestResourceInfo : AssemblyItem, IManifestResourceInfo {

		#region members
		MetaDataManifestResourceRow m_Row;
		#endregion

		#region ctor
		public ManifestResourceInfo(MetaDataScope scope, uint token, AssemblyInfo assembly)
			: base(scope, token, assembly) {
			m_Row = (MetaDataManifestResourceRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}
		#endregion

		#region IDisplayableItem Members
		public override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			builder.Append(m_Row.Name);
		}
		#endregion

		#region properties
		public override string Name { get { return m_Row.Name; } }
		#endregion

		#region IManifestResourceInfo Members

		public byte[] FileData { get { return m_Row.HashValue; } }
		#endregion

	}
}
