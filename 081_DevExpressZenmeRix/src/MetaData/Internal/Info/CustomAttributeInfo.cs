/*
 * Represents one custom attribute row and, on first use, derives from it the attribute's type, the
 * constructor it calls and the item it is attached to. Each lookup is cached in a field, but a
 * lookup that yields null is repeated on the next access. The static GetCustomAttributeType reads
 * the constructor token: a method definition or a member reference leads to its declaring type
 * through the module.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class CustomAttributeInfo : RowBasedInfo, ICustomAttributeInfo {

		#region members
		MetaDataCustomAttributeRow m_Row;
		TypeInfo m_Type;
		IMetaDataInfo m_Parent;
		IMetaDataInfo m_Method;
		string _FullName;
		#endregion

		#region ctor
		public CustomAttributeInfo(MetaDataScope scope, uint token) : base(scope, token) {
			m_Row = (MetaDataCustomAttributeRow)Scope.FindRowByToken(token);
		}
		#endregion

		#region methods
		void LoadType() {
			m_Type = GetCustomAttributeType(m_Row, Scope);
		}

		/// <summary>
		/// Prefers an info object already attached to the constructor row. Otherwise it builds a
		/// MethodInfo for a method definition, declared on its parent type, or a MemberRefInfo for
		/// a member reference, and leaves the method null for any other kind of row.
		/// </summary>
		void LoadMethod() {
			MetaDataTableRow row = Scope.FindRowByToken(m_Row.Type);
			if (row != null) {
				if (row.ParentInfo != null) {
					m_Method = row.ParentInfo;
				}
				else {
					MetaDataMemberRefRow memberRefRow = row as MetaDataMemberRefRow;
					if (memberRefRow == null) {
						MetaDataMethodDefRow methodDefRow = row as MetaDataMethodDefRow;
						if (methodDefRow != null)
							m_Method = MethodInfo.New(Scope, m_Row.Type, Scope.Module.GetType(methodDefRow.Parent));
					}
					else {
						m_Method = new MemberRefInfo(Scope, row.Token, Scope.Module);
					}
				}
			}
		}
		/// <summary>
		/// Only reuses an info already attached to the parent row; nothing is created here, so
		/// Parent stays null until something else has wrapped that row.
		/// </summary>
		void LoadParent() {
			MetaDataTableRow row = Scope.FindRowByToken(m_Row.Parent);
			if (row != null) {
				if (row.ParentInfo != null)
					m_Parent = row.ParentInfo;
			}
		}
		#endregion

		#region IDisplayableItem Members

		public override void BuildDisplayText(System.Text.StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}
		#endregion

		#region properties
		/// <summary>
		/// Uses the row's own full name if it has one, else the attribute type's FullName. When
		/// neither is available it returns null without caching, so a later call tries again.
		/// </summary>
		public override string Name {
			get {
				if (_FullName != null)
					return _FullName;

				string fullName = m_Row.FullName;
				if (fullName != null)
					_FullName = fullName;
				else {
					if (Type == null)
						return null;
					_FullName = Type.FullName;
				}
				return _FullName;
			}
		}

		public TypeInfo Type {
			get {
				if (m_Type == null)
					LoadType();
				return m_Type;
			}
		}

		public IMetaDataInfo Parent {
			get {
				if (m_Parent == null)
					LoadParent();
				return m_Parent;
			}
		}

		public IMetaDataInfo Method {
			get {
				if (m_Method == null)
					LoadMethod();
				return m_Method;
			}
		}

		ITypeInfo ICustomAttributeInfo.Type {
			get { return Type; }
		}

		IMetaDataInfo ICustomAttributeInfo.Method {
			get { return Method; }
		}

		IMetaDataInfo ICustomAttributeInfo.Parent {
			get { return Parent; }
		}

		CustomAttributeArgument[] ICustomAttributeInfo.Arguments {
			get { return m_Row.Arguments; }
		}
		#endregion

		/// <summary>
		/// Returns null when the scope has no module or the token's row is not found; token kinds
		/// other than MethodDef and MemberRef throw MetaDataException.
		/// </summary>
		public static TypeInfo GetCustomAttributeType(MetaDataCustomAttributeRow row, MetaDataScope scope) {
			ModuleInfo module = scope.Module;
			if (module == null)
				return null;

			uint type = row.Type;
			uint tokenType = MetaDataToken.TypeFromToken(type);
			switch (tokenType) {
				case MetaDataToken.mdtMethodDef:
					MetaDataMethodDefRow methodDefRow = scope.GetRowByTokenForced(type) as MetaDataMethodDefRow;
					if (methodDefRow != null) {
						uint parent = methodDefRow.Parent;
						return module.GetType(parent);
					}
					break;
				case MetaDataToken.mdtMemberRef: {
						MetaDataMemberRefRow memberRefRow = scope.GetRowByTokenForced(type) as MetaDataMemberRefRow;
						if (memberRefRow != null) {
							uint parent = memberRefRow.Parent;
							return module.GetType(parent);
						}
						break;
					}
				default:
					throw new MetaDataException("Invalid custom attribute type.");
			}
			return null;
		}
	}
}
