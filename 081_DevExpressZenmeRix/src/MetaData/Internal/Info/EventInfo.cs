/*
 * Wraps an event row of a type and exposes its add, remove and fire accessors, its delegate type
 * and flags derived from the accessors. Each accessor is looked up on the declaring type by its
 * method token only when first read, and a nil token leaves that accessor null without any lookup.
 * Static-ness and visibility are taken from whichever accessors exist.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Signatures;
using System.Collections.Generic;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal class EventInfo : MemberInfo, IEventInfo {

		#region members
		MetaDataEventRow m_Row;
		IMethodInfo m_AddMethod;
		IMethodInfo m_RemoveMethod;
		IMethodInfo m_FireMethod;
		ITypeInfo m_Type;
		#endregion

		#region ctor
		/// <summary>
		/// Registering as the row's ParentInfo lets other lookups, such as a custom attribute's
		/// parent, find this object from the row.
		/// </summary>
		public EventInfo(MetaDataScope scope, uint token, TypeInfo type)
			: base(scope, token, type) {
			m_Row = (MetaDataEventRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}

		public EventInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type) : base(scope, row, type) {
			m_Row = (MetaDataEventRow)row;
			m_Row.ParentInfo = this;
		}
		#endregion

		#region methods
		void LoadAddMethod() {
			if (MetaDataToken.IsNilToken(m_Row.AddMethod))
				return;
			m_AddMethod = ParentType.GetMethod(m_Row.AddMethod);
		}
		void LoadRemoveMethod() {
			if (MetaDataToken.IsNilToken(m_Row.RemoveMethod))
				return;
			m_RemoveMethod = ParentType.GetMethod(m_Row.RemoveMethod);
		}
		void LoadFireMethod() {
			if (MetaDataToken.IsNilToken(m_Row.FireMethod))
				return;
			m_FireMethod = ParentType.GetMethod(m_Row.FireMethod);
		}
		/// <summary>
		/// A TypeSpecInfo result is given the declaring type as its owner; other type infos are
		/// used as returned.
		/// </summary>
		void LoadType() {
			m_Type = Module.GetType(m_Row.Type);
			if (m_Type is TypeSpecInfo)
				((TypeSpecInfo)m_Type).SetOwner(ParentType);
		}
		#endregion

		#region MemberInfo overrides
		/// <summary>
		/// The copy wraps the same row for another declaring type, and its constructor makes it the
		/// row's ParentInfo in place of this object.
		/// </summary>
		internal override MemberInfo Clone(TypeInfo type) {
			return new EventInfo(Scope, m_Row, type);
		}
		protected override IList<uint> GetCustomAttributes() {
			return m_Row.CustomAttributes;
		}
		#endregion

		#region IDisplayableItem Members
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(m_Row.Name);
			builder.Append(" : ");
			((IDisplayableItem)Type).BuildDisplayText(builder, options);
		}
		#endregion

		#region properties
		public override string Name { get { return m_Row.Name; } }
		public ITypeInfo Type {
			get {
				if (m_Type == null)
					LoadType();
				return m_Type;
			}
		}
		public IMethodInfo AddMethod {
			get {
				if (m_AddMethod == null && !MetaDataToken.IsNilToken(m_Row.AddMethod))
					LoadAddMethod();
				return m_AddMethod;
			}
		}
		public IMethodInfo RemoveMethod {
			get {
				if (m_RemoveMethod == null && !MetaDataToken.IsNilToken(m_Row.RemoveMethod))
					LoadRemoveMethod();
				return m_RemoveMethod;
			}
		}
		public IMethodInfo FireMethod {
			get {
				if (m_FireMethod == null && !MetaDataToken.IsNilToken(m_Row.FireMethod))
					LoadFireMethod();
				return m_FireMethod;
			}
		}
		/// <summary>
		/// Only the add and remove accessors are checked; the event counts as static if either of
		/// them is.
		/// </summary>
		public bool IsStatic {
			get {
				return AddMethod != null && AddMethod.IsStatic
						|| RemoveMethod != null && RemoveMethod.IsStatic;
			}
		}
		/// <summary>
		/// Takes the first accessor present in the order add, remove, fire; with none of them, the
		/// result is NotReferenceable.
		/// </summary>
		public Visibility Visibility {
			get {
				if (AddMethod != null)
					return AddMethod.Visibility;
				if (RemoveMethod != null)
					return RemoveMethod.Visibility;
				if (FireMethod != null)
					return FireMethod.Visibility;
				return Visibility.NotReferenceable;
			}
		}
		#endregion

	}
}
