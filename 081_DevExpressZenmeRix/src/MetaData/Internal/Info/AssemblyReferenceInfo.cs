/*
 * Describes one assembly reference row of a module and resolves it to a loaded assembly on demand.
 * The constructor fetches the row by token and registers itself as the row's ParentInfo. Culture
 * and full name are built on first access and cached. Resolve first asks the scope for an exact
 * full-name match, falls back to a partial name match, and remembers the outcome so later calls
 * return at once.
 */
using System;
using System.Text;
using System.Globalization;
using DevExpress.ZenmeRix.Diagnostics.MetaData;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class AssemblyReferenceInfo : ModuleItem, IAssemblyReferenceInfo {

		#region members
		MetaDataAssemblyRefRow m_Row;
		CultureInfo m_Culture;
		string m_FullName;
		AssemblyInfo m_ResolvedAssembly;
		bool _Resolved;
		#endregion

		#region ctor
		public AssemblyReferenceInfo(MetaDataScope scope, uint token, ModuleInfo module) : base(scope, token, module) {
			m_Row = (MetaDataAssemblyRefRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}
		#endregion

		#region methods		
		/// <summary>
		/// A null culture column becomes the invariant culture, which is built from the empty
		/// string.
		/// </summary>
		void LoadCulture() {
			if (m_Row.Culture == null)
				m_Culture = new CultureInfo(string.Empty);
			else
				m_Culture = new CultureInfo(m_Row.Culture);
		}
		void LoadFullName() {
			m_FullName = string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
				m_Row.Name,
				m_Row.Version,
				FormatUtilities.FormatCulture(this.Culture),
				FormatUtilities.FormatPublicKeyToken(m_Row.PublicKeyToken));
		}
		/// <summary>
		/// Returns true at once when an assembly is already cached. A resolution exception is
		/// logged with the simple name (partial) or the full name filled into errorMessage, and is
		/// reported as false.
		/// </summary>
		bool Resolve(bool partial, string errorMessage) {
			if (m_ResolvedAssembly != null)
				return true;

			try {
				m_ResolvedAssembly = (AssemblyInfo)Scope.ResolveAssembly(this, partial);
				return m_ResolvedAssembly != null;
			}
			catch (Exception e) {
				DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.ZenmeRix.Diagnostics.MetaData.Log>.SendException(string.Format(errorMessage, (partial ? Name : FullName)), e);
				return false;
			}
		}
		bool ResolveFullName() {
			return Resolve(false, "Could not resolve assembly: {0}. Attempting partial match...");
		}
		bool ResolvePartialName() {
			return Resolve(true, "Could not resolve assembly with partial name: {0}.");
		}
		/// <summary>
		/// _Resolved records that both attempts have run, so a reference that failed stays null and
		/// is not retried. Resolved, by contrast, reports whether an assembly was actually found.
		/// </summary>
		public AssemblyInfo Resolve() {
			if (_Resolved)
				return m_ResolvedAssembly;

			if (!ResolveFullName())
				ResolvePartialName();

			_Resolved = true;
			return m_ResolvedAssembly;
		}
		#endregion

		#region properties
		public override string Name { get { return m_Row.Name; } }
		public bool Resolved { get { return m_ResolvedAssembly != null; } }
		#endregion

		#region IAssemblyReferenceInfo Members

		IAssemblyInfo IAssemblyReferenceInfo.Resolve() {
			return Resolve();
		}

		public Version Version { get { return m_Row.Version; } }

		public CultureInfo Culture {
			get {
				if (m_Culture == null)
					LoadCulture();
				return m_Culture;
			}
		}

		public byte[] PublicKeyToken { get { return m_Row.PublicKeyToken; } }

		public string FullName {
			get {
				if (m_FullName == null)
					LoadFullName();
				return m_FullName;
			}
		}

		/// <summary>
		/// UseFullAssemblyNames selects the name, Version, Culture, PublicKeyToken form; otherwise
		/// only the simple name is written.
		/// </summary>
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			if ((options & DisplayTextOptions.UseFullAssemblyNames) == DisplayTextOptions.UseFullAssemblyNames)
				builder.Append(FullName);
			else
				builder.Append(Name);
		}
		#endregion

	}
}
