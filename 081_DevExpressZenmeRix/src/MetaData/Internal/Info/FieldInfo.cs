/*
 * Wraps a field row of a type. Name and flags come straight from the row, the type comes from the
 * field signature parsed from the row's blob on first use, and the constant value is fetched from
 * the scope once and cached. Display text is the name, " : " and the signature's own text.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;
using System;
using System.Collections.Generic;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {

	internal class FieldInfo : MemberInfo, IFieldInfo {
		#region members
		MetaDataFieldRow m_Row;
		FieldSig m_Signature;
		bool? _IsConst;
		object _Value;
		#endregion

		#region ctor
		public FieldInfo(MetaDataScope scope, uint token, TypeInfo type) : base(scope, token, type) {
			m_Row = (MetaDataFieldRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}
		public FieldInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
			: base(scope, row, type) {
			m_Row = (MetaDataFieldRow)row;
			m_Row.ParentInfo = this;
		}
		#endregion

		#region methods
		/// <summary>
		/// The parser is taken from SignatureParser.New and handed back through Release after
		/// reading; the signature is parsed against this field.
		/// </summary>
		void LoadSignature() {
			if (m_Signature != null)
				return;

			SignatureParser parser = SignatureParser.New(m_Row.Blob);
			m_Signature = parser.ReadFieldSig(this);
			SignatureParser.Release(parser);
		}
		#endregion

		#region MemberInfo overrides		
		protected override IList<uint> GetCustomAttributes() {
			return m_Row.CustomAttributes;
		}
		internal override MemberInfo Clone(TypeInfo type) {
			return new FieldInfo(Scope, m_Row, type);
		}
		#endregion

		#region properties
		public FieldSig Signature {
			get {
				if (m_Signature == null)
					LoadSignature();
				return m_Signature;
			}
		}
		#endregion

		#region IDisplayableItem Members

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
			builder.Append(" : ");
			((IDisplayableItem)Signature).BuildDisplayText(builder, options);
		}
		#endregion

		#region properties
		public override string Name { get { return m_Row.Name; } }

		/// <summary>
		/// Reading Type triggers the signature parse if it has not run yet.
		/// </summary>
		public ITypeInfo Type { get { return Signature.Type; } }

		/// <summary>
		/// Visibility and the Is flags each test bits of the row's flags through CorFieldAttr, with
		/// no caching.
		/// </summary>
		public Visibility Visibility {
			get { return CorFieldAttr.GetVisibility(m_Row.Flags); }
		}
		public bool IsInitOnly {
			get { return CorFieldAttr.IsFdInitOnly(m_Row.Flags); }
		}
		public bool IsLiteral {
			get { return CorFieldAttr.IsFdLiteral(m_Row.Flags); }
		}
		public bool IsNotSerialized {
			get { return CorFieldAttr.IsFdNotSerialized(m_Row.Flags); }
		}
		public bool IsStatic {
			get { return CorFieldAttr.IsFdStatic(m_Row.Flags); }
		}
		IFieldSignature IFieldInfo.Signature {
			get { return (IFieldSignature)Signature; }
		}
		#endregion
		/// <summary>
		/// The nullable _IsConst records that the scope was asked, so IsConst and Value share one
		/// TryGetConstantFieldValue call. A non-constant field caches false along with whatever
		/// value the call put out.
		/// </summary>
		void SetConstProps() {
			int fieldToken = m_Row.ID;
			_IsConst = Scope.TryGetConstantFieldValue(fieldToken, out _Value);
		}

		#region IFieldInfo Members
		public bool IsConst {
			get {
				if (!_IsConst.HasValue)
					SetConstProps();
				return _IsConst.Value;
			}
		}

		public object Value {
			get {
				if (!_IsConst.HasValue)
					SetConstProps();
				return _Value;
			}
		}
		#endregion
	}
}
