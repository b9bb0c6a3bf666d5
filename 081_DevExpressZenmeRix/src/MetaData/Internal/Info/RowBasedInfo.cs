/*
 * Base class for info objects tied to a metadata table row; it holds that row's token. Both public
 * constructors reject a nil token, and the row constructor also rejects a null row. The protected
 * constructor leaves the token at its default.
 */
using System;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal abstract class RowBasedInfo : BaseInfo {
		uint m_Token;

		protected RowBasedInfo() {
		}

		public RowBasedInfo(MetaDataScope scope, uint token)
			: base(scope) {
				Initialize(token);
		}

		public RowBasedInfo(MetaDataScope scope, MetaDataTableRow row)
			: base(scope) {
				if(row == null) throw new ArgumentException("Row cannot be NULL.");
				Initialize(row.Token);
		}

		void Initialize(uint token) {
			if(MetaDataToken.IsNilToken(token)) {
				throw new ArgumentException("Argument cannot be a nil token.", "token");
			}
			m_Token = token;
		}

		internal uint Token {
			get { return m_Token; }
		}
	}
}
