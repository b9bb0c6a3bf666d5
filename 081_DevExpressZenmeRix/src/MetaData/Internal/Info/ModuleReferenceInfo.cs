/*
 * Wraps a module-reference row, found by token in the scope, and records itself as that row's
 * parent info. Its name and display text are the row's name. Resolve looks that name up among the
 * owning assembly's modules and returns null when there is no assembly.
 */
using System;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal class ModuleReferenceInfo : ModuleItem, IModuleReferenceInfo {
		MetaDataModuleRefRow m_Row;

		public ModuleReferenceInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			m_Row = (MetaDataModuleRefRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;	// Save the ModuleRef info in the Row.
		}

		internal ModuleInfo Resolve() {
			if(Assembly == null) return null;
			else return Assembly.GetModule(Name);
		}

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}

		public override String Name {
			get { return m_Row.Name; }
		}

		IModuleInfo IModuleReferenceInfo.Resolve() {
			return Resolve();
		}
	}
}
